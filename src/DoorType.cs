/// <summary>
/// STANDARD and INVERTED are the two ways a door can react.
/// </summary>
public enum DoorType
{
    STANDARD,
    INVERTED,
};

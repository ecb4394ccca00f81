/// <summary>
/// MOVING is what makes the clock show REWINDING in red while rewinding.
/// </summary>
public enum PlayerState
{
    STATIONARY,
    MOVING,
};

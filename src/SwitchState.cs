/// <summary>
/// The two states of a switch, pressed or released.
/// </summary>
public enum SwitchState
{
    PRESSED,
    DEPRESSED,
};

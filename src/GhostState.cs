/// <summary>
/// Three states a ghost can be in: still, going forward or going back.
/// </summary>
public enum GhostState
{
    STATIONARY,
    FORWARD,
    BACKWARD,
};

/// <summary>
/// Two reasons, PausedByUser=0, which is the default, and PausedByApplication=1.
/// </summary>
public enum PauseReason
{
    PausedByUser,
    PausedByApplication
}

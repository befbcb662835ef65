namespace HideNSeek.Managers
{
    /// <summary>
    /// Event codes that the game managers raise; each is the code of the client handler that
    /// does the work (see NetFunctions).
    /// </summary>
    public enum HSEvents : byte
    {
        CAPTURE_HIDER = 4,
        ALL_JAIL = 10
    }
}

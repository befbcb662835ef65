namespace HideNSeek
{
    /// <summary>
    /// Event codes of a hide and seek match. The numbers are the ones that the online clients
    /// (HSClient, HSMasterClient, HSSubClient) handle, so offline and online matches share them.
    /// </summary>
    public enum NetFunctions : byte
    {
        OnPlayerConnected = 0,
        Start = 1,
        Unlock = 2,
        ReportOnCaught = 4,
        Capture = 5,
        Release = 6,
        ReportRelease = 7,
        PostRelease = 8,
        PostReleaseAnounce = 9,
        ReportSeekerVictory = 10,
        ReportSeekerDefeat = 11,
        ReportTime = 14,
        PullMap = 16
    }
}

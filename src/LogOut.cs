/// <summary>
/// Returns to the log-in scene through the Scene Redirector asset.
/// </summary>
public static class LogOut
{
    public static void Disconnect()
    {
        UnityEngine.Resources.Load<SceneRedirector>("Scene Redirector").ToLogIn();
    }
}

// Stand-in for UnityEngine.Networking.DownloadHandlerBuffer (engine in-memory response body).
namespace UnityEngine.Networking
{
    /// <summary>
    /// Keeps the body of a reply in memory.
    /// </summary>
    public class DownloadHandlerBuffer : DownloadHandler
    {
    }
}

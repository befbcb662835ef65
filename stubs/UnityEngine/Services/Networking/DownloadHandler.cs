// Stand-in for UnityEngine.Networking.DownloadHandler (engine HTTP response body).
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Holds the body of a reply.
    /// </summary>
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }
}

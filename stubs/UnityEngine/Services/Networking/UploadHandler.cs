// Stand-in for UnityEngine.Networking.UploadHandler (engine HTTP request body).
namespace UnityEngine.Networking
{
    /// <summary>
    /// Holds the body of a request.
    /// </summary>
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }
}

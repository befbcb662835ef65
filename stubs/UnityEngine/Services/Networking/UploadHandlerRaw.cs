// Stand-in for UnityEngine.Networking.UploadHandlerRaw (engine raw request body).
namespace UnityEngine.Networking
{
    /// <summary>
    /// Sends the given bytes as the body of a request.
    /// </summary>
    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}

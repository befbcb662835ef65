// Stand-in for UnityEngine.Networking.UnityWebRequestAsyncOperation (engine HTTP request in flight).
namespace UnityEngine.Networking
{
    /// <summary>
    /// What SendWebRequest returns; a coroutine that yields it resumes once the request is done.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal void Finish()
        {
            StandInComplete();
        }
    }
}

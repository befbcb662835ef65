// Stand-in for UnityEngine.Animation (legacy engine animation component).
namespace UnityEngine
{
    /// <summary>Legacy animation player keeping the name of the animation last played.</summary>
    public class Animation : Behaviour
    {
        private string playing;

        public bool isPlaying => playing != null;

        public bool Play(string animation)
        {
            playing = animation;
            return true;
        }

        public bool IsPlaying(string name) => playing == name;
    }
}

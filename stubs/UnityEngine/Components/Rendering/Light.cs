// Stand-in for UnityEngine.Light (engine lighting component; nothing is lit).
namespace UnityEngine
{
    /// <summary>Keeps its colour and intensity.</summary>
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }
}

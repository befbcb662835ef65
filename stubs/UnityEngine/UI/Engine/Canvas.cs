// Stand-in for UnityEngine.Canvas, RenderMode and AdditionalCanvasShaderChannels (engine UI canvas).
namespace UnityEngine
{
    /// <summary>How a canvas is placed: over the screen, in front of a camera, or in the world.</summary>
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    /// <summary>Extra vertex channels a canvas passes to its shaders.</summary>
    [System.Flags]
    public enum AdditionalCanvasShaderChannels
    {
        None = 0,
        TexCoord1 = 1,
        TexCoord2 = 2,
        TexCoord3 = 4,
        Normal = 8,
        Tangent = 16
    }

    /// <summary>Root of a UI tree. Keeps its settings; nothing is drawn.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private AdditionalCanvasShaderChannels m_AdditionalShaderChannelsFlag;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public float planeDistance { get => m_PlaneDistance; set => m_PlaneDistance = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get => m_AdditionalShaderChannelsFlag; set => m_AdditionalShaderChannelsFlag = value; }

        /// <summary>The order this canvas draws at: its own when it is a root or overrides sorting, else its parent canvas's.</summary>
        internal int EffectiveSortingOrder()
        {
            if (m_OverrideSorting || transform.parent == null)
            {
                return m_SortingOrder;
            }
            Canvas parentCanvas = transform.parent.GetComponentInParent<Canvas>();
            return parentCanvas == null ? m_SortingOrder : parentCanvas.EffectiveSortingOrder();
        }

        /// <summary>The camera that sees this canvas' points on screen (null for an overlay).</summary>
        internal Camera EventCamera()
        {
            return m_RenderMode == RenderMode.ScreenSpaceOverlay ? null : m_Camera;
        }
    }
}

// Stand-in for UnityEngine.UI.Image, RawImage and Text (engine UI images and legacy text).
namespace UnityEngine.UI
{
    /// <summary>Shows a sprite; keeps the sprite, fill amount and aspect setting.</summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    /// <summary>Shows a texture.</summary>
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    /// <summary>Legacy UI text; only its colour (from Graphic) is used.</summary>
    public class Text : MaskableGraphic
    {
    }
}

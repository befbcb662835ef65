// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (base of the engine's drawn UI elements).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI element with a colour and a material; whether raycasts hit it is kept too. Nothing is drawn.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        /// <summary>The material set on this graphic, or the shared default UI material when none is.</summary>
        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                {
                    return m_Material;
                }
                if (s_DefaultMaterial == null)
                {
                    s_DefaultMaterial = new Material((Shader)null) { name = "Default UI Material" };
                }
                return s_DefaultMaterial;
            }
            set => m_Material = value;
        }

        public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();
    }

    /// <summary>A graphic that masks can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}

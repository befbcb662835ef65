// Stand-in for UnityEngine.UI.ScrollRect and CanvasUpdate (engine UI scroll view).
namespace UnityEngine.UI
{
    /// <summary>Stages of a canvas update pass.</summary>
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4
    }

    /// <summary>
    /// A scroll view: keeps its normalized position (0..1 per axis; y 1 is the top) and follows its scrollbars;
    /// each LateUpdate sets the scrollbars' value to the position and their size to the visible fraction of
    /// the content. Content is not moved (nothing is drawn).
    /// </summary>
    public class ScrollRect : EventSystems.UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get => m_Content; set => m_Content = value; }

        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set
            {
                m_HorizontalScrollbar?.onValueChanged.RemoveListener(SetHorizontal);
                m_HorizontalScrollbar = value;
                if (isActiveAndEnabled)
                {
                    m_HorizontalScrollbar?.onValueChanged.AddListener(SetHorizontal);
                }
            }
        }

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set
            {
                m_VerticalScrollbar?.onValueChanged.RemoveListener(SetVertical);
                m_VerticalScrollbar = value;
                if (isActiveAndEnabled)
                {
                    m_VerticalScrollbar?.onValueChanged.AddListener(SetVertical);
                }
            }
        }

        /// <summary>
        /// The position is a stored value, clamped to 0..1, that moves nothing; in Unity the getter
        /// works it out from where the content sits inside the view and the setter moves the
        /// content, so here it reads back only what was last set or sent by a scrollbar.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set => m_NormalizedPosition = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
        }

        public float horizontalNormalizedPosition
        {
            get => m_NormalizedPosition.x;
            set => normalizedPosition = new Vector2(value, m_NormalizedPosition.y);
        }

        public float verticalNormalizedPosition
        {
            get => m_NormalizedPosition.y;
            set => normalizedPosition = new Vector2(m_NormalizedPosition.x, value);
        }

        protected virtual void OnEnable()
        {
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontal);
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.onValueChanged.AddListener(SetVertical);
            }
        }

        protected virtual void OnDisable()
        {
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontal);
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.onValueChanged.RemoveListener(SetVertical);
            }
        }

        protected virtual void LateUpdate()
        {
            UpdateScrollbars();
        }

        public virtual void Rebuild(CanvasUpdate executing)
        {
            if (executing == CanvasUpdate.PostLayout)
            {
                UpdateScrollbars();
            }
        }

        private void SetHorizontal(float value) => horizontalNormalizedPosition = value;

        private void SetVertical(float value) => verticalNormalizedPosition = value;

        private void UpdateScrollbars()
        {
            RectTransform view = transform as RectTransform;
            Rect viewRect = view != null ? view.rect : default;
            Rect contentRect = m_Content != null ? m_Content.rect : default;
            if (m_HorizontalScrollbar != null)
            {
                m_HorizontalScrollbar.size = contentRect.width > 0f ? Mathf.Clamp01(viewRect.width / contentRect.width) : 1f;
                m_HorizontalScrollbar.SetValueWithoutNotify(m_NormalizedPosition.x);
            }
            if (m_VerticalScrollbar != null)
            {
                m_VerticalScrollbar.size = contentRect.height > 0f ? Mathf.Clamp01(viewRect.height / contentRect.height) : 1f;
                m_VerticalScrollbar.SetValueWithoutNotify(m_NormalizedPosition.y);
            }
        }
    }
}

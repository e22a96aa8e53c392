// Stand-in for Unity's UnityEngine.UI (host engine, not rebuilt): Canvas, GraphicRaycaster, Graphic, Image, Text, Selectable,
// Button; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine
{
    public partial class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public partial class GraphicRaycaster : Behaviour { }

    public partial class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public partial class MaskableGraphic : Graphic { }

    public partial class Image : MaskableGraphic
    {
        float fill = 1f;
        public Sprite sprite;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public partial class Text : MaskableGraphic
    {
        public string text = "";
    }

    public partial class Selectable : Behaviour { }

    // The host clicks with button.onClick.Invoke().
    public partial class Button : Selectable
    {
        public partial class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}

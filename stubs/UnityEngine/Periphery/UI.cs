// Stand-in for the Unity engine (UnityEngine.UI): UI components as data holders that raise their events;
// nothing is drawn or laid out.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value; }
    }

    public class Image : Graphic
    {
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum Origin360 { Bottom, Right, Top, Left }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private int m_FillOrigin;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public int fillOrigin { get => m_FillOrigin; set => m_FillOrigin = value; }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }
        public Texture mainTexture => m_Texture;
    }

    [Serializable]
    public struct ColorBlock
    {
        [SerializeField] private Color m_HighlightedColor, m_PressedColor, m_DisabledColor;

        public Color highlightedColor { get => m_HighlightedColor; set => m_HighlightedColor = value; }
        public Color pressedColor { get => m_PressedColor; set => m_PressedColor = value; }
        public Color disabledColor { get => m_DisabledColor; set => m_DisabledColor = value; }
    }

    [Serializable]
    public struct SpriteState
    {
        [SerializeField] private Sprite m_HighlightedSprite, m_PressedSprite, m_DisabledSprite;

        public Sprite highlightedSprite { get => m_HighlightedSprite; set => m_HighlightedSprite = value; }
        public Sprite pressedSprite { get => m_PressedSprite; set => m_PressedSprite = value; }
        public Sprite disabledSprite { get => m_DisabledSprite; set => m_DisabledSprite = value; }
    }

    public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        // Unity's default colour block.
        [SerializeField] private ColorBlock m_Colors = new ColorBlock
        {
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f),
            disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f)
        };
        [SerializeField] private SpriteState m_SpriteState;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        // The enabled selectables.
        public static List<Selectable> allSelectables => s_Selectables;

        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        public SpriteState spriteState { get => m_SpriteState; set => m_SpriteState = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // The editor makes the Graphic beside a new Selectable its target.
        public Image image
        {
            get => m_TargetGraphic ? m_TargetGraphic as Image : GetComponent<Image>();
            set => m_TargetGraphic = value;
        }

        public void Select()
        {
            // This sets the selection without the deselect and select events that Unity's
            // SetSelectedGameObject sends.
            if (EventSystem.current) EventSystem.current.currentSelectedGameObject = gameObject;
        }

        // Highlighting is visual only.
        public void OnPointerEnter(PointerEventData eventData) { }
        public void OnPointerExit(PointerEventData eventData) { }

        protected override void OnEnable() => s_Selectables.Add(this);
        protected override void OnDisable() => s_Selectables.Remove(this);
    }

    /// <summary>
    /// Unlike Unity's Button, this one handles no pointer click, so onClick runs only when
    /// something invokes it.
    /// </summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    /// <summary>
    /// Unity's Toggle flips isOn on a pointer click; this one changes only through isOn and
    /// SetIsOnWithoutNotify.
    /// </summary>
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (sendCallback) onValueChanged.Invoke(value);
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;

        // Changing a limit re-clamps the value, which notifies when the value moves.
        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }
        public float value { get => m_Value; set => Set(value, true); }
        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = (float)Math.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;

        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;

            public OptionData() { }
            public OptionData(string text) { m_Text = text; }

            public string text { get => m_Text; set => m_Text = value; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public int value { get => m_Value; set => Set(value, true); }
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        public void SetValueWithoutNotify(int input) => Set(input, false);

        // A value set while there are no options is ignored; otherwise it is clamped to the options.
        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber }

        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private ContentType m_ContentType;

        public string text { get => m_Text; set => SetText(value, true); }
        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
        // The field the event system has selected (Select) has the keyboard focus.
        public bool isFocused => EventSystem.current && EventSystem.current.currentSelectedGameObject == gameObject;
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        private void SetText(string value, bool sendCallback)
        {
            if (m_Text == value) return;
            // The content type is not applied here; Unity's field drops characters that its
            // content type does not allow.
            m_Text = value ?? "";
            if (sendCallback) onValueChanged.Invoke(m_Text);
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private float m_ScaleFactor = 1f;

        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = value; }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float m_PreferredHeight = -1f;

        public float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
    }
}

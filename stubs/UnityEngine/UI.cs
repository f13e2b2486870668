// Stand-in for the game engine's UI (UnityEngine.UI) and its event system (UnityEngine.EventSystems):
// graphics, canvases and canvas groups, buttons, scroll views and input fields, with the pointer,
// drag and select handlers that the host's input reaches.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Imitates Unity's UI and event-system types with plain stored fields and direct handler
    /// calls.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public int clickCount = 1;
    }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem current_;
        public static EventSystem current => current_;
        public GameObject currentSelectedGameObject { get; private set; }

        private void Awake() => current_ = this;

        public void SetSelectedGameObject(GameObject selected)
        {
            if (currentSelectedGameObject == selected) return;
            var previous = currentSelectedGameObject;
            // Unlike Unity, which runs OnDeselect while the old object is still current and calls
            // only active, enabled handlers, this stub switches currentSelectedGameObject first
            // and calls every handler component.
            currentSelectedGameObject = selected;
            if (previous != null) foreach (var h in previous.GetComponents<IDeselectHandler>()) h.OnDeselect(new BaseEventData());
            if (selected != null) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData());
        }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }

    public class CanvasRenderer : Component
    {
        public bool hasRectClipping { get; private set; }
        public Rect clipRect { get; private set; }
        public void EnableRectClipping(Rect rect) { clipRect = rect; hasRectClipping = true; }
        public void DisableRectClipping() => hasRectClipping = false;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => (RectTransform)transform;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public struct UILineInfo { public int startCharIdx; }

    /// <summary>Lays out a line for each line of its text.</summary>
    public class TextGenerator
    {
        internal Func<string> source;
        public IList<UILineInfo> lines
        {
            get
            {
                var text = source?.Invoke() ?? "";
                var result = new List<UILineInfo>();
                int start = 0;
                foreach (var line in text.Split('\n')) { result.Add(new UILineInfo { startCharIdx = start }); start += line.Length + 1; }
                return result;
            }
        }
        public int lineCount => lines.Count;
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";
        private TextGenerator generator;
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public TextGenerator cachedTextGenerator => generator ??= new TextGenerator { source = () => m_Text };
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, disabledColor;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
        };
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }

        /// <summary>Off when it or a canvas group above it is not interactable.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Unity also ignores clicks from any mouse button but the left; this stub has no
            // button field and acts on every click.
            if (!isActiveAndEnabled || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] private float m_Value;
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    /// <summary>Drags move the content with the pointer while it is enabled.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private float m_ScrollSensitivity = 1;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }

        public void OnBeginDrag(PointerEventData eventData) { }

        public void OnDrag(PointerEventData eventData)
        {
            if (!isActiveAndEnabled) return;
            // Unity's ScrollRect moves content on its enabled axes from the drag start, within its
            // movement type's bounds; this stub just adds the pointer's vertical delta, unbounded.
            var position = content.localPosition;
            position.y += eventData.delta.y;
            content.localPosition = position;
        }

        public void OnEndDrag(PointerEventData eventData) { }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private Text m_TextComponent;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        public Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public OnChangeEvent onValueChanged => m_OnValueChanged;

        public string text
        {
            get => textComponent.text;
            set
            {
                // Unity's InputField keeps its own text and applies line type, character limit and
                // validation before updating the label; this stub writes straight into the Text
                // component with none of these.
                if (textComponent.text == value) return;
                textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

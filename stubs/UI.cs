// The engine's stand-in (not the engine): UI components, events, pointer handlers and the keyboard, with
// only the members that src/ and example/ call. Nothing is drawn; the host (example/) sends the pointer
// events and key presses.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;

        /// <summary>Sizes the rect to the sprite's pixels.</summary>
        public void SetNativeSize()
        {
            // The sprite's pixel size is used as it is, while the engine also divides it by the
            // sprite's pixels per unit against the canvas reference.
            if (sprite && transform is RectTransform rt) rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public sealed class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
    }

    public sealed class Outline : Behaviour
    {
        public Color effectColor;
        public Vector2 effectDistance;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        /// <summary>Also asks every CanvasGroup on this object and above it.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            // This walks every ancestor on each call, while the engine stops at a group that
            // ignores its parent groups.
            for (var t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (!g.interactable) return false;
            return true;
        }
    }

    public sealed class Button : Selectable
    {
        public sealed class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public sealed class Slider : Selectable
    {
        public sealed class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float current;

        /// <summary>From 0 to 1; a change fires onValueChanged.</summary>
        public float value
        {
            get { return current; }
            set
            {
                // The value is always clamped to 0..1, while the engine clamps to
                // minValue..maxValue and can round to whole numbers.
                float v = Mathf.Clamp01(value);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }

        public void SetValueWithoutNotify(float input) { current = Mathf.Clamp01(input); }
    }

    public sealed class InputField : Selectable
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.InputSystem
{
    public sealed class KeyControl
    {
        int pressedFrame = -1;

        /// <summary>True for the one frame after Press.</summary>
        public bool wasPressedThisFrame { get { return pressedFrame == Time.frameCount; } }

        /// <summary>The host's key press: it counts in the next frame.</summary>
        public void Press() { pressedFrame = Time.frameCount + 1; }
    }

    public sealed class Keyboard
    {
        /// <summary>
        /// This is never null here, while the engine gives null when no keyboard is connected.
        /// </summary>
        public static Keyboard current { get; internal set; } = new Keyboard();

        public KeyControl escapeKey { get; } = new KeyControl();
        public KeyControl spaceKey { get; } = new KeyControl();
        public KeyControl digit1Key { get; } = new KeyControl();
        public KeyControl digit2Key { get; } = new KeyControl();
        public KeyControl digit3Key { get; } = new KeyControl();
        public KeyControl digit4Key { get; } = new KeyControl();
        public KeyControl digit5Key { get; } = new KeyControl();
        public KeyControl digit6Key { get; } = new KeyControl();
        public KeyControl numpad1Key { get; } = new KeyControl();
        public KeyControl numpad2Key { get; } = new KeyControl();
        public KeyControl numpad3Key { get; } = new KeyControl();
        public KeyControl numpad4Key { get; } = new KeyControl();
        public KeyControl numpad5Key { get; } = new KeyControl();
    }
}

// Stand-in for the Unity engine's UnityEngine.UI: graphics, buttons, toggles, input fields, scroll view,
// canvas scaler and layout components. They keep state only: no drawing, no layout math.
using System;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of the drawn UI components.</summary>
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        int fadeId;

        public Color color { get; set; } = new Color(1, 1, 1, 1);
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        /// <summary>Tweens the CanvasRenderer alpha to <paramref name="alpha"/> over <paramref name="duration"/> seconds; a new fade replaces a running one.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeId++;
            if (duration <= 0f || !gameObject.activeInHierarchy) canvasRenderer.SetAlpha(alpha);
            else StartCoroutine(Fade(fadeId, canvasRenderer.GetAlpha(), alpha, duration));
        }

        IEnumerator Fade(int id, float from, float to, float duration)
        {
            for (float t = 0f; t < duration && id == fadeId; )
            {
                t += Time.deltaTime;
                canvasRenderer.SetAlpha(from + (to - from) * Math.Min(t / duration, 1f));
                yield return null;
            }
        }
    }

    public class Text : Graphic
    {
        string m_Text = "";

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        /// <summary>Sizes the RectTransform to the sprite's texture.</summary>
        public void SetNativeSize()
        {
            if (sprite == null || sprite.texture == null) return;
            GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    /// <summary>Base of the controls that take input.</summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    /// <summary>A press is onClick.Invoke() while the button is interactable and active.</summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;

        public ToggleEvent onValueChanged { get; } = new ToggleEvent();

        /// <summary>Setting a new value fires onValueChanged.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = "";

        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();

        /// <summary>Setting a new value fires onValueChanged.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>Scroll view; the position is kept as set (1 = top, 0 = bottom).</summary>
    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }

    public class VerticalLayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public float spacing { get; set; }
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { PreferredSize }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }
}

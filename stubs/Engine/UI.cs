// Stands in for UnityEngine.UI: Graphic/Image/Text (nothing drawn; Text sizes are estimated), Selectable,
// Button (pointer click → onClick), Slider, ScrollRect, ContentSizeFitter and LayoutRebuilder (layout is not
// computed: their calls do nothing).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>Sets sizeDelta to the sprite's pixel size (nothing when there is no sprite or it is empty).</summary>
        public void SetNativeSize()
        {
            if (sprite == null || sprite.rect.width <= 0 || sprite.rect.height <= 0 || rectTransform == null) return;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public float lineSpacing = 1f;

        // Estimate: full-width (CJK etc.) characters are fontSize wide, others half of it; lines are
        // 1.15 * fontSize * lineSpacing high.
        static float CharWidth(char c, int size) => c >= 0x2E80 ? size : c == '\t' ? size * 2f : size * 0.5f;
        float LineHeight => fontSize * 1.15f * lineSpacing;

        /// <summary>Width of the longest line without wrapping.</summary>
        public float preferredWidth
        {
            get
            {
                float best = 0, w = 0;
                foreach (char c in text ?? "")
                {
                    if (c == '\n') { best = Math.Max(best, w); w = 0; } else if (c != '\r') w += CharWidth(c, fontSize);
                }
                return Math.Max(best, w);
            }
        }

        /// <summary>Height of the text wrapped at the rect's width (no wrapping when the width is 0).</summary>
        public float preferredHeight
        {
            get
            {
                float max = rectTransform != null ? rectTransform.sizeDelta.x : 0;
                int lines = 1;
                float w = 0;
                foreach (char c in text ?? "")
                {
                    if (c == '\r') continue;
                    if (c == '\n') { lines++; w = 0; continue; }
                    float cw = CharWidth(c, fontSize);
                    if (max > 0 && w > 0 && w + cw > max) { lines++; w = 0; }
                    w += cw;
                }
                return lines * LineHeight;
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>interactable, and no parent CanvasGroup forbids interaction.</summary>
        public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(transform, true);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>A left click reaches onClick only while the button is active, enabled and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue = 0f, m_MaxValue = 1f, m_Value;
        public bool wholeNumbers;
        /// <summary>Kept within [m_MinValue, m_MaxValue] (rounded when wholeNumbers).</summary>
        public float value
        {
            get => m_Value;
            set
            {
                float v = Math.Clamp(value, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
                m_Value = wholeNumbers ? (float)Math.Round(v) : v;
            }
        }
    }

    public class ScrollRect : UIBehaviour { }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit = FitMode.Unconstrained;
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

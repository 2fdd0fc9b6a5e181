// Stand-in for Unity's UI (UnityEngine.UI), which can't be had here: the UI components are plain components
// that hold their values (nothing is drawn); buttons, sliders and toggles raise their events.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }

        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        /// <summary>Fades the rendered alpha: nothing is drawn here, so the fade ends at once.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = string.Empty;
        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public void SetNativeSize()
        {
            if (sprite != null) ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic { }

    public struct Navigation
    {
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    public class Selectable : MonoBehaviour, IMoveHandler
    {
        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; }

        public bool IsInteractable() => interactable;

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>Moves the selection: to the Selectable set in the navigation for that side, else to the nearest
        /// active, interactable Selectable on that side.</summary>
        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = eventData.moveDir switch
            {
                MoveDirection.Up => navigation.selectOnUp,
                MoveDirection.Down => navigation.selectOnDown,
                MoveDirection.Left => navigation.selectOnLeft,
                MoveDirection.Right => navigation.selectOnRight,
                _ => null
            };
            if (next == null || !next.gameObject.activeInHierarchy || !next.interactable) next = FindNearest(eventData.moveDir);
            if (next != null) next.Select();
        }

        Selectable FindNearest(MoveDirection dir)
        {
            Vector3 d = dir switch
            {
                MoveDirection.Up => new Vector3(0, 1),
                MoveDirection.Down => new Vector3(0, -1),
                MoveDirection.Left => new Vector3(-1, 0),
                MoveDirection.Right => new Vector3(1, 0),
                _ => Vector3.zero
            };
            Vector3 here = transform.position;
            // Unity scores every active Selectable by its offset along the direction over its
            // squared distance; this stub looks only under the same root and takes the closest one
            // in front.
            return transform.root.GetComponentsInChildren<Selectable>()
                .Where(s => s != this && s.interactable)
                .Select(s => (s, delta: s.transform.position - here))
                .Where(p => p.delta.x * d.x + p.delta.y * d.y > 0)
                .OrderBy(p => p.delta.magnitude)
                .Select(p => p.s)
                .FirstOrDefault();
        }
    }

    public class Button : Selectable, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnSubmit(BaseEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float m_Value;
        /// <summary>
        /// Unlike Unity, which clamps the value again and raises onValueChanged when minValue,
        /// maxValue or wholeNumbers change, these setters leave the value as it is.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float value
        {
            get => m_Value;
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.RoundToInt(value) : value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// Setting isOn raises no event and submitting does not flip it here, unlike Unity's
        /// Toggle, which does both.
        /// </summary>
        public bool isOn { get; set; }
    }

    public class InputField : Selectable
    {
        string m_Text = string.Empty;
        public Text textComponent { get; set; }
        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? string.Empty;
                if (textComponent != null) textComponent.text = m_Text;
            }
        }
        public void ActivateInputField() => Select();
    }

    public class ScrollRect : MonoBehaviour
    {
        public float horizontalNormalizedPosition { get; set; }
        float m_VerticalNormalizedPosition;
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, m_VerticalNormalizedPosition);
            set { horizontalNormalizedPosition = value.x; m_VerticalNormalizedPosition = value.y; }
        }
    }
}

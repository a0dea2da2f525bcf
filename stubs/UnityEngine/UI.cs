// Stand-in for UnityEngine.UI (uGUI): Graphic, Image, Text, Selectable, Button, Toggle, Slider, InputField, ContentSizeFitter, CanvasScaler. Nothing is drawn; the state is kept for the game and the host's dump.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;

        /// <summary>
        /// The body is empty for every graphic, Image included, while Unity's Image sets the rect
        /// to its sprite's size.
        /// </summary>
        public virtual void SetNativeSize()
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite;
        public Type type;
        private float m_FillAmount = 1;

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public int fontSize = 14;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private bool m_Interactable = true;
        public Graphic targetGraphic;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public Image image
        {
            get => targetGraphic as Image;
            set => targetGraphic = value;
        }

        /// <summary>Interactable, and no CanvasGroup above it refuses interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Unity's Selectable leaves IsActive as active and enabled, but here it also requires
        /// IsInteractable, so a non-interactable slider ignores presses.
        /// </summary>
        public override bool IsActive() => base.IsActive() && IsInteractable();

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        /// <summary>
        /// eventData is not read, so any pointer button clicks, whereas Unity's Button reacts only
        /// to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public Graphic graphic;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set => m_Group = value;
        }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (value && m_Group != null)
            {
                // Only toggles under the root of the group's object are switched off, while
                // Unity's group tracks each toggle registered with it wherever it sits.
                foreach (Toggle other in m_Group.transform.root.GetComponentsInChildren<Toggle>(true))
                {
                    if (other != this && other.m_Group == m_Group && other.m_IsOn)
                    {
                        other.Set(false, notify);
                    }
                }
            }
            // Unity fades the graphic's alpha instead of enabling or disabling it.
            if (graphic != null)
            {
                graphic.enabled = value;
            }
            if (notify)
            {
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            // allowSwitchOff is checked only on a click, so setting isOn to false from code still
            // turns the last toggle off, which Unity's setter refuses while the group is active.
            if (m_IsOn && m_Group != null && !m_Group.allowSwitchOff)
            {
                return;
            }
            isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue;
        public float maxValue = 1;
        public bool wholeNumbers;
        [SerializeField] private float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        /// <summary>As in Unity, a press moves the value to the pointer: here along the slider's own rect, left to right.</summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            Rect area = ((RectTransform)transform).rect;
            if (!IsActive() || area.width <= 0 || transform.lossyScale.x == 0)
            {
                return;
            }
            float local = (eventData.position.x - Screen.width / 2f - transform.position.x) / transform.lossyScale.x;
            value = Mathf.Lerp(minValue, maxValue, (local - area.x) / area.width);
        }

        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
            if (wholeNumbers)
            {
                v = Mathf.Round(v);
            }
            if (m_Value == v)
            {
                return;
            }
            m_Value = v;
            if (notify)
            {
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        public Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit)
                {
                    v = v.Substring(0, characterLimit);
                }
                if (m_Text == v)
                {
                    return;
                }
                m_Text = v;
                if (textComponent != null)
                {
                    textComponent.text = v;
                }
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(750, 1334);
    }
}

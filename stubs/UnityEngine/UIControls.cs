// Stands in for Unity's UnityEngine.UI controls (Selectable, Button, Toggle, ToggleGroup, Slider, InputField, ScrollRect).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        /// <summary>
        /// Makes this the current EventSystem's selected object.
        /// </summary>
        public virtual void Select()
        {
            var event_system = EventSystem.current;
            if (event_system != null)
            {
                event_system.SetSelectedGameObject(gameObject);
            }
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
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// A left click presses the button only while it is active and interactable.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (!IsActive() || !IsInteractable())
            {
                return;
            }

            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>
        /// Setting a new value fires onValueChanged; in a group, turning on turns the others off,
        /// and the last one on stays on unless the group allows switching off.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetToggleGroup(value, true); }
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }

            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }

            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }

            if (setMemberValue)
            {
                m_Group = newGroup;
            }

            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                if (isOn)
                {
                    newGroup.NotifyToggleOn(this);
                }
            }
        }

        private void OnEnable()
        {
            SetToggleGroup(m_Group, false);
        }

        private void OnDisable()
        {
            SetToggleGroup(null, false);
        }

        /// <summary>
        /// A left click flips the toggle only while it is active and interactable.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (!IsActive() || !IsInteractable())
            {
                return;
            }

            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;

        // Filled by the toggles while they are active, as in Unity.
        [NonSerialized] private List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        /// <summary>
        /// Turns every other toggle of the group off.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            if (!m_Toggles.Contains(toggle))
            {
                throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
            }

            foreach (var other in Members())
            {
                if (other == toggle)
                {
                    continue;
                }

                other.Set(false, sendCallback);
            }
        }

        public bool AnyTogglesOn()
        {
            return Members().Exists(t => t.isOn);
        }

        /// <summary>
        /// Turns all toggles off, with callbacks, even when the group does not allow switching off.
        /// </summary>
        public void SetAllTogglesOff(bool sendCallback = true)
        {
            var old_allow_switch_off = m_AllowSwitchOff;
            m_AllowSwitchOff = true;
            foreach (var toggle in Members())
            {
                toggle.Set(false, sendCallback);
            }

            m_AllowSwitchOff = old_allow_switch_off;
        }

        /// <summary>
        /// The registered toggles still alive, active and in this group (a copied list may hold
        /// others), as a copy callbacks may not disturb.
        /// </summary>
        private List<Toggle> Members()
        {
            if (m_Toggles == null)
            {
                m_Toggles = new List<Toggle>();
            }

            m_Toggles.RemoveAll(t => t == null || t.group != this || !t.IsActive());
            return new List<Toggle>(m_Toggles);
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] protected float m_Value;

        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>
        /// Kept between 0 and 1 (Unity's default range); a change fires onValueChanged with the
        /// new value.
        /// </summary>
        public float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        private void Set(float input, bool sendCallback)
        {
            var new_value = Mathf.Clamp(input, 0f, 1f);
            if (m_Value == new_value)
            {
                return;
            }

            m_Value = new_value;
            if (sendCallback)
            {
                onValueChanged.Invoke(new_value);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;

        /// <summary>
        /// Raised by whoever ends the editing (the host, after typing).
        /// </summary>
        public SubmitEvent onEndEdit = new SubmitEvent();

        /// <summary>
        /// Setting the text is also how the host types: text past characterLimit (when above 0)
        /// is cut.
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                {
                    return;
                }

                var new_text = value ?? string.Empty;
                if (m_CharacterLimit > 0 && new_text.Length > m_CharacterLimit)
                {
                    new_text = new_text.Substring(0, m_CharacterLimit);
                }

                m_Text = new_text;
            }
        }

        /// <summary>
        /// Applies to text set afterwards; the current text is left as it is, as in Unity.
        /// </summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set { m_CharacterLimit = Math.Max(0, value); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;

        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        /// <summary>
        /// Scroll position from (0, 0) bottom left to (1, 1) top right; kept as set, since no
        /// layout is computed.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set { m_NormalizedPosition = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y)); }
        }
    }
}

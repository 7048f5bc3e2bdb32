// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Button, Toggle, ToggleGroup, InputField) with the player's press/type helpers.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>interactable, and no CanvasGroup above it (up to one that ignores its parents) forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.interactable) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>Player helper: a click. Invokes onClick only when active, enabled and interactable; returns whether it did.</summary>
        public bool Press()
        {
            if (!IsActive() || !IsInteractable()) return false;
            m_OnClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        // Enabled toggles, so a ToggleGroup finds its members without keeping a list of its own.
        internal static readonly List<Toggle> s_Enabled = new List<Toggle>();

        [SerializeField] private bool m_IsOn;
        private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; if (m_Group != null && m_IsOn && IsActive()) m_Group.NotifyToggleOn(this); }
        }

        protected override void OnEnable()
        {
            if (!s_Enabled.Contains(this)) s_Enabled.Add(this);
            if (m_Group != null && m_IsOn) m_Group.NotifyToggleOn(this);
        }

        protected override void OnDisable() { s_Enabled.Remove(this); }
        protected override void OnDestroy() { s_Enabled.Remove(this); }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                // A group that does not allow switching off keeps its last toggle on.
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        private List<Toggle> Members()
        {
            Toggle.s_Enabled.RemoveAll(t => t == null);
            return Toggle.s_Enabled.FindAll(t => ReferenceEquals(t.group, this));
        }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in Members())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return Members().Exists(t => t.isOn); }

        protected override void Start()
        {
            // As Unity's EnsureValidState: only the first toggle that is on stays on.
            var on = Members().FindAll(t => t.isOn);
            for (int i = 1; i < on.Count; i++) on[i].isOn = false;
        }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private bool m_Focused;

        public OnValidateInput onValidateInput;
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public string text { get { return m_Text; } set { SetText(value, true); } }

        // As Unity: unchanged text does nothing; otherwise each char goes through onValidateInput and the limit applies.
        private void SetText(string value, bool sendCallback)
        {
            if (m_Text == value) return;
            value = (value ?? string.Empty).Replace("\0", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            if (onValidateInput != null)
            {
                m_Text = string.Empty;
                int n = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
                for (int i = 0; i < n; i++)
                {
                    char c = onValidateInput(m_Text, m_Text.Length, value[i]);
                    if (c != 0) m_Text += c;
                }
            }
            else
                m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }

        public override void Select()
        {
            base.Select();
            ActivateInputField();
        }

        public void ActivateInputField() { if (IsActive() && IsInteractable()) m_Focused = true; }
        public void DeactivateInputField() { if (m_Focused) { m_Focused = false; m_OnEndEdit.Invoke(m_Text); } }
        protected override void OnDisable() { m_Focused = false; }

        /// <summary>
        /// Player helper: types s at the end of the text, one char at a time like a keyboard. Each char goes
        /// through onValidateInput (a returned '\0' drops it) and the character limit, then onValueChanged fires.
        /// '\b' deletes the last char; '\n' ends the edit (onEndEdit). Returns false when the field is
        /// inactive or not interactable.
        /// </summary>
        public bool Type(string s)
        {
            if (!IsActive() || !IsInteractable()) return false;
            m_Focused = true;
            foreach (char ch in s ?? string.Empty)
            {
                if (ch == '\b')
                {
                    if (m_Text.Length == 0) continue;
                    m_Text = m_Text.Substring(0, m_Text.Length - 1);
                }
                else if (ch == '\n') { DeactivateInputField(); continue; }
                else
                {
                    if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) continue;
                    char c = onValidateInput != null ? onValidateInput(m_Text, m_Text.Length, ch) : ch;
                    if (c == 0) continue;
                    m_Text += c;
                }
                m_OnValueChanged.Invoke(m_Text);
            }
            return true;
        }
    }
}

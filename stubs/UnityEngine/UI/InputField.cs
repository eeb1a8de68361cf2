// Stand-in for Unity's InputField (UnityEngine.UI): holds the text. This machine has no keyboard, so the
// field never takes focus and onEndEdit fires only when a caller invokes it.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
        }

        public bool isFocused
        {
            get { return false; }
        }

        // Would open the on-screen keyboard; there is none here.
        public void ActivateInputField() { }
    }
}

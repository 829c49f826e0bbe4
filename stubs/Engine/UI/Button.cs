// Stand-in for UnityEngine.UI.Button: a click event and the interactable switch. Nothing clicks it by
// itself; the host or a test presses it with onClick.Invoke().
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : UIBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        [SerializeField]
        private bool m_Interactable = true;

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }
}

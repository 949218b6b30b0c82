// Stands in for UnityEngine.UI.Button. The host clicks with onClick.Invoke() when IsClickable.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        private UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>A real click reaches onClick only on an interactable, enabled button in an active hierarchy.</summary>
        internal bool IsClickable => interactable && isActiveAndEnabled;
    }
}

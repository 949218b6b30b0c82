// Stands in for UnityEngine.UI.ScrollRect: moving the horizontal position fires onValueChanged at once.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [UIComponent]
    public class ScrollRect : Behaviour
    {
        private float m_HorizontalNormalizedPosition;
        private UnityEvent<Vector2> m_OnValueChanged = new UnityEvent<Vector2>();

        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalizedPosition; }
            set
            {
                if (m_HorizontalNormalizedPosition == value)
                {
                    return;
                }
                m_HorizontalNormalizedPosition = value;
                // Y is always 0 here; Unity passes the vertical normalized position.
                m_OnValueChanged.Invoke(new Vector2(value, 0f));
            }
        }

        public UnityEvent<Vector2> onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }
    }
}

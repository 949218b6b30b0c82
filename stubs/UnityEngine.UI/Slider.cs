// Stands in for UnityEngine.UI.Slider: setting a new value fires onValueChanged (no min/max clamping).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] private float m_Value;
        private UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

        public float value
        {
            get { return m_Value; }
            set
            {
                if (m_Value == value)
                {
                    return;
                }
                m_Value = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public UnityEvent<float> onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }
    }
}

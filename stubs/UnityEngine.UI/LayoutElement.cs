// Stands in for UnityEngine.UI.LayoutElement: stores its preferred width (-1 means unset).
namespace UnityEngine.UI
{
    [UIComponent]
    public class LayoutElement : Behaviour
    {
        [SerializeField] private float m_PreferredWidth = -1f;

        public float preferredWidth
        {
            get { return m_PreferredWidth; }
            set { m_PreferredWidth = value; }
        }
    }
}

// Stands in for UnityEngine.UI.LayoutGroup, the base of the layout controllers.
namespace UnityEngine.UI
{
    [UIComponent]
    public abstract class LayoutGroup : Behaviour
    {
        [SerializeField] private RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }
    }
}

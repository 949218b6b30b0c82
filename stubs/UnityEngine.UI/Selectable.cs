// Stands in for UnityEngine.UI.Selectable, the base of the clickable widgets.
namespace UnityEngine.UI
{
    [UIComponent]
    public class Selectable : Behaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }
}

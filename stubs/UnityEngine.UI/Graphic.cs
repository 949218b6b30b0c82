// Stands in for UnityEngine.UI.Graphic, the base of every drawn UI element: it only stores its values.
namespace UnityEngine.UI
{
    [UIComponent]
    public abstract class Graphic : Behaviour
    {
        // The canvas's shared default, returned while no material is set (as in the engine, never null).
        private static readonly Material s_DefaultMaterial = new Material { name = "Default UI Material" };

        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : s_DefaultMaterial; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }
}

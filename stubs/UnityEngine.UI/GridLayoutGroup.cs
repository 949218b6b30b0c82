// Stands in for UnityEngine.UI.GridLayoutGroup: stores its grid settings (the engine's defaults).
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private int m_ConstraintCount = 2;
        [SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Spacing;

        public int constraintCount
        {
            get { return m_ConstraintCount; }
            // Stores any value; Unity raises values below 1 to 1.
            set { m_ConstraintCount = value; }
        }

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }
}

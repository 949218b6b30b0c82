// Stands in for UnityEngine.UI.HorizontalLayoutGroup: computes its preferred width from its active children.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        /// <summary>Padding, plus each active child's LayoutElement.preferredWidth (unset counts 0), plus the gaps.</summary>
        public float preferredWidth
        {
            // Computed on each read; Unity returns the total stored by its last layout
            // calculation.
            get
            {
                float width = padding.horizontal;
                int count = 0;
                for (int i = 0; i < transform.childCount; i++)
                {
                    Transform child = transform.GetChild(i);
                    if (!child.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    LayoutElement element = child.GetComponent<LayoutElement>();
                    if (element != null && element.preferredWidth > 0f)
                    {
                        width += element.preferredWidth;
                    }
                    count++;
                }
                return count > 0 ? width + m_Spacing * (count - 1) : width;
            }
        }
    }
}

// Stands in for UnityEngine.UI.AspectRatioFitter: stores its aspect ratio.
namespace UnityEngine.UI
{
    [UIComponent]
    public class AspectRatioFitter : Behaviour
    {
        [SerializeField] private float m_AspectRatio = 1f;

        public float aspectRatio
        {
            get { return m_AspectRatio; }
            set { m_AspectRatio = value; }
        }
    }
}

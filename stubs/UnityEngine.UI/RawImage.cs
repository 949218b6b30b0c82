// Stands in for UnityEngine.UI.RawImage: stores its texture.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }
}

// Stand-in for UnityEngine.Renderer, the base of sprite and particle renderers: stores its sorting layer and order.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public string sortingLayerName { get; set; }

        public int sortingOrder { get; set; }
    }
}

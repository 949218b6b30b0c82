// Stand-in for UnityEngine.CanvasGroup: a UI group's shared alpha.
namespace UnityEngine
{
    [UIComponent]
    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }
}

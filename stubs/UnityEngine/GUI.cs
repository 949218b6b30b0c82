// Stand-in for the engine's immediate-mode GUI (IMGUI): OnGUI events, GUI.Button hit tests, key codes.
namespace UnityEngine
{
    public enum EventType
    {
        MouseUp,
        KeyDown,
        Repaint,
        Used
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public class Event
    {
        public static Event current { get; internal set; }

        public EventType type { get; set; }

        public Vector2 mousePosition { get; set; }

        public KeyCode keyCode { get; set; }

        public bool isKey
        {
            get { return type == EventType.KeyDown; }
        }

        public void Use()
        {
            type = EventType.Used;
        }
    }

    public class GUIStyle
    {
        public static GUIStyle none { get; } = new GUIStyle();
    }

    public static class GUI
    {
        static GUI()
        {
            EngineLoop.Resetting += () => LastDrawn = null;
        }

        public static int depth { get; set; }

        /// <summary>For the host: the latest DrawTexture call's rect and texture.</summary>
        internal static System.Tuple<Rect, Texture> LastDrawn { get; private set; }

        public static void DrawTexture(Rect position, Texture image)
        {
            LastDrawn = System.Tuple.Create(position, image);
        }

        // True only for a queued click inside the rect during this OnGUI pass; the click is then used.
        public static bool Button(Rect position, Texture image, GUIStyle style)
        {
            Event e = Event.current;
            if (e != null && e.type == EventType.MouseUp && position.Contains(e.mousePosition))
            {
                e.Use();
                return true;
            }
            return false;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;

        public static int height { get; set; } = 1920;
    }
}

// The host's handle on the engine stand-in (used only by example/ and tests): runs frames on a simulated clock.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<Func<float, bool>> tweens = new List<Func<float, bool>>();
        private static readonly Queue<Event> guiEvents = new Queue<Event>();

        public static float Time { get; private set; }

        public static int FrameCount { get; private set; }

        internal static event Action Resetting;

        // One frame: scene load, Start, fixed step, coroutines, tweens, OnGUI, destroy, end of frame, destroy.
        public static void Frame(float dt = 1f / 30f)
        {
            FrameCount++;
            Time += dt;
            SceneManager.LoadPending();
            World.RunStarts();
            // Runs exactly once per Frame, while Unity runs its fixed step zero or more times per
            // frame depending on elapsed time.
            Scheduler.Resume(Scheduler.Phase.Fixed);
            Scheduler.Resume(Scheduler.Phase.Update);
            RunTweens(dt);
            RunGUI();
            World.FlushDestroys();
            Scheduler.Resume(Scheduler.Phase.EndOfFrame);
            World.FlushDestroys();
        }

        public static void Run(float seconds, float dt = 1f / 30f)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / dt - 1e-4));
            for (int i = 0; i < frames; i++)
            {
                Frame(dt);
            }
        }

        // Destroys every object and clears the stand-in's state; tests call it first.
        public static void Reset()
        {
            World.Clear();
            Scheduler.Clear();
            tweens.Clear();
            guiEvents.Clear();
            SceneManager.ClearState();
            PlayerPrefs.DeleteAll();
            Debug.Logs.Clear();
            Screen.width = 1080;
            Screen.height = 1920;
            Time = 0f;
            FrameCount = 0;
            Resetting?.Invoke();
        }

        // A click (mouse up) at a screen point, delivered to the next frame's OnGUI.
        public static void QueueClick(Vector2 point)
        {
            guiEvents.Enqueue(new Event { type = EventType.MouseUp, mousePosition = point });
        }

        public static void QueueKey(KeyCode key)
        {
            guiEvents.Enqueue(new Event { type = EventType.KeyDown, keyCode = key });
        }

        public static void ApplicationPause(bool paused)
        {
            World.Broadcast("OnApplicationPause", paused);
        }

        public static void ApplicationQuit()
        {
            World.Broadcast("OnApplicationQuit");
        }

        internal static void AddTween(Func<float, bool> step)
        {
            tweens.Add(step);
        }

        private static void RunTweens(float dt)
        {
            foreach (Func<float, bool> step in tweens.ToArray())
            {
                bool more;
                try
                {
                    more = step(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more)
                {
                    tweens.Remove(step);
                }
            }
        }

        private static void RunGUI()
        {
            List<Event> events = new List<Event>(guiEvents);
            guiEvents.Clear();
            // Each queued event and then one Repaint reach OnGUI; Unity also sends a Layout event
            // before each, which never happens here.
            events.Add(new Event { type = EventType.Repaint });
            foreach (Event e in events)
            {
                Event.current = e;
                foreach (GameObject go in World.Objects.ToArray())
                {
                    foreach (Component c in go.Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.Live && World.HasMessage(mb, "OnGUI"))
                        {
                            World.Send(mb, "OnGUI");
                        }
                    }
                }
            }
            Event.current = null;
        }
    }
}

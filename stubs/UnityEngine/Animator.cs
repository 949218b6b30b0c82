// Stand-in for UnityEngine.Animator: records the played state and parameters; clip lengths and events come from host tables.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Host tables: a state's clip length in seconds, and the method an animation event calls at the end of a state.
        internal static readonly Dictionary<string, float> ClipLengths = new Dictionary<string, float>();
        internal static readonly Dictionary<string, string> Events = new Dictionary<string, string>();

        internal string DefaultState;
        internal string LastPlayed;
        internal readonly Dictionary<string, bool> Bools = new Dictionary<string, bool>();
        internal readonly List<string> Triggers = new List<string>();

        private bool initialized;

        static Animator()
        {
            EngineLoop.Resetting += () =>
            {
                ClipLengths.Clear();
                Events.Clear();
            };
        }

        public bool isInitialized
        {
            get { return initialized; }
        }

        // Starts the state; a state listed in Events calls its method on this object's scripts when the clip ends.
        public void Play(string stateName)
        {
            LastPlayed = stateName;
            if (!Events.TryGetValue(stateName, out string method))
            {
                return;
            }
            float remaining = Length(stateName);
            EngineLoop.AddTween(dt =>
            {
                remaining -= dt;
                if (remaining > 0f)
                {
                    return true;
                }
                if (this != null && isActiveAndEnabled && LastPlayed == stateName)
                {
                    World.SendToObject(gameObject, method);
                }
                return false;
            });
        }

        public void SetBool(string name, bool value)
        {
            Bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(Length(LastPlayed ?? DefaultState));
        }

        internal override void EngineEnabled()
        {
            initialized = true;
        }

        private static float Length(string state)
        {
            return state != null && ClipLengths.TryGetValue(state, out float length) ? length : 0f;
        }
    }
}

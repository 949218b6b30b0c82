// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: parts attached to a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        private bool enabledSelf = true;

        // Lifecycle state kept by the world: Awake has run, the behaviour counts as enabled (OnEnable ran), Start ran.
        internal bool Awoken;
        internal bool Live;
        internal bool Started;

        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf == value)
                {
                    return;
                }
                enabledSelf = value;
                World.Refresh(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return Live; }
        }

        // Called each time the behaviour becomes active and enabled, and when it stops being so.
        internal virtual void EngineEnabled()
        {
        }

        internal virtual void EngineDisabled()
        {
        }
    }
}

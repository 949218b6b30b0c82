// Stand-in for UnityEngine.GameObject: a named, activatable node holding an ordered list of components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool KeptOnLoad;
        internal bool InWorld;
        private bool active = true;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            Attach(new Transform());
            if (register)
            {
                World.Register(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return active && !IsDestroyed && ((object)parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            World.RefreshSubtree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component;
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                component = transform;
            }
            else
            {
                component = (Component)Activator.CreateInstance(type, true);
                Attach(component);
            }
            if (type == typeof(RectTransform) || type.IsDefined(typeof(UIComponentAttribute), true))
            {
                MakeRect();
            }
            if (type == typeof(RectTransform))
            {
                return transform;
            }
            World.Refresh(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            // The name is copied once, so later renames don't carry over; in Unity a component's
            // name is always its GameObject's name.
            if (component.name == null)
            {
                component.name = name;
            }
            Components.Add(component);
        }

        internal void MakeRect()
        {
            Transform old = transform;
            if (old is RectTransform)
            {
                return;
            }
            RectTransform rect = new RectTransform();
            rect.owner = this;
            rect.name = name;
            rect.TakeOver(old);
            Components[0] = rect;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in Components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in Components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.Components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }
    }
}

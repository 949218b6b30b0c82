// Part of the engine stand-in: the scene's objects, their lifecycle messages and the deferred destroy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject go)
        {
            go.InWorld = true;
            Objects.Add(go);
        }

        internal static void RefreshSubtree(GameObject go)
        {
            ForSubtree(go, Refresh);
        }

        // The object's components, then its children's, depth first, over snapshots.
        private static void ForSubtree(GameObject go, Action<Component> action)
        {
            foreach (Component c in go.Components.ToArray())
            {
                action(c);
            }
            foreach (Transform child in go.transform.Children.ToArray())
            {
                ForSubtree(child.gameObject, action);
            }
        }

        internal static void Refresh(Component component)
        {
            Behaviour b = component as Behaviour;
            if ((object)b == null || b.IsDestroyed || !b.gameObject.InWorld)
            {
                return;
            }
            MonoBehaviour mb = b as MonoBehaviour;
            if (b.gameObject.activeInHierarchy && !b.Awoken)
            {
                b.Awoken = true;
                Send(mb, "Awake");
            }
            bool live = b.enabled && b.gameObject.activeInHierarchy && !b.IsDestroyed;
            if (live && !b.Live)
            {
                b.Live = true;
                Send(mb, "OnEnable");
                b.EngineEnabled();
                if (!b.Started && !pendingStart.Contains(b))
                {
                    pendingStart.Add(b);
                }
            }
            else if (!live && b.Live)
            {
                b.Live = false;
                Send(mb, "OnDisable");
                b.EngineDisabled();
            }
            if ((object)mb != null && !b.gameObject.activeInHierarchy)
            {
                Scheduler.StopAll(mb);
            }
        }

        internal static void RunStarts()
        {
            Behaviour[] batch = pendingStart.ToArray();
            pendingStart.Clear();
            foreach (Behaviour b in batch)
            {
                if (b.IsDestroyed || !b.Live || b.Started)
                {
                    continue;
                }
                b.Started = true;
                if (Send(b as MonoBehaviour, "Start") is System.Collections.IEnumerator routine)
                {
                    ((MonoBehaviour)b).StartCoroutine(routine);
                }
            }
        }

        internal static object Send(MonoBehaviour target, string message, params object[] args)
        {
            if ((object)target == null)
            {
                return null;
            }
            MethodInfo method = FindMessage(target.GetType(), message, args.Length);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static bool HasMessage(MonoBehaviour target, string message)
        {
            return FindMessage(target.GetType(), message, 0) != null;
        }

        private static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            if (messages.TryGetValue((type, message), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == message && m.GetParameters().Length == argCount)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            messages[(type, message)] = found;
            return found;
        }

        internal static void SendToObject(GameObject go, string message, params object[] args)
        {
            if ((object)go == null)
            {
                return;
            }
            foreach (Component c in go.Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.Live)
                {
                    Send(mb, message, args);
                }
            }
        }

        internal static void Broadcast(string message, params object[] args)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                SendToObject(go, message, args);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        internal static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                ForSubtree(go, TearDownComponent);
                go.transform.DetachFromParent();
                MarkDestroyed(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                // A Transform skips this branch and the next, so destroying one does nothing here,
                // while Unity logs an error and keeps it.
                TearDownComponent(c);
                c.gameObject.Components.Remove(c);
                c.IsDestroyed = true;
            }
            else if (!(obj is Component))
            {
                obj.IsDestroyed = true;
            }
        }

        private static void TearDownComponent(Component c)
        {
            if (!(c is Behaviour b))
            {
                return;
            }
            MonoBehaviour mb = b as MonoBehaviour;
            if (b.Live)
            {
                b.Live = false;
                Send(mb, "OnDisable");
                b.EngineDisabled();
            }
            if (b.Awoken)
            {
                b.Awoken = false;
                Send(mb, "OnDestroy");
            }
            if ((object)mb != null)
            {
                Scheduler.StopAll(mb);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.Children)
            {
                MarkDestroyed(child.gameObject);
            }
            foreach (Component c in go.Components)
            {
                c.IsDestroyed = true;
            }
            go.IsDestroyed = true;
            go.InWorld = false;
            Objects.Remove(go);
        }

        internal static void DestroyRoots(bool keepLoaded)
        {
            foreach (GameObject go in Objects.ToArray())
            {
                if ((object)go.transform.parent == null && !(keepLoaded && go.KeptOnLoad))
                {
                    QueueDestroy(go);
                }
            }
            FlushDestroys();
        }

        internal static void Clear()
        {
            // Objects that OnDestroy handlers create during the teardown are torn down as well.
            for (int pass = 0; pass < 4 && Objects.Count > 0; pass++)
            {
                DestroyRoots(false);
            }
            Objects.Clear();
            pendingDestroy.Clear();
            pendingStart.Clear();
        }
    }
}

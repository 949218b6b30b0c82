// Stand-in for UnityEngine.Object: the engine's base object (identity, destroyed-equals-null, Instantiate, Destroy).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]
[assembly: InternalsVisibleTo("Example")]

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        internal bool IsDestroyed;

        public override string ToString()
        {
            // Short type name here; Unity prints the namespace-qualified one.
            return name + " (" + GetType().Name + ")";
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.IsDestroyed;
            bool bNull = (object)b == null || b.IsDestroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Reference equality only; in Unity a destroyed object also Equals null.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original);
        }

        public static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.IsDestroyed)
            {
                return;
            }
            World.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.KeptOnLoad = true;
            }
        }
    }

    public class ScriptableObject : Object
    {
    }
}

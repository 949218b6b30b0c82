using System;
using System.Collections.Generic;

namespace Bejeweled.Events
{
    /// <summary>
    /// Delivers each event synchronously to the listeners of exactly its type, in registration
    /// order, over a snapshot taken when it is sent; a listener registered twice is kept once.
    /// </summary>
    public class EventManager
    {
        private readonly Dictionary<Type, List<Delegate>> listeners = new Dictionary<Type, List<Delegate>>();

        public void RegisterListenerForEvent<T>(Action<T> listener)
        {
            List<Delegate> list;
            if (!listeners.TryGetValue(typeof(T), out list))
            {
                list = new List<Delegate>();
                listeners[typeof(T)] = list;
            }
            if (!list.Contains(listener))
            {
                list.Add(listener);
            }
        }

        public void UnregisterListenerForEvent<T>(Action<T> listener)
        {
            List<Delegate> list;
            if (listeners.TryGetValue(typeof(T), out list))
            {
                list.Remove(listener);
            }
        }

        public void SendEvent<T>(T evt)
        {
            List<Delegate> list;
            if (!listeners.TryGetValue(typeof(T), out list))
            {
                return;
            }
            foreach (Delegate listener in list.ToArray())
            {
                ((Action<T>)listener)(evt);
            }
        }

        public void SendEvent<T>() where T : new()
        {
            SendEvent(new T());
        }
    }
}

using System;
using System.Collections.Generic;

namespace Game.Events
{
    /// <summary>
    /// Hands each game event to the listeners of its type.
    /// </summary>
    public static class EventManager
    {
        private static readonly Dictionary<Type, Delegate> listeners = new Dictionary<Type, Delegate>();

        public static void AddListener<T>(Action<T> listener)
        {
            Delegate current;
            listeners.TryGetValue(typeof(T), out current);
            listeners[typeof(T)] = Delegate.Combine(current, listener);
        }

        public static void SendEvent<T>(T e)
        {
            Delegate listener;
            if (listeners.TryGetValue(typeof(T), out listener))
            {
                ((Action<T>)listener)(e);
            }
        }
    }
}

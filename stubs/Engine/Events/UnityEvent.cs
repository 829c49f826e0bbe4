// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // Runtime listeners are not serialized, so a copy made by Instantiate starts without them, as in Unity.
        [NonSerialized]
        private List<UnityAction> listeners;

        public void AddListener(UnityAction call)
        {
            if (listeners == null)
            {
                listeners = new List<UnityAction>();
            }
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners = null;
        }

        public void Invoke()
        {
            if (listeners == null)
            {
                return;
            }
            foreach (var call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

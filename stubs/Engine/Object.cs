// Stand-in for UnityEngine.Object: the base of engine objects. A destroyed object compares equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName = "";

        /// <summary>
        /// A destroyed object still gives and takes its name here, unlike Unity, which throws
        /// MissingReferenceException.
        /// </summary>
        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public override bool Equals(object o) { return o is Object other ? this == other : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj, float t = 0f) { Runtime.Destroy(obj, t); }
        public static void DestroyObject(Object obj, float t = 0f) { Runtime.Destroy(obj, t); }
        public static void DontDestroyOnLoad(Object target) { Runtime.DontDestroyOnLoad(target); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Runtime.Instantiate(original); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Runtime.FindObjects<T>())
                return found;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return new List<T>(Runtime.FindObjects<T>()).ToArray(); }
    }
}

// Stand-in for UnityEngine.GameObject: a named, tagged node holding components, run by the stand-in Runtime.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeFlag = true;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool persistent;
        [NonSerialized] Transform transformPart;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transformPart = rect ? new RectTransform() : new Transform();
            transformPart.owner = this;
            this.components.Add(transformPart);
            Runtime.Register(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform))
                    AddComponent(t);
        }

        public Transform transform { get { return transformPart; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws for a tag not defined
        /// in the Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here, unlike Unity, which rejects values outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return activeFlag; } }
        public bool active { get { return activeInHierarchy; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformPart; t != null; t = t.parentPart)
                    if (!t.owner.activeFlag)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value)
                return;
            bool was = Runtime.Live(this);
            activeFlag = value;
            if (was && !value)
                Runtime.Deactivate(this);
            else if (!was && Runtime.Live(this))
                Runtime.Activate(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transformPart is RectTransform))
                    transformPart.ReplaceWithRect();
                return transformPart;
            }
            // Only the first type of each RequireComponent is added here, unlike Unity, which also
            // adds its second and third types.
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            return Attach(type);
        }

        internal Component Attach(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
                Runtime.Wake(mb);
            return c;
        }

        internal void ReplaceTransform(Transform t)
        {
            components[components.IndexOf(transformPart)] = t;
            transformPart = t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found)
                    return found;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (c is T found)
                    list.Add(found);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transformPart.children)
                child.owner.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            T[] all = GetComponentsInParent<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            for (Transform t = transformPart; t != null; t = t.parentPart)
                if (includeInactive || t.owner.activeInHierarchy)
                    list.AddRange(t.owner.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Runtime.SendMessage(this, methodName, value, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public static GameObject Find(string name) { return Runtime.Find(name); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Runtime.FindWithTag(tag); }
    }
}

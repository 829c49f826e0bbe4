// Stand-in for the engine's player loop (not a Unity API): object registry, life-cycle messages, coroutines,
// Invokes, delayed destruction, Instantiate and scene loading. EngineHost drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Runtime
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
            public float repeat;
        }

        const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static AsyncOperation pendingLoad;
        internal static Scene activeScene;
        static int suspended;

        internal static void Clear()
        {
            foreach (GameObject g in objects.ToArray())
                if (g.transform.parentPart == null)
                    DestroyNow(g);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            scenes.Clear();
            pendingScene = null;
            pendingLoad = null;
            activeScene = new Scene();
            suspended = 0;
        }

        // ---- registry and life cycle ----

        internal static void Register(GameObject g) { objects.Add(g); }

        internal static bool Live(GameObject g) { return !g.destroyed && !g.isAsset && g.activeInHierarchy; }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                    yield return mb;
        }

        static void Subtree(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (Transform c in g.transform.children)
                Subtree(c.owner, list);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (suspended > 0 || mb.destroyed || !Live(mb.owner))
                return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                if (mb.destroyed || !Live(mb.owner))
                    return;
            }
            if (mb.enabled && !mb.enableSent)
            {
                mb.enableSent = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Activate(GameObject g)
        {
            if (suspended > 0 || !Live(g))
                return;
            foreach (MonoBehaviour mb in Behaviours(g))
                Wake(mb);
            foreach (Transform c in g.transform.children.ToArray())
                Activate(c.owner);
        }

        internal static void Deactivate(GameObject g)
        {
            List<GameObject> all = new List<GameObject>();
            Subtree(g, all);
            foreach (GameObject o in all)
                foreach (MonoBehaviour mb in Behaviours(o))
                {
                    StopCoroutines(mb, null);
                    Disable(mb);
                }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableSent)
                return;
            mb.enableSent = false;
            Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled)
                Wake(mb);
            else
                Disable(mb);
        }

        internal static void Reparented(GameObject g, bool wasLive)
        {
            Transform p = g.transform.parentPart;
            if (p != null && p.owner.isAsset && !g.isAsset)
            {
                List<GameObject> all = new List<GameObject>();
                Subtree(g, all);
                foreach (GameObject o in all)
                    o.isAsset = true;
            }
            bool live = Live(g);
            if (wasLive && !live)
                Deactivate(g);
            else if (!wasLive && live)
                Activate(g);
        }

        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject g in objects)
            {
                if (g.transform == t)
                    return i;
                if (g.transform.parentPart == null)
                    i++;
            }
            return -1;
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(AllInstance))
                    if (m.Name == name && m.GetParameters().Length == args)
                    {
                        found = m;
                        break;
                    }
            methods[(type, name, args)] = found;
            return found;
        }

        static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
                return null;
            }
        }

        static object Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            return m == null ? null : Call(mb, m, null);
        }

        internal static void SendMessage(GameObject g, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            if (!Live(g))
                return;
            foreach (MonoBehaviour mb in Behaviours(g))
            {
                MethodInfo m = FindMethod(mb.GetType(), name, 1);
                object[] args = m != null ? new[] { value } : null;
                if (m == null || value == null && FindMethod(mb.GetType(), name, 0) != null)
                {
                    m = FindMethod(mb.GetType(), name, 0);
                    args = null;
                }
                if (m == null)
                    continue;
                received = true;
                Call(mb, m, args);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- coroutines and Invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!Live(mb.owner))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = mb, root = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0)
                        continue;
                    Finish(c);
                    foreach (Coroutine waiting in coroutines.ToArray())
                        if (waiting.waitFor == c && !waiting.done && Live(waiting.owner.owner))
                            Step(waiting);
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitFor = y;
                c.frame = Time.frameCount;
                if (y is WaitForSeconds w)
                    c.resumeAt = Time.timeValue + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static bool Ready(Coroutine c)
        {
            if (c.frame == Time.frameCount || c.waitFor is WaitForEndOfFrame)
                return false;
            if (c.waitFor is WaitForSeconds)
                return Time.timeValue >= c.resumeAt;
            if (c.waitFor is Coroutine other)
                return other.done;
            if (c.waitFor is AsyncOperation op)
                return op.isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                    continue;
                if (c.owner.destroyed || !Live(c.owner.owner))
                    Finish(c);
                else if (endOfFrame ? c.waitFor is WaitForEndOfFrame : Ready(c))
                    Step(c);
            }
        }

        // Stops the coroutine started with the given IEnumerator or Coroutine; all of them for null.
        internal static void StopCoroutines(MonoBehaviour mb, object which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == mb && (which == null || which == c || which == c.root))
                    Finish(c);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = mb, method = method, at = Time.timeValue + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(e => e.owner == mb && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e) || e.at > Time.timeValue)
                    continue;
                if (e.repeat > 0f && !e.owner.destroyed)
                    e.at += e.repeat;
                else
                    invokes.Remove(e);
                if (e.owner.destroyed)
                    continue;
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else
                    Call(e.owner, m, null);
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, float delay)
        {
            if (obj)
                pendingDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeValue + delay));
        }

        /// <summary>
        /// A Transform is skipped without any message, where Unity logs an error instead of
        /// destroying it.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject g)
            {
                Deactivate(g);
                CallOnDestroy(g);
                if (g.transform.parentPart != null)
                    g.transform.parentPart.children.Remove(g.transform);
                // Only what is still under the object after its OnDestroy calls goes with it.
                List<GameObject> all = new List<GameObject>();
                Subtree(g, all);
                foreach (GameObject o in all)
                {
                    foreach (Component c in o.components)
                        Forget(c);
                    o.destroyed = true;
                    objects.Remove(o);
                }
            }
            else if (obj is Component c && !(obj is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb, null);
                    Disable(mb);
                    if (mb.awoken)
                        Call(mb, "OnDestroy");
                }
                c.owner.components.Remove(c);
                Forget(c);
            }
            else if (!(obj is Transform))
                obj.destroyed = true;
        }

        // Parents first; a child that an OnDestroy moved out of the object gets no call.
        static void CallOnDestroy(GameObject g)
        {
            foreach (MonoBehaviour mb in Behaviours(g))
                if (mb.awoken)
                    Call(mb, "OnDestroy");
            foreach (Transform c in g.transform.children.ToArray())
                CallOnDestroy(c.owner);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, null);
                CancelInvoke(mb, null);
            }
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, double> p in pendingDestroys.ToArray())
                if (p.Value <= Time.timeValue)
                {
                    pendingDestroys.Remove(p);
                    DestroyNow(p.Key);
                }
        }

        internal static void DontDestroyOnLoad(Object obj)
        {
            GameObject g = obj as GameObject ?? (obj as Component)?.owner;
            if (g != null)
                g.transform.root.owner.persistent = true;
        }

        // ---- finding ----

        internal static IEnumerable<T> FindObjects<T>()
        {
            foreach (GameObject g in objects.ToArray())
                if (Live(g))
                    foreach (Component c in g.components)
                        if (c is T found && !c.destroyed)
                            yield return found;
        }

        internal static GameObject Find(string path)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.TrimStart('/').Split('/');
            foreach (GameObject g in objects.ToArray())
            {
                if (!Live(g))
                    continue;
                Transform t = g.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.owner.name == parts[i])
                {
                    t = t.parentPart;
                    i--;
                }
                if (i < 0 && (!rooted || t == null))
                    return g;
            }
            return null;
        }

        /// <summary>
        /// A tag that no object has gives an empty array here, whether or not the tag exists. Unity
        /// throws for a tag that is not defined in its tag manager.
        /// </summary>
        internal static GameObject[] FindWithTag(string tag)
        {
            return objects.FindAll(g => Live(g) && g.tag == tag).ToArray();
        }

        // ---- Instantiate: copy a hierarchy, remapping references inside it ----

        internal static Object Instantiate(Object original)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.owner;
            if (source == null)
            {
                Object copy = (Object)New(original.GetType());
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            suspended++;
            GameObject root;
            try
            {
                root = CloneTree(source, map);
                foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
                    if (p.Key is Component)
                        CopyFields(p.Key, p.Value, map);
                root.name = source.name + "(Clone)";
            }
            finally
            {
                suspended--;
            }
            Activate(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject g = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            g.tag = source.tag;
            g.layer = source.layer;
            g.activeFlag = source.activeFlag;
            map[source] = g;
            map[source.transform] = g.transform;
            foreach (Component c in source.components)
                if (!(c is Transform))
                    map[c] = g.Attach(c.GetType());
            foreach (Transform child in source.transform.children)
            {
                GameObject copy = CloneTree(child.owner, map);
                copy.transform.parentPart = g.transform;
                g.transform.children.Add(copy.transform);
            }
            return g;
        }

        static object New(Type t)
        {
            return t.GetConstructor(AllInstance, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static List<FieldInfo> CopiedFields(Type type)
        {
            if (fields.TryGetValue(type, out List<FieldInfo> list))
                return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(AllInstance))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (t.Assembly == typeof(Runtime).Assembly || f.IsPublic && !f.IsInitOnly || f.IsDefined(typeof(SerializeField))))
                        list.Add(f);
            fields[type] = list;
            return list;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in CopiedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType)
                return v;
            if (map.TryGetValue(v, out object mapped))
                return mapped;
            Type t = v.GetType();
            if (v is Object)
                return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (object item in (IList)v)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
            {
                object copy = New(t);
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            // Any other reference, a Dictionary for one, is shared with the original. Unity does
            // not serialize such fields, so its clone keeps the value its own initializer gave.
            return v;
        }

        // ---- the frame ----

        internal static void LoadScene(string name, AsyncOperation op)
        {
            pendingScene = name;
            pendingLoad = op;
        }

        static void ApplySceneLoad()
        {
            string name = pendingScene;
            AsyncOperation op = pendingLoad;
            pendingScene = null;
            pendingLoad = null;
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.parentPart == null && !g.persistent && !g.isAsset)
                    DestroyNow(g);
            Scene old = activeScene;
            activeScene = new Scene(name);
            if (scenes.TryGetValue(name, out Action build))
            {
                // As a scene is read before it wakes: every field is set before the first Awake.
                suspended++;
                try { build(); }
                finally { suspended--; }
                foreach (GameObject g in objects.ToArray())
                    if (g.transform.parentPart == null)
                        Activate(g);
            }
            else
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
            if (op != null)
                op.isDone = true;
            SceneManager.RaiseActiveSceneChanged(old, activeScene);
        }

        static List<MonoBehaviour> Running(bool needStarted)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in objects.ToArray())
                if (Live(g))
                    foreach (MonoBehaviour mb in Behaviours(g))
                        if (mb.enabled && mb.awoken && mb.started == needStarted)
                            list.Add(mb);
            return list;
        }

        static void Broadcast(List<MonoBehaviour> list, string message)
        {
            foreach (MonoBehaviour mb in list)
                if (!mb.destroyed && mb.enabled && Live(mb.owner))
                    Call(mb, message);
        }

        internal static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            if (pendingScene != null)
                ApplySceneLoad();
            foreach (MonoBehaviour mb in Running(false))
            {
                if (mb.destroyed || mb.started || !mb.enabled || !Live(mb.owner))
                    continue;
                mb.started = true;
                if (Call(mb, "Start") is IEnumerator routine)
                    StartCoroutine(mb, routine);
            }
            List<MonoBehaviour> running = Running(true);
            // FixedUpdate runs exactly once per frame here, just before Update, with no physics
            // step after it. Unity runs it zero or more times per frame on a fixed timestep.
            Broadcast(running, "FixedUpdate");
            Broadcast(running, "Update");
            RunInvokes();
            RunCoroutines(false);
            Broadcast(running, "LateUpdate");
            RunCoroutines(true);
            RunDestroys();
        }
    }
}

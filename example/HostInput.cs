// The engine's input delivery for typed commands, one a line, from a keyboard or a file alike, and
// the real-time frame loop the commands wait on:
//   click NAME         a Button's onClick when interactable, else OnMouseDown/OnMouseUp on an object
//                      with an enabled collider (NAME: an active object's name or the end of its path,
//                      NAME#N the N-th sibling of that name)
//   hold NAME SECONDS  pointer down, SECONDS of frames, pointer up (a long tap; a Button then clicks)
//   drag NAME X Y      pointer down, begin drag, drag to the screen point X Y, end drag, pointer up
//   wait SECONDS       run frames
//   show               the active objects as a tree, with texts, images' sprites and buttons'
//                      interactable state
//   quit
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class HostInput
    {
        sealed class UsageException : Exception
        {
            public UsageException(string message) : base(message) { }
        }

        const double FRAME = 1.0 / 30.0;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame = -1;

        // One frame with the real time elapsed since the last one (at most a quarter second), paced
        // to about 30 frames a second.
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            if (lastFrame >= 0 && now < lastFrame + FRAME)
            {
                Thread.Sleep(TimeSpan.FromSeconds(lastFrame + FRAME - now));
                now = clock.Elapsed.TotalSeconds;
            }
            float elapsed = lastFrame < 0 ? (float)FRAME : (float)Math.Min(now - lastFrame, 0.25);
            lastFrame = now;
            EngineHost.RunFrame(elapsed);
        }

        public static void Wait(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do
            {
                Frame();
            }
            while (clock.Elapsed.TotalSeconds < end);
        }

        // Runs one command; false for quit.
        public static bool Execute(string line, TextWriter output)
        {
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                return true;
            string command = words[0].ToLowerInvariant();
            try
            {
                switch (command)
                {
                    case "quit":
                        return false;
                    case "show":
                        Show(output);
                        return true;
                    case "wait":
                        Wait(Number(words, 1));
                        return true;
                    case "click":
                        Click(Find(words, 1, 0), output);
                        return true;
                    case "hold":
                        Hold(Find(words, 1, 1), Number(words, words.Length - 1));
                        return true;
                    case "drag":
                        Drag(Find(words, 1, 2), new Vector2(Number(words, words.Length - 2), Number(words, words.Length - 1)));
                        return true;
                }
            }
            catch (UsageException e)
            {
                output.WriteLine(e.Message);
                return true;
            }
            catch (Exception e)
            {
                // As the event system does, an exception of a handler is logged, not thrown.
                UnityEngine.Debug.LogException(e);
                return true;
            }
            output.WriteLine("commands: click NAME, hold NAME SECONDS, drag NAME X Y, wait SECONDS, show, quit");
            return true;
        }

        static float Number(string[] words, int at)
        {
            if (at < 1 || at >= words.Length || !float.TryParse(words[at], NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
                throw new UsageException(words[0] + ": a number is missing");
            return v;
        }

        // The object named by the words between the command and its numbers: an active object's
        // name or the end of its path, and "#N" for the N-th sibling of that name, as show numbers it.
        static GameObject Find(string[] words, int from, int numbers)
        {
            string given = string.Join(" ", words, from, Math.Max(0, words.Length - from - numbers));
            string name = given;
            int hash = given.LastIndexOf('#');
            int nth = 1;
            if (hash > 0 && int.TryParse(given.Substring(hash + 1), out int n))
            {
                name = given.Substring(0, hash);
                nth = n;
            }
            GameObject go = name.Length > 0 ? GameObject.Find(name) : null;
            if (go != null && (nth != 1 || go.transform.parent != null))
            {
                Transform first = go.transform;
                go = null;
                if (first.parent != null)
                    foreach (Transform c in Children(first.parent))
                        if (c.name == first.name && --nth == 0)
                            go = c.gameObject;
            }
            if (go == null)
                throw new UsageException(words[0] + ": no active object " + given);
            return go;
        }

        static void Click(GameObject go, TextWriter output)
        {
            Button button = go.GetComponent<Button>();
            if (button != null && button.enabled && button.interactable)
            {
                button.onClick.Invoke();
                return;
            }
            Collider collider = go.GetComponent<Collider>();
            if (collider != null && collider.enabled)
            {
                go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                return;
            }
            output.WriteLine("click: " + go.name + (button != null ? " is not interactable" : " takes no clicks"));
        }

        static void Hold(GameObject go, float seconds)
        {
            PointerEventData ev = Pointer(ScreenPoint(go));
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(ev));
            Wait(seconds);
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(ev));
            Button button = go.GetComponent<Button>();
            if (button != null && button.enabled && button.interactable)
                button.onClick.Invoke();
        }

        static void Drag(GameObject go, Vector2 to)
        {
            PointerEventData ev = Pointer(ScreenPoint(go));
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(ev));
            Frame();
            Send<IBeginDragHandler>(go, h => h.OnBeginDrag(ev));
            Frame();
            Input.mousePosition = to;
            ev.position = to;
            Send<IDragHandler>(go, h => h.OnDrag(ev));
            Frame();
            Send<IEndDragHandler>(go, h => h.OnEndDrag(ev));
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(ev));
            Frame();
        }

        static PointerEventData Pointer(Vector2 at)
        {
            Input.mousePosition = at;
            return new PointerEventData { position = at, enterEventCamera = Camera.main };
        }

        // UI objects sit in screen space; other objects are seen through the main camera.
        static Vector2 ScreenPoint(GameObject go)
        {
            Camera camera = Camera.main;
            return go.transform is RectTransform || camera == null ? (Vector2)go.transform.position : (Vector2)camera.WorldToScreenPoint(go.transform.position);
        }

        // As the event system does: the nearest object up the hierarchy with an enabled handler.
        static void Send<T>(GameObject go, Action<T> deliver)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (T h in t.GetComponents<T>())
                    if (!(h is Behaviour b) || b.enabled)
                        handlers.Add(h);
                if (handlers.Count == 0)
                    continue;
                foreach (T h in handlers)
                    deliver(h);
                return;
            }
        }

        static void Show(TextWriter output)
        {
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                if (t.parent == null)
                    Show(t, 0, t.name, output);
        }

        // Siblings of one name are numbered (name#2 ...); long runs of them (cells) show once, counted.
        static void Show(Transform t, int depth, string label, TextWriter output)
        {
            string line = new string(' ', depth * 2) + label;
            Text text = t.GetComponent<Text>();
            if (text != null)
                line += " \"" + text.text + "\"";
            Image image = t.GetComponent<Image>();
            if (image != null && image.sprite != null)
                line += " <" + image.sprite.name + ">";
            Button button = t.GetComponent<Button>();
            if (button != null)
                line += button.interactable ? " [button]" : " [button, not interactable]";
            // What the screen shows of the helpers' effects: moves, turns, scales, playing media.
            if (t.localPosition != Vector3.zero)
                line += " at " + t.localPosition;
            if (t.localEulerAngles != Vector3.zero)
                line += " turned " + t.localEulerAngles;
            if (t.localScale != Vector3.one)
                line += " scaled " + t.localScale;
            Camera camera = t.GetComponent<Camera>();
            if (camera != null)
                line += " fov " + camera.fieldOfView;
            if (t.GetComponent<AudioSource>()?.isPlaying == true || t.GetComponent<ParticleSystem>()?.isPlaying == true)
                line += " (playing)";
            output.WriteLine(line);
            List<Transform> children = Children(t);
            var seen = new Dictionary<string, int>();
            for (int i = 0; i < children.Count; i++)
            {
                string name = children[i].name;
                int run = 1;
                while (i + run < children.Count && children[i + run].name == name)
                    run++;
                if (run >= 6)
                {
                    Show(children[i], depth + 1, name + " x" + run, output);
                    i += run - 1;
                    continue;
                }
                seen[name] = seen.TryGetValue(name, out int n) ? n + 1 : 1;
                Show(children[i], depth + 1, seen[name] > 1 ? name + "#" + seen[name] : name, output);
            }
        }

        static List<Transform> Children(Transform t)
        {
            var children = new List<Transform>();
            foreach (Transform c in t)
                if (c.gameObject.activeSelf)
                    children.Add(c);
            return children;
        }
    }
}

// Reads typed commands, one a line, and plays them on the scene: taps, waiting game time, showing texts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public class CommandRunner
    {
        public const float FrameTime = 1f / 30f;
        /// <summary>Frames run after a tap, so replies queued by the tap arrive and their handlers run.</summary>
        public const int FramesAfterTap = 5;

        GameObject root;

        public CommandRunner() : this(null) { }
        public CommandRunner(GameObject root) { this.root = root; }

        GameObject Root => root != null ? root : (root = SceneBuilder.Root ?? GameObject.Find(SceneBuilder.RootName));

        /// <summary>
        /// Commands: tap PATH, wait SECONDS, show [PATH], list [PATH], quit. Ends at quit or end of input.
        /// </summary>
        public void Run(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int sp = line.IndexOf(' ');
                string cmd = sp < 0 ? line : line.Substring(0, sp);
                string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
                switch (cmd)
                {
                    case "quit": output.Flush(); return;
                    case "tap": Tap(arg, output); break;
                    case "wait": Wait(arg, output); break;
                    case "show": Show(arg, output); break;
                    case "list": List(arg, output); break;
                    default: output.WriteLine("unknown command: " + line); break;
                }
                output.Flush();
            }
        }

        /// <summary>Runs n frames of 1/30 s; an exception escaping a frame is printed and play goes on.</summary>
        public void Frames(int n, TextWriter output)
        {
            for (int i = 0; i < n; i++)
            {
                try { EngineLoop.Step(FrameTime); }
                catch (Exception e) { output.WriteLine("exception: " + e); }
            }
        }

        void Wait(string arg, TextWriter output)
        {
            if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) || s < 0)
            {
                output.WriteLine("wait needs a number of seconds: " + arg);
                return;
            }
            int n = (int)Math.Round(s / FrameTime);
            Frames(s > 0 && n == 0 ? 1 : n, output);
        }

        /// <summary>A pointer down, up and click at the object, handled by it or its nearest parent that takes clicks.</summary>
        void Tap(string path, TextWriter output)
        {
            GameObject go = Resolve(path, output);
            if (go == null) return;
            if (!go.activeInHierarchy)
            {
                output.WriteLine("not active: " + path);
                return;
            }
            GameObject target = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            if (target == null)
            {
                output.WriteLine("nothing to tap at " + path);
                return;
            }
            var data = new PointerEventData(EventSystem.current) { position = go.transform.position };
            data.pointerCurrentRaycast = new RaycastResult { gameObject = go };
            try
            {
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
            }
            catch (Exception e) { output.WriteLine("exception: " + e); }
            Frames(FramesAfterTap, output);
        }

        /// <summary>Each active Text under PATH (default the root) as `path = text`, line breaks written as \n.</summary>
        void Show(string path, TextWriter output)
        {
            GameObject go = path.Length == 0 ? Root : Resolve(path, output);
            if (go == null) return;
            if (!go.activeInHierarchy)
            {
                output.WriteLine("not active: " + path);
                return;
            }
            foreach (Transform t in ActiveTree(go.transform))
            {
                var text = t.GetComponent<Text>();
                if (text != null && text.enabled)
                    output.WriteLine(PathOf(t) + " = " + (text.text ?? "").Replace("\r", "").Replace("\n", "\\n"));
            }
        }

        /// <summary>The active objects directly under PATH, with [button] on those that take taps.</summary>
        void List(string path, TextWriter output)
        {
            GameObject go = path.Length == 0 ? Root : Resolve(path, output);
            if (go == null) return;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Transform c = go.transform.GetChild(i);
                if (!c.gameObject.activeSelf) continue;
                bool tappable = c.GetComponents<Component>().Any(x => x is IPointerClickHandler);
                output.WriteLine(PathOf(c) + (tappable ? " [button]" : "") + (c.childCount > 0 ? " /" : ""));
            }
        }

        /// <summary>PATH from the root: "MainCanvas" or "MainCanvas/child/...".</summary>
        public GameObject Find(string path)
        {
            GameObject r = Root;
            if (r == null || string.IsNullOrEmpty(path)) return null;
            path = path.Trim('/');
            if (path == r.name) return r;
            if (!path.StartsWith(r.name + "/")) return null;
            Transform t = r.transform.Find(path.Substring(r.name.Length + 1));
            if (path.Contains('#')) t = FindNth(r.transform, path.Substring(r.name.Length + 1));
            return t == null ? null : t.gameObject;
        }

        /// <summary>As Transform.Find, where a part "name#N" is the N-th (from 0) of the children called name
        /// (rows cloned from one prefab share a name).</summary>
        static Transform FindNth(Transform t, string path)
        {
            foreach (string part in path.Split('/'))
            {
                int hash = part.LastIndexOf('#'), n = 0;
                string name = hash >= 0 && int.TryParse(part.Substring(hash + 1), out n) ? part.Substring(0, hash) : part;
                t = Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.name == name).Skip(n).FirstOrDefault();
                if (t == null) return null;
            }
            return t;
        }

        GameObject Resolve(string path, TextWriter output)
        {
            GameObject go = Find(path);
            if (go == null) output.WriteLine("no object at path: " + path);
            return go;
        }

        static IEnumerable<Transform> ActiveTree(Transform t)
        {
            if (!t.gameObject.activeSelf) yield break;
            yield return t;
            for (int i = 0; i < t.childCount; i++)
                foreach (var c in ActiveTree(t.GetChild(i))) yield return c;
        }

        public static string PathOf(Transform t)
        {
            string p = t.name;
            for (Transform x = t.parent; x != null; x = x.parent) p = x.name + "/" + p;
            return p;
        }
    }
}

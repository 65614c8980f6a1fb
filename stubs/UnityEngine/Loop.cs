// A plain stand-in for the Unity engine: the frame loop, and the input commands that the start reads
// from stdin, carried out through the same event paths as a real mouse and keyboard.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class Loop
    {
        internal static int sMainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
        internal static readonly ConcurrentQueue<string> sCommands = new ConcurrentQueue<string>();
        static float sWaitUntil;
        const float FrameSeconds = 1f / 30;

        internal static void SetAppFolder(string dir) => Application.sAppFolder = dir;

        /// <summary>Runs frames until Application.Quit, or until the time is out.</summary>
        internal static void Run(float maxSeconds = float.MaxValue)
        {
            sMainThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
            var start = Time.sClock.Elapsed.TotalSeconds;
            while (!Application.sQuit && Time.sClock.Elapsed.TotalSeconds - start < maxSeconds)
            {
                var t0 = Time.sClock.Elapsed.TotalSeconds;
                Frame();
                var left = FrameSeconds - (Time.sClock.Elapsed.TotalSeconds - t0);
                if (left > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(left));
            }
            if (Application.sQuit) foreach (var mb in Behaviours()) Scene.Call(mb, "OnApplicationQuit");
            Console.Out.Flush();
        }

        static List<MonoBehaviour> Behaviours() =>
            Scene.AllObjects(true).SelectMany(g => g.mComponents.OfType<MonoBehaviour>()).Where(m => m.enabled && !m.mDestroyed).ToList();

        internal static void Frame()
        {
            float now = (float)Time.sClock.Elapsed.TotalSeconds;
            Time.sDelta = Math.Max(0.001f, now - Time.sTime);
            Time.sTime = now;
            Input.sKeys.Clear();
            if (now >= sWaitUntil && sCommands.TryDequeue(out var cmd))
            {
                try { Execute(cmd); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var mb in Behaviours().OrderBy(m => m.mOrder)) if (!mb.mStarted && mb.gameObject.activeInHierarchy && !mb.mDestroyed) { mb.mStarted = true; Scene.Call(mb, "Start"); }
            foreach (var mb in Behaviours()) if (mb.mStarted && mb.gameObject.activeInHierarchy && !mb.mDestroyed) Scene.Call(mb, "Update");
            foreach (var mb in Behaviours()) if (mb.mStarted && mb.gameObject.activeInHierarchy && !mb.mDestroyed) Scene.Call(mb, "LateUpdate");
            // Coroutines are stepped after LateUpdate here; in Unity, a coroutine waiting on yield
            // return null resumes after Update and before LateUpdate.
            foreach (var co in Scene.sCoroutines.ToList()) if (co.mOwner == null || (!co.mOwner.mDestroyed && co.mOwner.gameObject.activeInHierarchy)) Scene.StepCoroutine(co);
            GUI.sLabels.Clear();
            // OnGUI runs once per frame here, unlike Unity, which calls it several times per
            // frame, once for layout, once for repaint and once for each input event.
            foreach (var mb in Behaviours()) if (mb.gameObject.activeInHierarchy && !mb.mDestroyed) Scene.Call(mb, "OnGUI");
            GUI.sPressed = null;
            var pending = Scene.sPendingDestroy.ToList(); Scene.sPendingDestroy.Clear();
            foreach (var o in pending) Scene.DestroyNow(o);
        }

        // ---- commands ----
        internal static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            int sp = line.IndexOf(' ');
            string verb = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            switch (verb)
            {
                case "click": Click(rest, PointerEventData.InputButton.Left); break;
                case "rightclick": Click(rest, PointerEventData.InputButton.Right); break;
                case "type": { var (p, text) = PathAndText(rest); var f = Target(p)?.GetComponent<InputField>(); if (f == null) break; f.text = text; f.onEndEdit.Invoke(f.text); break; }
                case "select": { var (p, n) = PathAndText(rest); var d = Target(p)?.GetComponent<Dropdown>(); if (d != null) d.value = int.Parse(n); break; }
                case "drag": Drag(rest); break;
                case "hover": Hover(rest); break;
                case "key": Input.sKeys.UnionWith(Keys(rest)); break;
                case "hold": Input.sHeld.UnionWith(Keys(rest)); break;
                case "release": Input.sHeld.Clear(); break;
                case "mouse": { var a = rest.Split(' '); Input.sMouse = new Vector3(F(a[0]), F(a[1]), 0); break; }
                case "gui": if (rest.Length > 0) GUI.sPressed = rest; else foreach (var l in GUI.sLabels) Console.Out.WriteLine("[GUI \"" + l.Replace("\n", "\\n") + "\"]"); break;
                case "wait": sWaitUntil = Time.time + F(rest); break;
                case "dump": Console.Out.Write(Dump(rest)); Console.Out.Flush(); break;
                case "quit": Application.Quit(); break;
                default: Debug.LogWarning("unknown command: " + line); break;
            }
        }
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        static (string, string) Split(string rest) { int i = rest.IndexOf(' '); return i < 0 ? (rest, "") : (rest.Substring(0, i), rest.Substring(i + 1)); }
        static IEnumerable<KeyCode> Keys(string rest) => rest.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim(), true));
        /// <summary>A path that may hold spaces (the shortest one naming an object), and the text after it.</summary>
        static (string, string) PathAndText(string rest)
        {
            for (int i = rest.IndexOf(' '); i >= 0; i = rest.IndexOf(' ', i + 1))
                if (Target(rest.Substring(0, i), false) != null) return (rest.Substring(0, i), rest.Substring(i + 1));
            return Split(rest);
        }
        /// <summary>A path, and the screen point X Y written after it, if any.</summary>
        static (string, Vector2?) PathAndPoint(string rest)
        {
            var m = System.Text.RegularExpressions.Regex.Match(rest, @"^(.*) (-?[0-9.]+) (-?[0-9.]+)$");
            return m.Success ? (m.Groups[1].Value, new Vector2(F(m.Groups[2].Value), F(m.Groups[3].Value))) : (rest, null);
        }
        /// <summary>The topmost active object under the screen point, other than except, that takes the handler T.</summary>
        static GameObject TopmostAt<T>(Vector2 point, GameObject except) =>
            Scene.AllObjects(true).Where(g => g.activeInHierarchy && g != except && g.mComponents.OfType<T>().Any() && ((RectTransform)g.transform).ScreenRect.Contains(point)).LastOrDefault();

        /// <summary>An existing object at the path, without making placeholders. NAME#N is the N-th (from 1) active child of that name, #N of any name.</summary>
        internal static GameObject Target(string path, bool warn = true)
        {
            var parts = path.Split('/').Where(p => p.Length > 0).ToArray();
            var cur = Scene.sRoots.FirstOrDefault(g => g.name == parts[0] && g.mActiveSelf) ?? Scene.sRoots.FirstOrDefault(g => g.name == parts[0]);
            foreach (var p in parts.Skip(1))
            {
                if (cur == null) break;
                int hash = p.LastIndexOf('#');
                if (hash >= 0 && int.TryParse(p.Substring(hash + 1), out int n))
                {
                    cur = cur.transform.mChildren.Select(c => c.gameObject).Where(c => (hash == 0 || c.name == p.Substring(0, hash)) && c.mActiveSelf).Skip(n - 1).FirstOrDefault();
                    continue;
                }
                cur = cur.transform.mChildren.Select(c => c.gameObject).FirstOrDefault(c => c.name == p && c.mActiveSelf) ?? cur.transform.mChildren.Select(c => c.gameObject).FirstOrDefault(c => c.name == p);
            }
            if (cur == null && warn) Debug.LogWarning("no object at " + path);
            return cur;
        }

        static Vector2 Center(GameObject go) { var r = ((RectTransform)go.transform).ScreenRect; return r.center; }

        /// <summary>The pointer is on the object's centre, or on the screen point X Y given after the path (nothing lays lists out here).</summary>
        static void Click(string rest, PointerEventData.InputButton b)
        {
            var (path, at) = PathAndPoint(rest);
            var go = Target(path);
            if (go == null) return;
            if (!go.activeInHierarchy) { Debug.LogWarning("not active: " + path); return; }
            // The pointer events go straight to the named object with no raycast, so an object
            // lying over it does not catch the click, unlike Unity's EventSystem.
            var e = new PointerEventData(EventSystem.current) { button = b, position = at ?? Center(go) };
            e.hovered.Add(go);
            Input.sMouse = e.position;
            var pressed = EventSystem.Execute<IPointerDownHandler>(go, h => h.OnPointerDown(e));
            EventSystem.Execute<IPointerUpHandler>(pressed ?? go, h => h.OnPointerUp(e));
            EventSystem.Execute<IPointerClickHandler>(go, h => h.OnPointerClick(e));
            if (go.mComponents.OfType<Selectable>().Any()) EventSystem.current.SetSelectedGameObject(go);
        }

        static GameObject sHovered;
        /// <summary>The pointer leaves the object that it was over and rests on the centre of this one.</summary>
        static void Hover(string path)
        {
            var go = Target(path);
            if (go == null) return;
            var e = new PointerEventData(EventSystem.current) { position = Center(go) };
            if (sHovered != null) EventSystem.Execute<IPointerExitHandler>(sHovered, h => h.OnPointerExit(e));
            Input.sMouse = e.position;
            EventSystem.Execute<IPointerEnterHandler>(sHovered = go, h => h.OnPointerEnter(e));
        }

        static void Drag(string rest)
        {
            var (path, at) = PathAndPoint(rest);
            var go = Target(path);
            if (go == null) return;
            var to = at.Value;
            var e = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = Center(go) };
            e.hovered.Add(go);
            Input.sMouse = e.position;
            var pressed = EventSystem.Execute<IPointerDownHandler>(go, h => h.OnPointerDown(e));
            // The drag starts at once, with no drag threshold, and sends a single OnDrag that
            // carries the whole move. Unity sends OnDrag on every frame while the pointer moves.
            var dragged = EventSystem.Execute<IBeginDragHandler>(go, h => h.OnBeginDrag(e)) ?? go;
            e.pointerDrag = dragged;
            e.delta = to - e.position; e.position = to; Input.sMouse = to;
            // The pointer enters the topmost object under it that takes the enter event, and the ones holding it.
            var over = TopmostAt<IPointerEnterHandler>(to, dragged);
            // Each enter handler is called directly on the object under the point and on every one
            // of its parents, not through the EventSystem's own enter and exit bookkeeping.
            for (var t = over?.transform; t != null; t = t.parent) foreach (var h in t.gameObject.mComponents.OfType<IPointerEnterHandler>().ToList()) h.OnPointerEnter(e);
            EventSystem.Execute<IDragHandler>(dragged, h => h.OnDrag(e));
            var target = TopmostAt<IDropHandler>(to, dragged);
            if (target != null) EventSystem.Execute<IDropHandler>(target, h => h.OnDrop(e));
            EventSystem.Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(e));
            EventSystem.Execute<IPointerUpHandler>(pressed ?? go, h => h.OnPointerUp(e));
        }

        internal static string Dump(string path)
        {
            var sb = new StringBuilder();
            void Walk(GameObject g, int depth)
            {
                if (!g.mActiveSelf) return;
                sb.Append(' ', depth * 2).Append(g.name);
                foreach (var c in g.mComponents)
                    switch (c)
                    {
                        case InputField f: sb.Append(" [InputField \"").Append(f.text).Append("\"]"); break;
                        case Text t: sb.Append(" [Text \"").Append(t.text.Replace("\n", "\\n")).Append("\"]"); break;
                        case Dropdown d: sb.Append(" [Dropdown ").Append(d.value).Append(' ').Append(d.options.Count > d.value ? "\"" + d.options[d.value].text + "\"" : "-").Append(" of ").Append(d.options.Count).Append(']'); break;
                        case Toggle tg: sb.Append(" [Toggle ").Append(tg.isOn ? "on" : "off").Append(']'); break;
                        case Button bt: if (!bt.interactable) sb.Append(" [Button disabled]"); break;
                    }
                sb.Append('\n');
                foreach (var ch in g.transform.mChildren.ToList()) Walk(ch.gameObject, depth + 1);
            }
            if (string.IsNullOrEmpty(path)) foreach (var r in Scene.sRoots.ToList()) Walk(r, 0);
            else { var t = Target(path); if (t != null) Walk(t, 0); }
            sb.Append("--- end of dump\n");
            return sb.ToString();
        }
    }
}

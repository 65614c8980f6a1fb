// A plain stand-in for the Unity engine: objects with Unity's null rule, GameObjects, components,
// the Transform hierarchy, Instantiate as a deep clone, and the placeholders that stand for what
// scenes and prefabs would hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;
        string mName = "";
        public virtual string name { get => mName; set => mName = value ?? ""; }

        static bool IsNull(Object o) => o is null || o.mDestroyed;
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); if (an || bn) return an && bn; return ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object ob ? this == ob : (o == null && IsNull(this));
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Scene.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Scene.Clone(original, parent);
        /// <summary>
        /// The worldPositionStays argument is ignored in this stub, and the clone is placed as if
        /// it were false, while Unity keeps the clone's world position when it is true.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Scene.Clone(original, parent);
        public static Object Instantiate(Object original) => Scene.Clone(original, null);
        public static Object Instantiate(Object original, Transform parent) => Scene.Clone(original, parent);

        public static void Destroy(Object o) { if (!IsNull(o)) Scene.sPendingDestroy.Add(o); }
        /// <summary>
        /// The delay t is ignored in this stub, so the object is queued for destruction at once,
        /// while Unity destroys it only after t seconds.
        /// </summary>
        public static void Destroy(Object o, float t) { Destroy(o); }
        public static void DestroyImmediate(Object o) { if (!IsNull(o)) Scene.DestroyNow(o); }
        /// <summary>
        /// The allowAssets argument is ignored in this stub, while Unity refuses to destroy an
        /// asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object o, bool allowAssets) => DestroyImmediate(o);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Scene.AllObjects(true).SelectMany(g => g.mComponents.OfType<T>().Concat(g is T gt ? new[] { gt } : new T[0])).ToArray();
        public static Object[] FindObjectsOfType(Type t) => Scene.AllObjects(true).SelectMany(g => g.mComponents.Where(c => t.IsInstanceOfType(c)).Cast<Object>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mPlaceholder;
        internal int mFillDepth;
        internal bool mIsAsset;
        internal bool mSealed;   // set by the start on a prefab whose scripts it has set: no other script is added on demand

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool asset)
        {
            this.name = name; mIsAsset = asset;
            // Every object gets a RectTransform here, while Unity gives objects outside a UI a
            // plain Transform.
            var rt = new RectTransform(); rt.mGameObject = this; mComponents.Add(rt);
            if (!asset) Scene.sRoots.Add(this);
        }

        public Transform transform => (Transform)mComponents[0];
        public GameObject gameObject => this;
        public bool activeSelf => mActiveSelf;
        public bool activeInHierarchy => mActiveSelf && !mIsAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool value => activeSelf;

        public void SetActive(bool value)
        {
            if (value == mActiveSelf) return;
            bool before = activeInHierarchy;
            mActiveSelf = value;
            if (before != activeInHierarchy) Scene.OnActiveChanged(this, activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>For the start: init sets the scene values that the scene would hold, before the placeholders fill the rest.</summary>
        internal T AddComponent<T>(Action<T> init) where T : Component => (T)AddComponent(typeof(T), c => init((T)c));
        public Component AddComponent(Type t) => AddComponent(t, null);
        Component AddComponent(Type t, Action<Component> init)
        {
            if (t == typeof(Transform) || t == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(t, true);
            c.mGameObject = this;
            mComponents.Add(c);
            init?.Invoke(c);
            if (mPlaceholder) Scene.FillSerialized(c, this);
            // The art that a scene's or a prefab's image would hold is blank.
            if (mPlaceholder && c is UnityEngine.UI.Image image) image.sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            if (activeInHierarchy) Scene.Awaken(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t)
        {
            foreach (var c in mComponents) if (t.IsInstanceOfType(c) && !c.mDestroyed) return c;
            // An object holds one selectable: a button is never also made an input field by a probe.
            if (typeof(UnityEngine.UI.Selectable).IsAssignableFrom(t) && mComponents.Any(c => c is UnityEngine.UI.Selectable && !c.mDestroyed)) return null;
            // On a placeholder object, a component that is missing is added and returned here,
            // while Unity's GetComponent never adds a component and gives null.
            if (mPlaceholder && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && (!mSealed || t.Assembly == typeof(Object).Assembly)) return AddComponent(t);
            return null;
        }
        public T[] GetComponents<T>() => mComponents.Where(c => !c.mDestroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var res = new List<T>();
            void Walk(GameObject g) { if (!includeInactive && !g.activeInHierarchy && !mIsAsset) return; res.AddRange(g.GetComponents<T>()); foreach (var ch in g.transform.mChildren.ToList()) Walk(ch.gameObject); }
            Walk(this); return res.ToArray();
        }
        internal Component InParent(Type t)
        {
            for (Transform tr = transform; tr != null; tr = tr.parent) { var c = tr.gameObject.mComponents.FirstOrDefault(x => t.IsInstanceOfType(x) && !x.mDestroyed); if (c != null) return c; }
            return null;
        }
        public T GetComponentInParent<T>() => (T)(object)InParent(typeof(T));

        /// <summary>
        /// A path that is not found makes a new placeholder object in this stub, while Unity's
        /// GameObject.Find returns null.
        /// </summary>
        public static GameObject Find(string path) => Scene.FindPath(path);
    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        static long sNextOrder;
        internal readonly long mOrder = sNextOrder++;   // the Starts run in the order of adding
        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject?.transform;
        public override string name { get => mGameObject?.name; set { if (mGameObject != null) mGameObject.name = value; } }
        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public Component GetComponent(Type t) => mGameObject.GetComponent(t);
        public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => mGameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => mGameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => mGameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => mGameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;
        public bool enabled
        {
            get => mEnabled;
            set { if (mEnabled == value) return; mEnabled = value; if (gameObject != null && gameObject.activeInHierarchy && this is MonoBehaviour mb) { if (value) { Scene.Awaken(mb); } else Scene.Call(mb, "OnDisable"); } }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal object mWaitingOn;
        internal MonoBehaviour mOwner;
        internal bool mDone;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken, mStarted;
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { mOwner = this }; co.mStack.Push(routine);
            Scene.sCoroutines.Add(co);
            Scene.StepCoroutine(co);
            return co;
        }
        public void StopAllCoroutines() => Scene.sCoroutines.RemoveAll(c => c.mOwner == this);
        /// <summary>
        /// The method is called at once and the delay is ignored in this stub, while Unity calls it
        /// after the given number of seconds.
        /// </summary>
        public void Invoke(string method, float time) => Scene.Call(this, method);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        internal Vector3 mLocalScale = Vector3.one;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal float mZ;

        public Transform parent { get => mParent; set => SetParent(value); }
        public int childCount => mChildren.Count;
        public Transform GetChild(int i) => mChildren[i];
        public IEnumerator GetEnumerator() => mChildren.ToList().GetEnumerator();
        public Transform root => mParent == null ? this : mParent.root;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == mParent && !(p is null)) return;
            bool before = gameObject.activeInHierarchy;
            Vector3 world = position;
            // An object at the scene's root, such as a fresh clone of a prefab, keeps its prefab placement under its
            // new parent: nothing lays lists out here, so an item sits where its parent is, not at the screen's corner.
            if (mParent == null) worldPositionStays = false;
            if (mParent != null) mParent.mChildren.Remove(this); else Scene.sRoots.Remove(gameObject);
            mParent = p;
            if (p != null) { p.mChildren.Add(this); if (p.gameObject.mIsAsset) gameObject.mIsAsset = true; }
            else if (!gameObject.mIsAsset) Scene.sRoots.Add(gameObject);
            if (worldPositionStays && p != null) position = world;
            bool after = gameObject.activeInHierarchy;
            if (before != after) Scene.OnActiveChanged(gameObject, after);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void SetSiblingIndex(int i)
        {
            var list = mParent != null ? mParent.mChildren : Scene.sRoots.Select(g => g.transform).ToList();
            if (mParent == null) { Scene.sRoots.Remove(gameObject); Scene.sRoots.Insert(Math.Max(0, Math.Min(i, Scene.sRoots.Count)), gameObject); return; }
            list.Remove(this); list.Insert(Math.Max(0, Math.Min(i, list.Count)), this);
        }
        public int GetSiblingIndex() => mParent != null ? mParent.mChildren.IndexOf(this) : Scene.sRoots.IndexOf(gameObject);

        /// <summary>
        /// Under a placeholder, a child that is missing is made on demand in this stub, while
        /// Unity's Transform.Find returns null when no child has the name.
        /// </summary>
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = cur.mChildren.FirstOrDefault(c => c.name == part);
                if (next == null)
                {
                    if (!cur.gameObject.mPlaceholder) return null;
                    next = Scene.MakePlaceholder(part, cur).transform;
                }
                cur = next;
            }
            return cur;
        }

        /// <summary>
        /// Only z is kept on a plain Transform in this stub, so x and y always read back as zero,
        /// while Unity stores all three.
        /// </summary>
        public virtual Vector3 localPosition { get => new Vector3(0, 0, mZ); set { mZ = value.z; } }
        public Vector3 localScale { get => mLocalScale; set => mLocalScale = value; }
        public Quaternion localRotation { get => mLocalRotation; set => mLocalRotation = value; }
        /// <summary>
        /// The setter stores the value as the local rotation even under a parent in this stub,
        /// while Unity converts a world rotation into the parent's space.
        /// </summary>
        public Quaternion rotation { get => mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; set => mLocalRotation = value; }
        public Vector3 lossyScale { get { if (mParent == null && this is RectTransform rt && rt.IsScreen) { float f = Canvas.ScaleOf(gameObject); return new Vector3(f, f, f); } var s = mLocalScale; if (mParent != null) { var p = mParent.lossyScale; s = new Vector3(s.x * p.x, s.y * p.y, s.z * p.z); } return s; } }
        public Vector3 position
        {
            // Only the parent's position and scale are applied in this stub, not its rotation,
            // while Unity's world position also applies rotation.
            get { if (mParent == null) return localPosition; var ps = mParent.lossyScale; var l = localPosition; return mParent.position + new Vector3(l.x * ps.x, l.y * ps.y, l.z * ps.z); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale; var o = position;
            // Rotation is ignored here, and a zero scale on an axis divides by 1, while Unity
            // applies the inverse of the full transform.
            return new Vector3((p.x - o.x) / (s.x == 0 ? 1 : s.x), (p.y - o.y) / (s.y == 0 ? 1 : s.y), (p.z - o.z) / (s.z == 0 ? 1 : s.z));
        }
        public Vector3 TransformPoint(Vector3 p) { var s = lossyScale; return position + new Vector3(p.x * s.x, p.y * s.y, p.z * s.z); }
    }

    /// <summary>Every GameObject of the stand-in carries a RectTransform; its rect is computed from
    /// the anchors, pivot, sizeDelta and anchoredPosition against the parent's rect. A root canvas
    /// is the screen.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition, sizeDelta = new Vector2(100, 100);

        internal bool IsScreen => mParent == null && gameObject.mComponents.Any(c => c is Canvas);
        Rect ParentRect => mParent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        public Rect rect
        {
            get
            {
                if (IsScreen) { var s = new Vector2(Screen.width, Screen.height) / Canvas.ScaleOf(gameObject); return new Rect(-s.x / 2, -s.y / 2, s.x, s.y); }
                var pr = ParentRect;
                var size = new Vector2(pr.width * (anchorMax.x - anchorMin.x), pr.height * (anchorMax.y - anchorMin.y)) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
        Vector2 AnchorReference { get { var pr = ParentRect; return new Vector2(pr.x + pr.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x), pr.y + pr.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y)); } }
        public override Vector3 localPosition
        {
            get { if (IsScreen) return new Vector3(Screen.width / 2f, Screen.height / 2f, mZ); var a = AnchorReference + anchoredPosition; return new Vector3(a.x, a.y, mZ); }
            set { mZ = value.z; if (!IsScreen) anchoredPosition = new Vector2(value.x, value.y) - AnchorReference; }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var off = value - offsetMin; sizeDelta -= off; anchoredPosition += Vector2.Scale(off, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var off = value - offsetMax; sizeDelta += off; anchoredPosition += Vector2.Scale(off, pivot); }
        }
        /// <summary>The rect in screen pixels.</summary>
        internal Rect ScreenRect { get { var r = rect; var s = lossyScale; var p = position; return new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y); } }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true in this stub, while Unity
            // returns false when the screen point cannot be mapped onto the rectangle's plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    /// <summary>The scene: its roots, the placeholders, cloning, destruction and message calls.</summary>
    internal static class Scene
    {
        internal static readonly List<GameObject> sRoots = new List<GameObject>();
        internal static readonly List<Object> sPendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        const int MaxFillDepth = 3;

        internal static IEnumerable<GameObject> AllObjects(bool activeOnly)
        {
            var res = new List<GameObject>();
            void Walk(GameObject g) { if (activeOnly && !g.mActiveSelf) return; res.Add(g); foreach (var c in g.transform.mChildren.ToList()) Walk(c.gameObject); }
            foreach (var r in sRoots.ToList()) Walk(r);
            return res;
        }

        internal static GameObject MakePlaceholder(string name, Transform parent, int depth = 0)
        {
            var go = new GameObject(name, parent != null && parent.gameObject.mIsAsset) { mPlaceholder = true, mFillDepth = depth };
            if (parent != null) { if (!go.mIsAsset) sRoots.Remove(go); go.transform.mParent = parent; parent.mChildren.Add(go.transform); go.mFillDepth = Math.Max(depth, parent.gameObject.mFillDepth); }
            return go;
        }

        internal static GameObject FindPath(string path)
        {
            var parts = path.Split('/').Where(p => p.Length > 0).ToArray();
            if (parts.Length == 0) return null;
            GameObject root = sRoots.FirstOrDefault(g => g.name == parts[0] && g.mActiveSelf) ?? sRoots.FirstOrDefault(g => g.name == parts[0]);
            if (root == null && parts.Length == 1) root = AllObjects(true).FirstOrDefault(g => g.name == parts[0] && g.activeInHierarchy);
            if (root == null) root = MakePlaceholder(parts[0], null);
            if (parts.Length == 1) return root;
            return root.transform.Find(string.Join("/", parts.Skip(1)))?.gameObject;
        }

        static bool IsSerialized(FieldInfo f) => f.IsPublic && !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsDefined(typeof(HideInInspector));

        internal static void FillSerialized(Component c, GameObject owner)
        {
            if (owner.mFillDepth >= MaxFillDepth) return;
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(c) != null) continue;
                    var ft = f.FieldType;
                    if (ft.IsArray) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
                    if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
                    // A reference to a script points at the one of an enclosing object, else at the one that the scene
                    // already holds, as a scene's reference would.
                    var up = ft.Assembly == typeof(Object).Assembly ? null : owner.transform.parent?.gameObject.InParent(ft) ?? Object.FindObjectsOfType(ft).FirstOrDefault();
                    if (up != null) { f.SetValue(c, up); continue; }
                    var child = owner.transform.mChildren.FirstOrDefault(x => x.name == f.Name)?.gameObject ?? MakePlaceholder(f.Name, owner.transform, owner.mFillDepth + 1);
                    if (ft == typeof(GameObject)) f.SetValue(c, child);
                    else { var comp = child.GetComponent(ft); if (comp != null) f.SetValue(c, comp); }
                }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool Has(Type t, string msg) => Find(t, msg) != null;
        static MethodInfo Find(Type t, string msg)
        {
            lock (sMethods)
            {
                if (sMethods.TryGetValue((t, msg), out var m)) return m;
                for (var tt = t; tt != null && m == null; tt = tt.BaseType)
                    m = tt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == msg && x.GetParameters().Length == 0);
                return sMethods[(t, msg)] = m;
            }
        }
        internal static void Call(MonoBehaviour mb, string msg)
        {
            var m = Find(mb.GetType(), msg);
            if (m == null) return;
            try { var r = m.Invoke(mb, null); if (r is IEnumerator e) mb.StartCoroutine(e); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            if (!mb.mAwoken) { mb.mAwoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.mDestroyed) Call(mb, "OnEnable");
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            void Walk(GameObject g)
            {
                if (!g.mActiveSelf) return;
                foreach (var c in g.mComponents.ToList()) if (c is MonoBehaviour mb && mb.enabled) { if (active) Awaken(mb); else Call(mb, "OnDisable"); }
                if (!active) sCoroutines.RemoveAll(co => co.mOwner != null && co.mOwner.gameObject == g);
                foreach (var ch in g.transform.mChildren.ToList()) Walk(ch.gameObject);
            }
            Walk(go);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.mDestroyed) return;
            if (o is GameObject g)
            {
                foreach (var ch in g.transform.mChildren.ToList()) DestroyNow(ch.gameObject);
                foreach (var c in g.mComponents.ToList()) DestroyComponent(c, g.activeInHierarchy);
                if (g.transform.mParent != null) g.transform.mParent.mChildren.Remove(g.transform); else sRoots.Remove(g);
                g.mDestroyed = true;
            }
            else if (o is Component c && !(c is Transform)) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.mComponents.Remove(c); }
            else o.mDestroyed = true;
        }
        static void DestroyComponent(Component c, bool active)
        {
            if (c is MonoBehaviour mb) { if (active && mb.enabled && mb.mAwoken) Call(mb, "OnDisable"); if (mb.mAwoken) Call(mb, "OnDestroy"); sCoroutines.RemoveAll(co => co.mOwner == mb); }
            c.mDestroyed = true;
        }

        // ---- coroutines ----
        internal static void StepCoroutine(Coroutine co)
        {
            while (co.mStack.Count > 0)
            {
                var w = co.mWaitingOn;
                if (w is WWW www && !www.isDone) return;
                if (w is AsyncOperation op && !op.isDone) return;
                if (w is Coroutine c2 && !c2.mDone) return;
                co.mWaitingOn = null;
                var e = co.mStack.Peek();
                bool more;
                try { more = e.MoveNext(); } catch (Exception ex) { Debug.LogException(ex); more = false; co.mStack.Clear(); }
                if (!more) { if (co.mStack.Count > 0) co.mStack.Pop(); continue; }
                if (e.Current is IEnumerator inner) { co.mStack.Push(inner); continue; }
                co.mWaitingOn = e.Current;
                return;
            }
            co.mDone = true;
            sCoroutines.Remove(co);
        }

        // ---- cloning ----
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is GameObject g) { var c = CloneGameObject(g, parent); return c; }
            if (original is Component comp) { var c = CloneGameObject(comp.gameObject, parent); return c.mComponents[comp.gameObject.mComponents.IndexOf(comp)]; }
            if (original is Texture2D tex) return tex.Copy();
            // Objects other than game objects, components and textures are returned as they are,
            // not copied, while Unity's Instantiate also copies them, as it does a
            // ScriptableObject.
            return original;
        }

        static GameObject CloneGameObject(GameObject src, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var clone = CopyTree(src, map, true);
            clone.name = src.name + "(Clone)";
            foreach (var kv in map) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
            foreach (var kv in map) if (kv.Key is RectTransform sr) { var dr = (RectTransform)kv.Value; dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.anchoredPosition = sr.anchoredPosition; dr.sizeDelta = sr.sizeDelta; dr.mLocalScale = sr.mLocalScale; dr.mLocalRotation = sr.mLocalRotation; dr.mZ = sr.mZ; }
            sRoots.Add(clone);
            if (parent != null) clone.transform.SetParent(parent, false);
            if (clone.activeInHierarchy) OnActiveChangedAwake(clone);
            return clone;
        }
        static void OnActiveChangedAwake(GameObject go)
        {
            if (!go.mActiveSelf) return;
            foreach (var c in go.mComponents.ToList()) if (c is MonoBehaviour mb && !mb.mAwoken) { if (mb.enabled) Awaken(mb); }
            foreach (var ch in go.transform.mChildren.ToList()) OnActiveChangedAwake(ch.gameObject);
        }
        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, bool top)
        {
            var go = new GameObject(src.name, true) { mPlaceholder = src.mPlaceholder, mActiveSelf = src.mActiveSelf, mFillDepth = src.mFillDepth, mSealed = src.mSealed };
            go.mIsAsset = false;
            map[src] = go; map[src.transform] = go.transform;
            foreach (var c in src.mComponents.Skip(1)) { var nc = (Component)Activator.CreateInstance(c.GetType(), true); nc.mGameObject = go; go.mComponents.Add(nc); map[c] = nc; }
            foreach (var ch in src.transform.mChildren) { var cc = CopyTree(ch.gameObject, map, false); cc.transform.mParent = go.transform; go.transform.mChildren.Add(cc.transform); }
            return go;
        }
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.FieldType.IsValueType) continue;
                    var v = f.GetValue(src);
                    if (v is Object o && map.TryGetValue(o, out var mapped)) v = mapped;
                    else if (v is Object[] arr && arr.Any(x => x != null && map.ContainsKey(x))) { var na = (Object[])Array.CreateInstance(arr.GetType().GetElementType(), arr.Length); for (int i = 0; i < arr.Length; i++) na[i] = arr[i] != null && map.TryGetValue(arr[i], out var m) ? m : arr[i]; v = na; }
                    else if (v is UnityEngine.Events.UnityEventBase ev) v = ev.CloneFresh(map);
                    f.SetValue(dst, v);
                }
            if (src is Behaviour sb) ((Behaviour)dst).mEnabled = sb.mEnabled;
        }
    }
}

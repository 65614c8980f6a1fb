// A plain stand-in for the Unity engine: UnityEvents and the event system's pointer data and handlers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> mListeners = new List<Delegate>();
        public void RemoveAllListeners() => mListeners.Clear();
        /// <summary>The clone's event keeps the listeners that are methods of the cloned objects, as a prefab's persistent listeners.</summary>
        internal UnityEventBase CloneFresh(Dictionary<Object, Object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in mListeners)
                if (d.Target is Object o && map.TryGetValue(o, out var to)) e.mListeners.Add(Delegate.CreateDelegate(d.GetType(), to, d.Method));
            return e;
        }
        protected void Fire(params object[] args)
        {
            foreach (var d in mListeners.ToList())
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    [Serializable] public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction a) => mListeners.Add(a);
        public void RemoveListener(UnityAction a) => mListeners.Remove(a);
        public void Invoke() => Fire();
    }
    [Serializable] public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> a) => mListeners.Add(a);
        public void RemoveListener(UnityAction<T0> a) => mListeners.Remove(a);
        public void Invoke(T0 a) => Fire(a);
    }
    [Serializable] public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> a) => mListeners.Add(a);
        public void RemoveListener(UnityAction<T0, T1> a) => mListeners.Remove(a);
        public void Invoke(T0 a, T1 b) => Fire(a, b);
    }
    [Serializable] public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> a) => mListeners.Add(a);
        public void RemoveListener(UnityAction<T0, T1, T2> a) => mListeners.Remove(a);
        public void Invoke(T0 a, T1 b, T2 c) => Fire(a, b, c);
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class AxisEventData : BaseEventData { public Vector2 moveVector; }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button;
        public List<GameObject> hovered = new List<GameObject>();
        public Vector2 position;
        public Vector2 delta;
        public GameObject pointerPress, pointerDrag, pointerEnter;
        public PointerEventData(EventSystem es) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData e); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData e); }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem sCurrent;
        GameObject mSelected;
        public int pixelDragThreshold = 10;
        public static EventSystem current
        {
            // When no event system exists, this stub makes one on a new object, while Unity's
            // EventSystem.current is then null.
            get { if (sCurrent == null) sCurrent = new GameObject("EventSystem").AddComponent<EventSystem>(); return sCurrent; }
            set => sCurrent = value;
        }
        public GameObject currentSelectedGameObject => mSelected;
        /// <summary>
        /// Only the selection is stored in this stub, and no deselect or select events are sent,
        /// while Unity sends them to the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject go) => mSelected = go;

        /// <summary>Runs a handler on the object, or on the nearest parent that has one, as the engine's ExecuteHierarchy does.</summary>
        internal static GameObject Execute<T>(GameObject go, Action<T> fn) where T : class
        {
            for (var t = go?.transform; t != null; t = t.parent)
            {
                var hs = t.gameObject.GetComponents<T>().Where(h => !(h is Behaviour b) || b.enabled).ToList();
                if (hs.Count == 0) continue;
                foreach (var h in hs) fn(h);
                return t.gameObject;
            }
            return null;
        }
    }
}

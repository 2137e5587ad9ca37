// Stands in for UnityEngine.EventSystems: pointer handler interfaces, event data, ExecuteEvents and an
// EventSystem whose RaycastAll finds the UI objects under a screen position.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    /// <summary>Base of the UI components; keeps a list of live ones so the event system can raycast them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        internal static readonly List<UIBehaviour> all = new List<UIBehaviour>();
        protected UIBehaviour() { lock (all) { if (all.Count > 4096 && all.Count % 1024 == 0) all.RemoveAll(b => b == null); all.Add(this); } }
        public virtual bool IsActive() => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static T Cast<T>(BaseEventData d) where T : BaseEventData => d as T
            ?? throw new ArgumentException($"Invalid type: {d?.GetType()} passed to event expecting {typeof(T)}");

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(Cast<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(Cast<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(Cast<PointerEventData>(d));

        /// <summary>Components of target implementing T that are enabled on an active object.</summary>
        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (var c in target.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.enabled)) list.Add(h);
            return list;
        }

        /// <summary>Calls functor on each handler of T on target; true when there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var hs = Handlers<T>(target);
            foreach (var h in hs)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogError(e); }
            }
            return hs.Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }
    }

    public class EventSystem
    {
        static EventSystem current_;
        public static EventSystem current { get => current_ ??= new EventSystem(); set => current_ = value; }

        /// <summary>
        /// Objects under position, topmost (latest in drawing order) first. A hit is an active object with an
        /// enabled Graphic whose raycastTarget is set, or an enabled Selectable, not under a CanvasGroup that
        /// blocks no raycasts, whose rect (around transform.position by the pivot, sizeDelta scaled by the local scales
        /// of it and its parents) holds position.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            UIBehaviour[] live;
            lock (UIBehaviour.all) { UIBehaviour.all.RemoveAll(b => b == null); live = UIBehaviour.all.ToArray(); }
            var hits = new List<(GameObject go, List<int> order)>();
            var seen = new HashSet<GameObject>();
            foreach (var ui in live)
            {
                bool target = ui is Graphic g ? g.raycastTarget : ui is Selectable;
                if (!target || !ui.IsActive()) continue;
                GameObject go = ui.gameObject;
                if (seen.Contains(go) || !Holds(go.transform, eventData.position) || !CanvasGroup.Allows(go.transform, false)) continue;
                seen.Add(go);
                hits.Add((go, DrawOrder(go.transform)));
            }
            hits.Sort((a, b) => Compare(b.order, a.order));
            foreach (var h in hits) raycastResults.Add(new RaycastResult { gameObject = h.go });
        }

        internal static bool Holds(Transform t, Vector2 p)
        {
            var rt = t as RectTransform;
            if (rt == null) return false;
            float sx = 1, sy = 1;
            for (Transform x = t; x != null; x = x.parent) { sx *= x.localScale.x; sy *= x.localScale.y; }
            float w = rt.sizeDelta.x * sx, h = rt.sizeDelta.y * sy;
            float x0 = t.position.x - rt.pivot.x * w, y0 = t.position.y - rt.pivot.y * h;
            return p.x >= Math.Min(x0, x0 + w) && p.x <= Math.Max(x0, x0 + w) && p.y >= Math.Min(y0, y0 + h) && p.y <= Math.Max(y0, y0 + h);
        }

        static List<int> DrawOrder(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            return path;
        }

        static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < Math.Min(a.Count, b.Count); i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }
    }
}

// Stand-in for Unity's UI, events and event system (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): no rendering; a Text holds its string, an Image its sprite.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public override void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        /// <summary>
        /// Image inherits this empty body in this stub, so it never resizes, while Unity's Image
        /// overrides it to set its rect to the sprite's size.
        /// </summary>
        public virtual void SetNativeSize() { }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
        /// <summary>An estimate: a wide (CJK) character is one 30-pixel em, others half of it.</summary>
        public virtual float preferredWidth => (text ?? "").Sum(c => c > 0x2E80 ? 30f : 15f);
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public virtual float value { get; set; }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }

    public class ContentSizeFitter : Behaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        /// <summary>
        /// Both layout calls do nothing here, so a fitter never changes its rect, unlike Unity,
        /// where they set the width or height according to the fit mode.
        /// </summary>
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// An empty body in this stub: no layout is recomputed, while Unity rebuilds the layout of
        /// the root and its children at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public RaycastResult pointerCurrentRaycast;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem
    {
        /// <summary>
        /// Always one shared instance that is never null, whereas Unity's current is null unless
        /// the scene has an active EventSystem.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>The hits under the pointer: the tapped object and its active ancestors, nearest first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            for (var t = eventData.pointerCurrentRaycast.gameObject?.transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) raycastResults.Add(new RaycastResult { gameObject = t.gameObject });
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);

        /// <summary>Calls the handler on each enabled component of target; exceptions are printed. False when none.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = target.comps.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var h in handlers) Engine.Guard(() => functor(h, eventData));
            return handlers.Count > 0;
        }
    }
}

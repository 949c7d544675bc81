// Stand-in for UI Toolkit's events: the event types, their propagation (trickle down, target, bubble up), value change
// callbacks, and PointerInput, the host's and tests' pointer on the UI.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);
    public enum TrickleDown { NoTrickleDown, TrickleDown }
    public enum PropagationPhase { None, TrickleDown, AtTarget, BubbleUp }

    public interface IEventHandler { }

    public abstract class EventBase : IDisposable
    {
        public IEventHandler target { get; set; }
        public IEventHandler currentTarget { get; internal set; }
        public PropagationPhase propagationPhase { get; internal set; }
        public bool bubbles { get; protected set; } = true;
        public bool tricklesDown { get; protected set; } = true;
        public bool isPropagationStopped { get; private set; }

        public void StopPropagation() => isPropagationStopped = true;
        public void Dispose() { }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new() { }

    public abstract class PointerEventBase<T> : EventBase<T> where T : PointerEventBase<T>, new()
    {
        public int clickCount { get; set; }
    }

    public abstract class MouseEventBase<T> : EventBase<T> where T : MouseEventBase<T>, new() { }

    public sealed class ClickEvent : PointerEventBase<ClickEvent> { }
    public sealed class PointerDownEvent : PointerEventBase<PointerDownEvent> { }
    public sealed class PointerUpEvent : PointerEventBase<PointerUpEvent> { }
    public sealed class PointerEnterEvent : PointerEventBase<PointerEnterEvent> { public PointerEnterEvent() { bubbles = false; } }
    public sealed class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent> { public PointerLeaveEvent() { bubbles = false; } }
    public sealed class MouseEnterEvent : MouseEventBase<MouseEnterEvent> { public MouseEnterEvent() { bubbles = false; } }
    public sealed class MouseLeaveEvent : MouseEventBase<MouseLeaveEvent> { public MouseLeaveEvent() { bubbles = false; } }

    public sealed class WheelEvent : MouseEventBase<WheelEvent>
    {
        public Vector3 delta { get; set; }
    }

    public sealed class GeometryChangedEvent : EventBase<GeometryChangedEvent>
    {
        public GeometryChangedEvent() { bubbles = tricklesDown = false; }
        public Rect oldRect { get; private set; }
        public Rect newRect { get; private set; }
        public static GeometryChangedEvent GetPooled(Rect oldRect, Rect newRect) =>
            new GeometryChangedEvent { oldRect = oldRect, newRect = newRect };
    }

    public sealed class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        public T previousValue { get; private set; }
        public T newValue { get; private set; }
        public static ChangeEvent<T> GetPooled(T previousValue, T newValue) =>
            new ChangeEvent<T> { previousValue = previousValue, newValue = newValue };
    }

    public interface INotifyValueChanged<T>
    {
        void SetValueWithoutNotify(T newValue);
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is not VisualElement ve) return false;
            ve.RegisterCallback(callback);
            return true;
        }
    }

    /// <summary>
    /// Stand-in only: the host's and tests' pointer. It acts on an element as a pointer resting on it would: nothing
    /// happens on an element that is not shown (display none or visibility hidden, its own or inherited), an element
    /// that ignores picking passes the pointer to its parent, and a disabled element gets nothing.
    /// </summary>
    public static class PointerInput
    {
        /// <summary>Presses and releases on the element: PointerDown, PointerUp, then a ClickEvent that bubbles up
        /// (a Button's clickable turns it into clicked). False if the pointer could not reach the element.</summary>
        public static bool Click(VisualElement element, int clickCount = 1)
        {
            var target = Pick(element);
            if (target == null) return false;
            Send(target, new PointerDownEvent { clickCount = clickCount });
            Send(target, new PointerUpEvent { clickCount = clickCount });
            Send(target, new ClickEvent { clickCount = clickCount });
            return true;
        }

        /// <summary>Two clicks, the second with clickCount 2 (a ListView chooses its item on it).</summary>
        public static bool DoubleClick(VisualElement element) => Click(element, 1) && Click(element, 2);

        /// <summary>Turns the wheel over the element by <paramref name="delta"/> (y positive scrolls down).</summary>
        public static bool Wheel(VisualElement element, Vector2 delta) => Send(Pick(element), new WheelEvent { delta = delta });

        /// <summary>Moves the pointer onto the element: PointerEnter and MouseEnter.</summary>
        public static bool Enter(VisualElement element)
        {
            var target = Pick(element);
            return Send(target, new PointerEnterEvent()) && Send(target, new MouseEnterEvent());
        }

        /// <summary>Moves the pointer off the element: PointerLeave and MouseLeave.</summary>
        public static bool Leave(VisualElement element) => Send(element, new PointerLeaveEvent()) && Send(element, new MouseLeaveEvent());

        static bool Send(VisualElement target, EventBase e)
        {
            if (target == null) return false;
            e.target = target;
            target.SendEvent(e);
            return true;
        }

        static VisualElement Pick(VisualElement element)
        {
            if (element == null || !element.IsShown()) return null;
            while (element != null && element.pickingMode == PickingMode.Ignore) element = element.parent;
            return element != null && element.enabledInHierarchy ? element : null;
        }
    }
}

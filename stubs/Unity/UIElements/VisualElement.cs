// Stand-in for UI Toolkit's VisualElement: the element tree, classes, inline style, enabled state, callbacks
// and event dispatch, queries (Q, Query) and manipulators.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public enum PickingMode { Position, Ignore }

    public class VisualElement : IEventHandler
    {
        public class UxmlFactory : UxmlFactory<VisualElement, UxmlTraits> { }

        public class UxmlTraits : UnityEngine.UIElements.UxmlTraits
        {
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                ve.ApplyUxmlAttributes(bag);
            }
        }

        readonly List<VisualElement> children = new List<VisualElement>();
        readonly List<string> classes = new List<string>();
        readonly List<(Type type, Delegate callback, Action<EventBase> invoke, TrickleDown phase)> callbacks =
            new List<(Type, Delegate, Action<EventBase>, TrickleDown)>();
        readonly InlineStyle inlineStyle = new InlineStyle();
        internal bool laidOut;

        public string name { get; set; }
        public PickingMode pickingMode { get; set; }
        public IStyle style => inlineStyle;
        public VisualElementStyleSheetSet styleSheets { get; } = new VisualElementStyleSheetSet();
        public VisualElement parent { get; private set; }
        /// <summary>Where Add puts children: the element itself, or an inner element (a ScrollView's content).</summary>
        public virtual VisualElement contentContainer => this;
        public Hierarchy hierarchy => new Hierarchy(this);

        /// <summary>The rectangle relative to the parent, set by the owning UIDocument's layout each frame.</summary>
        public Rect layout { get; internal set; }

        public bool enabledSelf { get; private set; } = true;
        public bool enabledInHierarchy => enabledSelf && (parent == null || parent.enabledInHierarchy);
        public void SetEnabled(bool value) => enabledSelf = value;

        // Children, through the content container.
        public void Add(VisualElement child) => contentContainer.hierarchy.Add(child);
        public void RemoveAt(int index) => contentContainer.hierarchy.RemoveAt(index);
        public void Clear() => contentContainer.hierarchy.Clear();
        public int childCount => contentContainer.children.Count;
        public VisualElement ElementAt(int index) => contentContainer.children[index];
        public VisualElement this[int index] => ElementAt(index);
        public int IndexOf(VisualElement element) => contentContainer.children.IndexOf(element);
        public IEnumerable<VisualElement> Children() => contentContainer.children.ToList();
        public void RemoveFromHierarchy() => parent?.hierarchy.Remove(this);

        /// <summary>The element's own children, past any content container.</summary>
        public readonly struct Hierarchy
        {
            readonly VisualElement owner;
            internal Hierarchy(VisualElement owner) { this.owner = owner; }
            public int childCount => owner.children.Count;
            public VisualElement this[int index] => owner.children[index];
            public void Add(VisualElement child) => Insert(owner.children.Count, child);
            public void Insert(int index, VisualElement child)
            {
                if (child == null) throw new ArgumentNullException(nameof(child));
                if (child.parent == owner && owner.children.IndexOf(child) < index) index--;
                child.RemoveFromHierarchy();
                owner.children.Insert(index, child);
                child.parent = owner;
            }
            public void Remove(VisualElement child)
            {
                if (child == null || child.parent != owner) throw new ArgumentException("This VisualElement is not my child");
                owner.children.Remove(child);
                child.parent = null;
            }
            public void RemoveAt(int index) => Remove(owner.children[index]);
            public void Clear()
            {
                foreach (var c in owner.children) c.parent = null;
                owner.children.Clear();
            }
        }

        // Classes.
        public void AddToClassList(string className) { if (!classes.Contains(className)) classes.Add(className); }
        public void RemoveFromClassList(string className) => classes.Remove(className);
        public bool ClassListContains(string className) => classes.Contains(className);
        public void ClearClassList() => classes.Clear();

        /// <summary>Whether the inline style shows the element: no display none on it or above it, and visibility
        /// (inherited from the nearest element that sets it) not hidden.</summary>
        internal bool IsShown()
        {
            StyleEnum<Visibility> visibility = StyleKeyword.Null;
            for (var e = this; e != null; e = e.parent)
            {
                if (e.style.display == DisplayStyle.None) return false;
                if (visibility.keyword == StyleKeyword.Null) visibility = e.style.visibility;
            }
            return visibility != Visibility.Hidden;
        }

        // Callbacks and dispatch.
        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            if (callback == null || callbacks.Any(c => c.callback.Equals(callback) && c.phase == useTrickleDown)) return;
            callbacks.Add((typeof(TEventType), callback, e => callback((TEventType)e), useTrickleDown));
        }

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new() =>
            callbacks.RemoveAll(c => c.callback.Equals(callback) && c.phase == useTrickleDown);

        /// <summary>Dispatches at once: trickle-down callbacks from the root to the target, the target's, then the
        /// bubbling callbacks from the target's parent up, until propagation is stopped.</summary>
        public void SendEvent(EventBase e)
        {
            // In this stub the event reaches callbacks even when the element belongs to no panel
            // or UIDocument, whereas Unity's SendEvent drops it.
            e.target ??= this;
            var path = new List<VisualElement>();
            for (var v = e.target as VisualElement ?? this; v != null; v = v.parent) path.Add(v);
            e.propagationPhase = PropagationPhase.TrickleDown;
            if (e.tricklesDown)
                for (int i = path.Count - 1; i > 0 && !e.isPropagationStopped; i--) path[i].Invoke(e, TrickleDown.TrickleDown);
            e.propagationPhase = PropagationPhase.AtTarget;
            if (!e.isPropagationStopped) path[0].Invoke(e, TrickleDown.TrickleDown);
            if (!e.isPropagationStopped) path[0].Invoke(e, TrickleDown.NoTrickleDown);
            e.propagationPhase = PropagationPhase.BubbleUp;
            if (e.bubbles)
                for (int i = 1; i < path.Count && !e.isPropagationStopped; i++) path[i].Invoke(e, TrickleDown.NoTrickleDown);
            e.propagationPhase = PropagationPhase.None;
        }

        void Invoke(EventBase e, TrickleDown phase)
        {
            e.currentTarget = this;
            foreach (var c in callbacks.Where(c => c.phase == phase && c.type == e.GetType()).ToList())
            {
                c.invoke(e);
            }
        }

        /// <summary>Reads the UXML attributes this element knows; controls add their own.</summary>
        internal virtual void ApplyUxmlAttributes(IUxmlAttributes bag)
        {
            // Only name, class, picking-mode and style are read here; Unity's VisualElement traits
            // also read attributes such as tooltip, focusable and tabindex, which this stub
            // ignores.
            if (bag.TryGetAttributeValue("name", out var value)) name = value;
            if (bag.TryGetAttributeValue("class", out value))
                foreach (var c in value.Split(' ', StringSplitOptions.RemoveEmptyEntries)) AddToClassList(c);
            if (bag.TryGetAttributeValue("picking-mode", out value)) pickingMode = Enum.Parse<PickingMode>(value, true);
            if (bag.TryGetAttributeValue("style", out value)) inlineStyle.Parse(value);
        }

        public override string ToString() => GetType().Name + " " + name;
    }

    public sealed class VisualElementStyleSheetSet
    {
        readonly List<StyleSheet> sheets = new List<StyleSheet>();
        public void Add(StyleSheet styleSheet) { if (styleSheet != null && !sheets.Contains(styleSheet)) sheets.Add(styleSheet); }
    }

    public interface IManipulator
    {
        VisualElement target { get; set; }
    }

    /// <summary>Behaviour attached to an element: it registers its callbacks when given a target.</summary>
    public abstract class Manipulator : IManipulator
    {
        VisualElement element;
        public VisualElement target
        {
            get => element;
            set
            {
                if (element != null) UnregisterCallbacksFromTarget();
                element = value;
                if (element != null) RegisterCallbacksOnTarget();
            }
        }
        protected abstract void RegisterCallbacksOnTarget();
        protected abstract void UnregisterCallbacksFromTarget();
    }

    public static class VisualElementExtensions
    {
        public static void AddManipulator(this VisualElement ele, IManipulator manipulator)
        {
            if (manipulator != null) manipulator.target = ele;
        }

        public static void RemoveManipulator(this VisualElement ele, IManipulator manipulator)
        {
            if (manipulator != null && manipulator.target == ele) manipulator.target = null;
        }
    }

    /// <summary>Q and Query: the element and its descendants, depth first, filtered by type, name and classes.</summary>
    public static class UQueryExtensions
    {
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement =>
            e.Query<T>(name, className).First();
        public static VisualElement Q(this VisualElement e, string name = null, string className = null) => e.Q<VisualElement>(name, className);
        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, params string[] classes) where T : VisualElement =>
            new UQueryBuilder<T>(e, x => (name == null || x.name == name) && classes.All(x.ClassListContains));
        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement =>
            new UQueryBuilder<T>(e, x => (name == null || x.name == name) && (className == null || x.ClassListContains(className)));
    }

    public readonly struct UQueryBuilder<T> : IEnumerable<T> where T : VisualElement
    {
        readonly VisualElement root;
        readonly Func<T, bool> match;
        internal UQueryBuilder(VisualElement root, Func<T, bool> match) { this.root = root; this.match = match ?? (_ => true); }

        public T First() => Matches().FirstOrDefault();
        public List<T> ToList() => Matches().ToList();
        public void ForEach(Action<T> funcCall) { foreach (var x in ToList()) funcCall(x); }
        public IEnumerator<T> GetEnumerator() => ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        IEnumerable<T> Matches()
        {
            var m = match;
            return SelfAndDescendants(root).OfType<T>().Where(x => m(x));
        }

        static IEnumerable<VisualElement> SelfAndDescendants(VisualElement e)
        {
            if (e == null) yield break;
            var stack = new Stack<VisualElement>();
            stack.Push(e);
            while (stack.Count > 0)
            {
                var v = stack.Pop();
                yield return v;
                for (int i = v.hierarchy.childCount - 1; i >= 0; i--) stack.Push(v.hierarchy[i]);
            }
        }
    }
}

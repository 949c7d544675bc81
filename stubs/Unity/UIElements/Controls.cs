// Stand-in for UI Toolkit's controls: TextElement, Label, Button and Clickable, the value fields (TextField, IntegerField,
// DropdownField, EnumField), ProgressBar, ScrollView and ListView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.UIElements
{
    public class TextElement : VisualElement
    {
        public virtual string text { get; set; } = "";
        internal override void ApplyUxmlAttributes(IUxmlAttributes bag)
        {
            base.ApplyUxmlAttributes(bag);
            if (bag.TryGetAttributeValue("text", out var value)) text = value;
        }
    }

    public class Label : TextElement
    {
        public Label() { }
        public Label(string text) { this.text = text; }
    }

    /// <summary>Turns clicks on its target into clicked, unless the target is disabled.</summary>
    public class Clickable : Manipulator
    {
        public event Action clicked;
        public Clickable(Action handler) { clicked = handler; }
        /// <summary>
        /// Unity's Clickable tracks pointer down, move and up to decide on a click; this stub
        /// reacts to ClickEvent alone.
        /// </summary>
        protected override void RegisterCallbacksOnTarget() => target.RegisterCallback<ClickEvent>(OnClick);
        protected override void UnregisterCallbacksFromTarget() => target.UnregisterCallback<ClickEvent>(OnClick);
        void OnClick(ClickEvent evt)
        {
            if (!target.enabledInHierarchy) return;
            clicked?.Invoke();
        }
    }

    public class Button : TextElement
    {
        Clickable clickableManipulator;
        public Button() : this(null) { }
        public Button(Action clickEvent) { clickable = new Clickable(clickEvent); }

        /// <summary>Replacing it drops the old one's handlers.</summary>
        public Clickable clickable
        {
            get => clickableManipulator;
            set
            {
                this.RemoveManipulator(clickableManipulator);
                clickableManipulator = value;
                this.AddManipulator(value);
            }
        }

        public event Action clicked
        {
            add { if (clickableManipulator == null) clickable = new Clickable(value); else clickableManipulator.clicked += value; }
            remove { if (clickableManipulator != null) clickableManipulator.clicked -= value; }
        }
    }

    /// <summary>A labelled control holding a value; setting a different value sends a ChangeEvent that bubbles up.</summary>
    public abstract class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        TValueType current;

        protected BaseField(string label, VisualElement visualInput)
        {
            labelElement = new Label();
            this.label = label;
            if (visualInput != null) hierarchy.Add(visualInput);
        }

        public Label labelElement { get; }
        /// <summary>The label element is in the tree only while there is a label text.</summary>
        public string label
        {
            get => labelElement.text;
            set
            {
                labelElement.text = value;
                if (string.IsNullOrEmpty(value)) { if (labelElement.parent == this) hierarchy.Remove(labelElement); }
                else if (labelElement.parent != this) hierarchy.Insert(0, labelElement);
            }
        }

        public virtual TValueType value
        {
            get => current;
            set
            {
                // Unity's BaseField sends the ChangeEvent only while the field is on a panel and
                // otherwise just stores the value; this stub sends it even when the field is
                // detached.
                if (EqualityComparer<TValueType>.Default.Equals(current, value)) return;
                var previous = current;
                SetValueWithoutNotify(value);
                using var e = ChangeEvent<TValueType>.GetPooled(previous, current);
                e.target = this;
                SendEvent(e);
            }
        }

        public virtual void SetValueWithoutNotify(TValueType newValue) => current = newValue;

        internal override void ApplyUxmlAttributes(IUxmlAttributes bag)
        {
            base.ApplyUxmlAttributes(bag);
            if (bag.TryGetAttributeValue("label", out var value)) label = value;
            if (bag.TryGetAttributeValue("value", out value) && (typeof(TValueType).IsPrimitive || typeof(TValueType) == typeof(string)))
                SetValueWithoutNotify((TValueType)Convert.ChangeType(value, typeof(TValueType), CultureInfo.InvariantCulture));
        }
    }

    /// <summary>UXML traits of a custom field: the common attributes and "value".</summary>
    public class BaseFieldTraits<TValueType, TValueUxmlAttributeType> : VisualElement.UxmlTraits
        where TValueUxmlAttributeType : TypedUxmlAttributeDescription<TValueType>, new()
    {
        readonly TValueUxmlAttributeType valueAttribute = new TValueUxmlAttributeType { name = "value" };
        public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
        {
            base.Init(ve, bag, cc);
            if (valueAttribute.TryGetValueFromBag(bag, cc, out var v)) ((INotifyValueChanged<TValueType>)ve).SetValueWithoutNotify(v);
        }
    }

    public class TextField : BaseField<string>
    {
        public TextField() : this(null) { }
        public TextField(string label) : base(label, null) { SetValueWithoutNotify(""); }
        public string text { get => value; }
    }

    public class IntegerField : BaseField<int>
    {
        public IntegerField() : this(null) { }
        public IntegerField(string label) : base(label, null) { }
    }

    /// <summary>A choice among strings: index and value follow each other; a new value raises ChangeEvent&lt;string&gt;.</summary>
    public class DropdownField : BaseField<string>
    {
        int selected = -1;
        public DropdownField() : this(null) { }
        public DropdownField(string label) : base(label, null) { }

        public virtual List<string> choices { get; set; } = new List<string>();
        public string text => value;

        /// <summary>The chosen position; it stays on the exact entry picked even when another entry shows the same text.</summary>
        public int index
        {
            get => selected >= 0 && selected < choices.Count && choices[selected] == value ? selected : choices.IndexOf(value);
            set
            {
                selected = value;
                base.value = value >= 0 && value < choices.Count ? choices[value] : null;
            }
        }

        public override string value
        {
            get => base.value;
            set
            {
                selected = choices.IndexOf(value);
                base.value = value;
            }
        }

        internal override void ApplyUxmlAttributes(IUxmlAttributes bag)
        {
            base.ApplyUxmlAttributes(bag);
            if (bag.TryGetAttributeValue("choices", out var c)) choices = c.Split(',').Select(s => s.Trim()).ToList();
            if (bag.TryGetAttributeValue("index", out var i)) { selected = int.Parse(i); SetValueWithoutNotify(selected >= 0 && selected < choices.Count ? choices[selected] : null); }
        }
    }

    public class EnumField : BaseField<Enum>
    {
        public EnumField() : this(null, null) { }
        public EnumField(string label, Enum defaultValue = null) : base(label, null) { if (defaultValue != null) Init(defaultValue); }
        public void Init(Enum defaultValue)
        {
            SetValueWithoutNotify(defaultValue);
        }

        internal override void ApplyUxmlAttributes(IUxmlAttributes bag)
        {
            base.ApplyUxmlAttributes(bag);
            if (!bag.TryGetAttributeValue("type", out var typeName)) return;
            var t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName.Split(',')[0].Trim())).FirstOrDefault(x => x != null);
            if (t == null || !t.IsEnum) return;
            Init(bag.TryGetAttributeValue("value", out var v) ? (Enum)Enum.Parse(t, v) : (Enum)Enum.GetValues(t).GetValue(0));
        }
    }

    public class ProgressBar : VisualElement, INotifyValueChanged<float>
    {
        float current;
        public string title { get; set; }
        /// <summary>
        /// As with BaseField, the event goes out here even off a panel, where Unity only stores the
        /// value; there is also no lowValue or highValue, which Unity's ProgressBar uses to scale
        /// its fill.
        /// </summary>
        public float value
        {
            get => current;
            set
            {
                if (current == value) return;
                var previous = current;
                current = value;
                using var e = ChangeEvent<float>.GetPooled(previous, value);
                e.target = this;
                SendEvent(e);
            }
        }
        public void SetValueWithoutNotify(float newValue) => current = newValue;

        internal override void ApplyUxmlAttributes(IUxmlAttributes bag)
        {
            base.ApplyUxmlAttributes(bag);
            if (bag.TryGetAttributeValue("value", out var v)) current = float.Parse(v, CultureInfo.InvariantCulture);
            if (bag.TryGetAttributeValue("title", out v)) title = v;
        }
    }

    /// <summary>Children go in its content container, inside a viewport; the offset is whatever was last set.</summary>
    public class ScrollView : VisualElement
    {
        readonly VisualElement content = new VisualElement { name = "unity-content-container" };
        public ScrollView()
        {
            contentViewport = new VisualElement { name = "unity-content-viewport" };
            hierarchy.Add(contentViewport);
            contentViewport.hierarchy.Add(content);
        }
        public VisualElement contentViewport { get; }
        public override VisualElement contentContainer => content;
        /// <summary>
        /// Unity clamps a new offset to the range the content can scroll.
        /// </summary>
        public Vector2 scrollOffset { get; set; }
    }

    /// <summary>
    /// A list that makes a row with makeItem for every item of itemsSource and binds it with bindItem, keeping rows
    /// across refreshes. A click on a row selects it; a second click (clickCount 2) chooses it.
    /// </summary>
    public class ListView : VisualElement
    {
        readonly ScrollView scrollView = new ScrollView();
        int selected = -1;
        IList source;

        public ListView()
        {
            hierarchy.Add(scrollView);
            RegisterCallback<ClickEvent>(OnClick);
        }

        public Func<VisualElement> makeItem { get; set; }
        public Action<VisualElement, int> bindItem { get; set; }

        /// <summary>Setting it refreshes the rows.</summary>
        public IList itemsSource
        {
            get => source;
            set { source = value; RefreshItems(); }
        }

        public event Action<IEnumerable<object>> itemsChosen;
        public event Action<IEnumerable<object>> selectionChanged;

        public object selectedItem => selected >= 0 ? source[selected] : null;
        public IEnumerable<object> selectedItems => selected >= 0 ? new[] { source[selected] } : new object[0];

        /// <summary>Selects one item (an index outside the items clears the selection) and raises selectionChanged.</summary>
        public void SetSelection(int index)
        {
            if (index < 0 || source == null || index >= source.Count) index = -1;
            if (selected == index) return;
            selected = index;
            selectionChanged?.Invoke(selectedItems);
        }

        public void ClearSelection() => SetSelection(-1);

        /// <summary>Binds every row again, making rows for new items and dropping those past the end.</summary>
        public void RefreshItems()
        {
            // Unlike Unity's ListView, which makes rows only for the visible items and recycles
            // them while scrolling, every item gets its own row here; rows past the end are
            // dropped with no unbindItem or destroyItem callback, which this stub lacks.
            int count = source == null || makeItem == null ? 0 : source.Count;
            if (selected >= count) selected = -1;
            var rows = scrollView.contentContainer;
            while (rows.childCount > count)
            {
                rows.RemoveAt(rows.childCount - 1);
            }
            while (rows.childCount < count) rows.Add(makeItem());
            for (int i = 0; i < count; i++) bindItem?.Invoke(rows[i], i);
        }

        void OnClick(ClickEvent evt)
        {
            var rows = scrollView.contentContainer;
            var row = evt.target as VisualElement;
            while (row != null && row.parent != rows) row = row.parent;
            if (row == null) return;
            int index = rows.IndexOf(row);
            SetSelection(index);
            if (evt.clickCount == 2) itemsChosen?.Invoke(new[] { source[index] });
        }
    }
}

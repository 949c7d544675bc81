// Stand-in for UI Toolkit's UIDocument: a component whose root element holds a clone of its UXML, laid out plainly
// on the screen each frame with GeometryChangedEvent sent to the elements whose rectangle changed.
namespace UnityEngine.UIElements
{
    public class UIDocument : MonoBehaviour
    {
        [SerializeField] VisualTreeAsset m_VisualTreeAsset;
        TemplateContainer root;

        /// <summary>Setting it clones the new UXML into the root in place of the old.</summary>
        public VisualTreeAsset visualTreeAsset
        {
            get => m_VisualTreeAsset;
            set
            {
                m_VisualTreeAsset = value;
                if (root != null) Rebuild();
            }
        }

        /// <summary>Built on first use from visualTreeAsset.</summary>
        public VisualElement rootVisualElement
        {
            get
            {
                if (root == null)
                {
                    root = new TemplateContainer(m_VisualTreeAsset?.name) { name = gameObject?.name + "-container" };
                    Rebuild();
                }
                return root;
            }
        }

        void Rebuild()
        {
            root.Clear();
            m_VisualTreeAsset?.CloneTree(root);
        }

        void Update()
        {
            if (root != null) Layout(root, new Rect(0, 0, Screen.width, Screen.height));
        }

        /// <summary>
        /// A plain layout from the inline style only: an element not displayed is empty; width and height are the
        /// pixels or percent of the parent set, else the parent's width and, for a growing element, its height (0
        /// otherwise); left and top in pixels place it in its parent.
        /// </summary>
        static void Layout(VisualElement ve, Rect rect)
        {
            var old = ve.layout;
            if (!ve.laidOut || old.x != rect.x || old.y != rect.y || old.width != rect.width || old.height != rect.height)
            {
                ve.laidOut = true;
                ve.layout = rect;
                using var e = GeometryChangedEvent.GetPooled(old, rect);
                e.target = ve;
                ve.SendEvent(e);
            }
            for (int i = 0; i < ve.hierarchy.childCount; i++)
            {
                var child = ve.hierarchy[i];
                var s = child.style;
                bool shown = s.display != DisplayStyle.None;
                bool grows = s.flexGrow.keyword == StyleKeyword.Undefined && s.flexGrow.value > 0;
                float width = shown ? Size(s.width, rect.width, rect.width) : 0;
                float height = shown ? Size(s.height, rect.height, grows ? rect.height : 0) : 0;
                Layout(child, new Rect(Size(s.left, rect.width, 0), Size(s.top, rect.height, 0), width, height));
            }
        }

        static float Size(StyleLength length, float parent, float otherwise) =>
            length.keyword != StyleKeyword.Undefined ? otherwise
            : length.value.unit == LengthUnit.Percent ? parent * length.value.value / 100f : length.value.value;
    }
}

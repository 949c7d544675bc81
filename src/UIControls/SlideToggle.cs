using UnityEngine.UIElements;
using UnityEngine.Scripting;

namespace UIControls
{
    /// <summary>
    /// A switch holding a bool value: a click slides it to the other side, and every change of the
    /// value raises ChangeEvent&lt;bool&gt;.
    /// </summary>
    public class SlideToggle : BaseField<bool>
    {
        [Preserve]
        public new class UxmlFactory : UxmlFactory<SlideToggle, UxmlTraits> { }
        [Preserve]
        public new class UxmlTraits : BaseFieldTraits<bool, UxmlBoolAttributeDescription> { }

        public SlideToggle() : this(null) { }

        public SlideToggle(string label) : base(label, null)
        {
            RegisterCallback<ClickEvent>(evt => value = !value);
        }
    }
}

using UnityEngine.UIElements;
using UnityEngine.Scripting;

namespace Game.UI
{
    /// <summary>
    /// The tooltip panel of a document, an element UXML names by its full name.
    /// </summary>
    public class ToolTip : VisualElement
    {
        [Preserve]
        public new class UxmlFactory : UxmlFactory<ToolTip, UxmlTraits> { }
    }
}

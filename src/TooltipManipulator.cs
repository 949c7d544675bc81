/*
 * Toggles one ToolTip's display between Flex and None as the pointer enters and leaves the target
 * element, registering both handlers when the manipulator is attached and removing them when it is
 * detached.
 */
using UnityEngine.UIElements;

namespace Game.UI
{
    /// <summary>
    /// Shows a tooltip while the pointer is over the element it is added to.
    /// </summary>
    public class TooltipManipulator : Manipulator
    {
        /// <summary>
        /// Only the display style is changed here; the tooltip's contents come from elsewhere, such
        /// as ScoreToolTip.UpdateScores.
        /// </summary>
        private readonly ToolTip _toolTip;

        public TooltipManipulator(ToolTip toolTip)
        {
            _toolTip = toolTip;
        }

        protected override void RegisterCallbacksOnTarget()
        {
            target.RegisterCallback<PointerEnterEvent>(OnPointerEnter);
            target.RegisterCallback<PointerLeaveEvent>(OnPointerLeave);
        }

        protected override void UnregisterCallbacksFromTarget()
        {
            target.UnregisterCallback<PointerEnterEvent>(OnPointerEnter);
            target.UnregisterCallback<PointerLeaveEvent>(OnPointerLeave);
        }

        private void OnPointerEnter(PointerEnterEvent evt) => _toolTip.style.display = DisplayStyle.Flex;

        private void OnPointerLeave(PointerLeaveEvent evt) => _toolTip.style.display = DisplayStyle.None;
    }
}

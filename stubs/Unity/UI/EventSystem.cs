// Stand-in for UnityEngine.EventSystems.EventSystem (the pointer is over the UI as the host or a test sets it) and UnityEngine.UI.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        /// <summary>The last enabled event system; null when none is in the scene.</summary>
        public static EventSystem current { get; set; }
        public bool pointerOverUI { get; set; }
        public bool IsPointerOverGameObject() => pointerOverUI;
        void OnEnable() => current = this;
    }
}

namespace UnityEngine.UI
{
    /// <summary>Stand-in for UnityEngine.UI: MultiplayerManager names the namespace and uses none of its members.</summary>
    public class Selectable : MonoBehaviour { }
}

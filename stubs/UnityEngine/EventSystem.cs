// Stand-in for Unity's UI events (UnityEngine.EventSystems.EventSystem): `current` is the enabled
// EventSystem of the scene. Host hook: IsPointerOverGameObject answers the static HostPointerOverUI.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public static bool HostPointerOverUI;

        void OnEnable() => current = this;
        void OnDisable() { if (current == this) current = null; }

        public bool IsPointerOverGameObject() => HostPointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => HostPointerOverUI;
    }
}

// Stand-in for Unity's engine (UnityEngine.Behaviour): a component that can be enabled; OnEnable/OnDisable
// follow enabled and the object's activity.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool _enabled = true, live;

        public bool enabled
        {
            get => _enabled;
            set { if (_enabled != value) { _enabled = value; Engine.Refresh(this); } }
        }

        public bool isActiveAndEnabled => _enabled && !destroyed && go.activeInHierarchy;
    }
}

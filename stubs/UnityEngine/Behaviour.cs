// Stand-in for Unity's Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken;
        internal bool live;
        internal bool started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!awoken || gameObject == null || !gameObject.activeInHierarchy) return;
                if (value) WakeUp(); else Sleep();
            }
        }

        /// <summary>Awake once, then OnEnable when enabled.</summary>
        internal void WakeUp()
        {
            if (!awoken)
            {
                awoken = true;
                OnAwake();
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            if (m_Enabled && !live)
            {
                live = true;
                OnEnabled();
            }
        }

        internal void Sleep()
        {
            if (!live) return;
            live = false;
            OnDisabled();
        }

        internal virtual void OnAwake() { }
        internal virtual void OnEnabled() { }
        internal virtual void OnDisabled() { }
    }
}

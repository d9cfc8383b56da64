// Stand-in for Unity's Renderer: something drawn. It counts as visible while enabled and within
// the main camera's far clip distance, and gets OnBecameVisible / OnBecameInvisible as that changes.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool visible;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }
}

// Stand-in for Unity's ParticleSystem: while playing and emitting it sends
// OnParticleCollision(its GameObject), each frame, to the colliders that its forward ray meets
// within its range. Nothing is drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] bool m_Playing;
        [SerializeField] bool m_Emission = true;
        [SerializeField] float m_Range = 10;

        public bool isPlaying => m_Playing;
        public bool enableEmission { get => m_Emission; set => m_Emission = value; }

        /// <summary>How far the particles reach along the forward direction.</summary>
        public float range { get => m_Range; set => m_Range = value; }

        public void Play() => m_Playing = true;
        public void Stop() => m_Playing = false;
    }
}

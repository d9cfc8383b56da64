// Stand-in for Unity's ConfigurableJoint, plain: it holds its connectedBody at the pose that body
// had, relative to this one, when joined, until the joint is destroyed. The limits are kept but
// not simulated, and the joined bodies do not collide with each other.
namespace UnityEngine
{
    public class ConfigurableJoint : Component
    {
        [SerializeField] Rigidbody m_ConnectedBody;
        internal Rigidbody heldBody;
        internal Vector3 heldPosition;
        internal Quaternion heldRotation;

        public Rigidbody connectedBody
        {
            get => m_ConnectedBody;
            set
            {
                m_ConnectedBody = value;
                Join();
            }
        }

        /// <summary>Takes the connected body's pose, relative to this one, as the pose to hold.</summary>
        internal void Join()
        {
            heldBody = m_ConnectedBody;
            if (m_ConnectedBody == null) return;
            heldPosition = Quaternion.Inverse(transform.rotation) * (m_ConnectedBody.transform.position - transform.position);
            heldRotation = Quaternion.Inverse(transform.rotation) * m_ConnectedBody.transform.rotation;
        }
        public Vector3 anchor;
        public Vector3 axis = Vector3.right;
        public bool autoConfigureConnectedAnchor = true;
        public float breakForce = float.PositiveInfinity;
        public bool enableCollision;
        public bool enablePreprocessing = true;
        public float connectedMassScale = 1;
        public bool configuredInWorldSpace;
        public ConfigurableJointMotion xMotion;
        public ConfigurableJointMotion yMotion;
        public ConfigurableJointMotion zMotion;
        public ConfigurableJointMotion angularXMotion;
        public ConfigurableJointMotion angularYMotion;
        public ConfigurableJointMotion angularZMotion;
        public JointProjectionMode projectionMode;
        public SoftJointLimit lowAngularXLimit;
        public SoftJointLimit highAngularXLimit;
        public SoftJointLimit angularYLimit;
    }
}

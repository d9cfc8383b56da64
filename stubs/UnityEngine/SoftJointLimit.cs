// Stand-in for Unity's SoftJointLimit: a joint angle limit.
namespace UnityEngine
{
    public struct SoftJointLimit
    {
        public float limit;
        public float bounciness;
        public float contactDistance;
    }
}

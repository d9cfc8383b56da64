// Stand-in for Unity's JointProjectionMode: how a joint corrects drift.
namespace UnityEngine
{
    public enum JointProjectionMode
    {
        None,
        PositionAndRotation,
        PositionOnly,
    }
}

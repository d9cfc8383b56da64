// Stand-in for Unity's ConfigurableJointMotion: how a joint axis may move.
namespace UnityEngine
{
    public enum ConfigurableJointMotion
    {
        Locked,
        Limited,
        Free,
    }
}

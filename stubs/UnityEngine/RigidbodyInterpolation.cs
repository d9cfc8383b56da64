// Stand-in for Unity's RigidbodyInterpolation: how a body's drawn pose is smoothed (no effect here).
namespace UnityEngine
{
    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
        Extrapolate,
    }
}

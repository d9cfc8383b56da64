// Stand-in for Unity's WheelCollider: a wheel shape, held by EVP's wheel setup; it takes no part in contacts here.
namespace UnityEngine
{
    public class WheelCollider : Collider
    {
    }
}

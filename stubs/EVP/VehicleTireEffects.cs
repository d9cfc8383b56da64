// Stand-in for EVP's VehicleTireEffects (vehicle physics): the tyres skid while the body slides
// sideways faster than a few metres a second.
using UnityEngine;

namespace EVP
{
    public class VehicleTireEffects : MonoBehaviour
    {
        public float skidSpeed = 3;

        public bool IsTiresSkidding()
        {
            Rigidbody body = GetComponent<Rigidbody>();
            return body != null && Mathf.Abs(Vector3.Dot(body.velocity, transform.right)) > skidSpeed;
        }
    }
}

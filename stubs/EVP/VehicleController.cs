// Stand-in for EVP's VehicleController (vehicle physics), plain: each fixed step, while enabled
// and not kinematic, it sets the body's velocity along its forward from the throttle (negative
// reverses) and turns it by the steering, tighter the faster it goes. No gears, no forces.
using UnityEngine;

namespace EVP
{
    public class VehicleController : MonoBehaviour
    {
        public float maxSpeedForward = 27.78f;
        public float maxSpeedReverse = 12;
        public float maxDriveForce = 2000;
        public float turnRadius = 10;

        public float throttleInput;
        public float steerInput;

        Rigidbody body;

        public float speed => body != null ? Vector3.Dot(body.velocity, transform.forward) : 0;

        void Awake()
        {
            body = GetComponent<Rigidbody>();
        }

        void FixedUpdate()
        {
            if (body == null || body.isKinematic) return;
            float throttle = Mathf.Clamp(throttleInput, -1, 1);
            float forwardSpeed = throttle * (throttle >= 0 ? maxSpeedForward : maxSpeedReverse);
            Vector3 heading = transform.forward;
            heading.y = 0;
            body.velocity = heading.normalized * forwardSpeed + Vector3.up * body.velocity.y;
            body.angularVelocity = Vector3.up * (Mathf.Clamp(steerInput, -1, 1) * forwardSpeed / turnRadius);
        }
    }
}

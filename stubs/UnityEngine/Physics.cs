// Stand-in for Unity's physics engine, plain: bodies move by their velocity and stop at the
// colliders in their way, joints hold their connected bodies, overlapping boxes raise contact and
// trigger messages, and particle systems hit what their forward ray meets.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        const float Skin = 1e-4f;
        const float ContactTolerance = 0.01f;

        sealed class Shape
        {
            public Collider collider;
            public Rigidbody body;
            public Vector3 min;
            public Vector3 max;
        }

        static readonly Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

        internal static void Reset() => contacts.Clear();

        static bool IsLive(Component component) => !component.destroyed && component.gameObject.activeInHierarchy;

        static List<Shape> Shapes()
        {
            var shapes = new List<Shape>();
            foreach (Component component in PlayerLoop.components)
            {
                if (component is Collider collider && collider.enabled && IsLive(collider) && collider.GetWorldBox(out Vector3 min, out Vector3 max))
                {
                    shapes.Add(new Shape { collider = collider, body = collider.attachedRigidbody, min = min, max = max });
                }
            }
            return shapes;
        }

        static readonly HashSet<(Rigidbody, Rigidbody)> joined = new HashSet<(Rigidbody, Rigidbody)>();

        static void FindJoined()
        {
            joined.Clear();
            foreach (Component component in PlayerLoop.components)
            {
                if (component is ConfigurableJoint joint && !joint.enableCollision && IsLive(joint) && joint.connectedBody != null)
                {
                    Rigidbody owner = joint.GetComponent<Rigidbody>();
                    if (owner == null) continue;
                    joined.Add((owner, joint.connectedBody));
                    joined.Add((joint.connectedBody, owner));
                }
            }
        }

        static bool Joined(Rigidbody a, Rigidbody b) => a != null && b != null && joined.Contains((a, b));

        static bool IsWithin(Transform node, Transform ancestor)
        {
            for (; node != null; node = node.parent)
            {
                if (node == ancestor) return true;
            }
            return false;
        }

        internal static void Step(float dt)
        {
            List<Shape> shapes = Shapes();
            FindJoined();
            foreach (Component component in PlayerLoop.components.ToArray())
            {
                if (component is Rigidbody body && IsLive(body) && !body.isKinematic) Move(body, shapes, dt);
            }
            foreach (Component component in PlayerLoop.components.ToArray())
            {
                if (component is ConfigurableJoint joint && IsLive(joint)) Hold(joint);
            }
            Contacts();
        }

        static void Move(Rigidbody body, List<Shape> shapes, float dt)
        {
            // No gravity is applied, unlike Unity, which pulls every body whose useGravity is set;
            // only the force added since the last step changes the velocity.
            Vector3 velocity = body.velocity + body.force / Mathf.Max(body.mass, 1e-4f) * dt;
            body.force = Vector3.zero;
            velocity *= 1 / (1 + body.drag * dt);
            RigidbodyConstraints frozen = body.constraints;
            if ((frozen & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
            if ((frozen & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
            if ((frozen & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;

            Vector3 spin = body.angularVelocity * (1 / (1 + body.angularDrag * dt));
            if ((frozen & RigidbodyConstraints.FreezeRotationX) != 0) spin.x = 0;
            if ((frozen & RigidbodyConstraints.FreezeRotationY) != 0) spin.y = 0;
            if ((frozen & RigidbodyConstraints.FreezeRotationZ) != 0) spin.z = 0;
            body.angularVelocity = spin;
            if (spin.sqrMagnitude > 0)
            {
                // Colliders do not stop turning here, whereas Unity resolves contacts for rotation
                // too.
                body.transform.rotation = Quaternion.AngleAxis(spin.magnitude * dt * Mathf.Rad2Deg, spin) * body.transform.rotation;
            }

            if (velocity.sqrMagnitude > 0)
            {
                var own = new List<Shape>();
                var others = new List<Shape>();
                foreach (Shape shape in shapes)
                {
                    if (shape.collider.isTrigger) continue;
                    if (shape.body == body) { if (shape.collider.GetWorldBox(out shape.min, out shape.max)) own.Add(shape); }
                    else if (!IsWithin(shape.collider.transform, body.transform) && !Joined(body, shape.body)) others.Add(shape);
                }
                Vector3 moved = Vector3.zero;
                // Every collider counts as its world-aligned box, each axis is swept on its own,
                // and a blocked axis just loses its velocity; Unity collides the real shapes,
                // separates overlapping bodies and applies friction and bounce.
                for (int axis = 0; axis < 3; axis++)
                {
                    float wanted = velocity[axis] * dt;
                    float allowed = Sweep(own, others, axis, wanted);
                    if (allowed != wanted) velocity[axis] = 0;
                    moved[axis] = allowed;
                    foreach (Shape shape in own)
                    {
                        shape.min[axis] += allowed;
                        shape.max[axis] += allowed;
                    }
                }
                body.transform.position += moved;
            }
            body.velocity = velocity;
        }

        /// <summary>How far the shapes may go along an axis before they meet another, touching it at most.</summary>
        static float Sweep(List<Shape> own, List<Shape> others, int axis, float distance)
        {
            if (distance == 0) return 0;
            int b = (axis + 1) % 3, c = (axis + 2) % 3;
            foreach (Shape mine in own)
            {
                foreach (Shape other in others)
                {
                    if (mine.min[b] >= other.max[b] - Skin || mine.max[b] <= other.min[b] + Skin) continue;
                    if (mine.min[c] >= other.max[c] - Skin || mine.max[c] <= other.min[c] + Skin) continue;
                    if (distance > 0)
                    {
                        if (mine.max[axis] <= other.min[axis] + Skin) distance = Mathf.Min(distance, Mathf.Max(0, other.min[axis] - mine.max[axis]));
                        else if (mine.min[axis] < other.max[axis] && mine.min[axis] + mine.max[axis] < other.min[axis] + other.max[axis]) distance = 0;
                    }
                    else
                    {
                        if (mine.min[axis] >= other.max[axis] - Skin) distance = Mathf.Max(distance, Mathf.Min(0, other.max[axis] - mine.min[axis]));
                        else if (mine.max[axis] > other.min[axis] && mine.min[axis] + mine.max[axis] > other.min[axis] + other.max[axis]) distance = 0;
                    }
                }
            }
            return distance;
        }

        static void Hold(ConfigurableJoint joint)
        {
            Rigidbody held = joint.connectedBody;
            if (held == null) return;
            Transform owner = joint.transform;
            if (!ReferenceEquals(joint.heldBody, held)) joint.Join();
            // The connected body is pinned at the joint's stored offset whatever the joint's
            // motion settings, limits or drives; Unity's ConfigurableJoint constrains only the
            // axes set to Locked or Limited.
            held.transform.position = owner.position + owner.rotation * joint.heldPosition;
            held.transform.rotation = owner.rotation * joint.heldRotation;
            Rigidbody ownerBody = joint.GetComponent<Rigidbody>();
            if (ownerBody != null) held.velocity = ownerBody.velocity;
        }

        static bool Touching(Shape a, Shape b)
        {
            for (int axis = 0; axis < 3; axis++)
            {
                if (a.min[axis] > b.max[axis] + ContactTolerance || a.max[axis] < b.min[axis] - ContactTolerance) return false;
            }
            return true;
        }

        static void Contacts()
        {
            List<Shape> shapes = Shapes();
            var current = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < shapes.Count; i++)
            {
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    if (a.body == null && b.body == null) continue;
                    if (a.body == b.body) continue;
                    if ((a.body != null && !a.body.detectCollisions) || (b.body != null && !b.body.detectCollisions)) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    bool dynamic = (a.body != null && !a.body.isKinematic) || (b.body != null && !b.body.isKinematic);
                    if (!trigger && !dynamic) continue;
                    if (!Touching(a, b) || Joined(a.body, b.body)) continue;
                    var key = a.collider.creationId < b.collider.creationId ? (a.collider, b.collider) : (b.collider, a.collider);
                    current[key] = trigger;
                }
            }
            // Only Enter and Exit messages are raised; Unity also sends OnCollisionStay and
            // OnTriggerStay while a pair keeps touching.
            var events = new List<(Collider, Collider, string)>();
            foreach (var pair in current)
            {
                if (!contacts.ContainsKey(pair.Key)) events.Add((pair.Key.Item1, pair.Key.Item2, pair.Value ? "OnTriggerEnter" : "OnCollisionEnter"));
            }
            foreach (var pair in contacts)
            {
                if (current.ContainsKey(pair.Key)) continue;
                Collider a = pair.Key.Item1, b = pair.Key.Item2;
                if (a.enabled && IsLive(a) && b.enabled && IsLive(b)) events.Add((a, b, pair.Value ? "OnTriggerExit" : "OnCollisionExit"));
            }
            contacts.Clear();
            foreach (var pair in current) contacts[pair.Key] = pair.Value;

            foreach (var (a, b, message) in events)
            {
                Tell(a, b, message);
                Tell(b, a, message);
            }
        }

        static void Tell(Collider self, Collider other, string message)
        {
            if (self.destroyed || other.destroyed) return;
            object argument = message.StartsWith("OnTrigger") ? (object)other : new Collision { collider = other };
            self.gameObject.SendMessage(message, argument);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, argument);
        }

        /// <summary>Playing particle systems hit the colliders on their forward ray.</summary>
        internal static void Particles()
        {
            List<Shape> shapes = null;
            foreach (Component component in PlayerLoop.components.ToArray())
            {
                if (!(component is ParticleSystem particles) || !IsLive(particles) || !particles.isPlaying || !particles.enableEmission) continue;
                if (shapes == null) shapes = Shapes();
                Vector3 origin = particles.transform.position;
                Vector3 direction = particles.transform.forward;
                foreach (Shape shape in shapes)
                {
                    if (shape.collider.isTrigger || IsWithin(particles.transform, shape.collider.transform)) continue;
                    // Only the hit collider's object is told, on every call while the ray meets
                    // it; Unity sends OnParticleCollision only through an enabled collision module
                    // with collision messages on, and also to the particle system's own scripts.
                    if (RayHits(origin, direction, shape, particles.range)) shape.collider.gameObject.SendMessage("OnParticleCollision", particles.gameObject);
                }
            }
        }

        static bool RayHits(Vector3 origin, Vector3 direction, Shape shape, float range)
        {
            float near = 0, far = range;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(direction[axis]) < 1e-6f)
                {
                    if (origin[axis] < shape.min[axis] || origin[axis] > shape.max[axis]) return false;
                    continue;
                }
                float t1 = (shape.min[axis] - origin[axis]) / direction[axis];
                float t2 = (shape.max[axis] - origin[axis]) / direction[axis];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
                if (near > far) return false;
            }
            return true;
        }

        /// <summary>Renderers become visible within the main camera's far clip distance.</summary>
        internal static void Visibility()
        {
            Camera camera = Camera.main;
            foreach (Component component in PlayerLoop.components.ToArray())
            {
                if (!(component is Renderer renderer) || !IsLive(renderer)) continue;
                // Visibility is just distance to the main camera within its far clip plane; Unity
                // uses the view frustum of any camera, so objects behind the camera do not become
                // visible there.
                bool visible = camera != null && renderer.enabled && Vector3.Distance(camera.transform.position, renderer.transform.position) <= camera.farClipPlane;
                if (visible == renderer.visible) continue;
                renderer.visible = visible;
                renderer.gameObject.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
    }
}

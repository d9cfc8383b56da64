// Stand-in for Unity's Collision: the other side of a contact. Its gameObject, transform and
// collider are all the other collider's.
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }
}

// Stand-in for Unity's Transform: a node of the scene hierarchy with a local pose, giving the
// world pose through its parents. Enumerating it yields its children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        Transform parentNode;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.Normalized(); }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Transform parent { get => parentNode; set => SetParent(value, true); }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == null) newParent = null;
            if (ReferenceEquals(newParent, parentNode)) return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;

            if (!ReferenceEquals(parentNode, null)) parentNode.children.Remove(this);
            parentNode = newParent;
            if (!ReferenceEquals(newParent, null)) newParent.children.Add(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = ReferenceEquals(parentNode, null) ? Vector3.one : parentNode.lossyScale;
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }

            bool isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive) gameObject.Wake();
            else if (wasActive && !isActive)
            {
                foreach (Component component in gameObject.SubtreeComponents())
                {
                    if (component is Behaviour behaviour) behaviour.Sleep();
                }
            }
        }

        static float Divide(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 position
        {
            get => ReferenceEquals(parentNode, null) ? m_LocalPosition : parentNode.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = ReferenceEquals(parentNode, null) ? value : parentNode.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => ReferenceEquals(parentNode, null) ? m_LocalRotation : parentNode.rotation * m_LocalRotation;
            set => m_LocalRotation = ReferenceEquals(parentNode, null) ? value.Normalized() : (Quaternion.Inverse(parentNode.rotation) * value.Normalized()).Normalized();
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => ReferenceEquals(parentNode, null) ? m_LocalScale : Vector3.Scale(parentNode.lossyScale, m_LocalScale);

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        public void Rotate(Vector3 eulers) => localRotation = m_LocalRotation * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(direction);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Unity's Find also takes a slash-separated path to reach deeper descendants, while this
        /// stub compares the name only against direct children and returns the first match.
        /// </summary>
        public Transform Find(string childName)
        {
            foreach (Transform child in children)
            {
                if (child.name == childName) return child;
            }
            return null;
        }

        /// <summary>
        /// Children are enumerated from a copied array, so reparenting them inside the loop skips
        /// none, unlike Unity, whose enumerator reads the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}

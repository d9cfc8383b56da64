// Stand-in for Unity's BoxCollider: a box of the given size around its local centre.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override bool GetWorldBox(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            Vector3 half = m_Size * 0.5f;
            Vector3 position = transform.position;
            Quaternion rotation = transform.rotation;
            Vector3 scale = transform.lossyScale;
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 local = m_Center + new Vector3((corner & 1) == 0 ? -half.x : half.x, (corner & 2) == 0 ? -half.y : half.y, (corner & 4) == 0 ? -half.z : half.z);
                Vector3 world = position + rotation * Vector3.Scale(scale, local);
                min = Vector3.Min(min, world);
                max = Vector3.Max(max, world);
            }
            return true;
        }
    }
}

// Stand-in for Unity's Component: a part of a GameObject, reaching its transform and siblings.
namespace UnityEngine
{
    public class Component : Object
    {
        internal long creationId;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public bool CompareTag(string value) => gameObject.CompareTag(value);
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // In this stub, destroying a Transform destroys its whole object, while Unity refuses
            // and logs an error.
            if (this is Transform) { gameObject.DestroyNow(); return; }
            if (this is Behaviour behaviour) behaviour.Sleep();
            if (this is MonoBehaviour script) script.Message("OnDestroy", null);
            gameObject.components.Remove(this);
            destroyed = true;
        }
    }
}

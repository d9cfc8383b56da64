// Stand-in for Unity's GameObject: a named node with a Transform, components, a layer, a tag
// and an active state. Activating an object wakes its components as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool selfActive = true;

        public Transform transform { get; private set; }
        /// <summary>
        /// Any int is accepted in this stub, while Unity rejects a layer outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        public bool activeSelf => selfActive;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !selfActive) return false;
                Transform parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            if (value)
            {
                selfActive = true;
                Wake();
            }
            else
            {
                bool wasActive = activeInHierarchy;
                if (wasActive)
                {
                    foreach (Component component in SubtreeComponents())
                    {
                        if (component is Behaviour behaviour && behaviour.gameObject.activeInHierarchy) behaviour.Sleep();
                    }
                }
                selfActive = false;
            }
        }

        internal void SetActiveSilently(bool value) => selfActive = value;

        /// <summary>Calls Awake and OnEnable, in creation order, on every component of this tree that is now active.</summary>
        internal void Wake()
        {
            if (!activeInHierarchy) return;
            foreach (Component component in SubtreeComponents())
            {
                if (component is Behaviour behaviour && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy) behaviour.WakeUp();
            }
        }

        internal List<Component> SubtreeComponents()
        {
            var list = new List<Component>();
            Collect(transform, list);
            list.Sort((a, b) => a.creationId.CompareTo(b.creationId));
            return list;
        }

        static void Collect(Transform node, List<Component> list)
        {
            list.AddRange(node.gameObject.components);
            foreach (Transform child in node.children) Collect(child, list);
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            PlayerLoop.Register(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is Behaviour behaviour && activeInHierarchy) behaviour.WakeUp();
            return component;
        }

        /// <summary>Adds a component as a clone of another, without waking it.</summary>
        internal Component AddComponentAsleep(Type type)
        {
            if (type == typeof(Transform)) return transform;
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (!component.destroyed && type.IsInstanceOfType(component)) return component;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component component in components)
            {
                if (!component.destroyed && component is T match) list.Add(match);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Gather(transform, includeInactive, list);
            return list.ToArray();
        }

        static void Gather<T>(Transform node, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !node.gameObject.activeInHierarchy) return;
            list.AddRange(node.gameObject.GetComponents<T>());
            foreach (Transform child in node.children) Gather(child, includeInactive, list);
        }

        /// <summary>
        /// In this stub, inactive objects on the way up are searched too, while Unity's form
        /// without arguments returns only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform node = transform; node != null; node = node.parent)
            {
                T found = node.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>
        /// In this stub, a tag that is not defined just compares false, while Unity reports an
        /// error for a tag missing from the project.
        /// </summary>
        public bool CompareTag(string value) => tag == value;

        /// <summary>Calls the named method on every script of this object that has it, as Unity's SendMessage.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour script && !script.destroyed) script.Message(methodName, value);
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component component in components.ToArray())
            {
                if (component is Behaviour behaviour) behaviour.Sleep();
                if (component is MonoBehaviour script) script.Message("OnDestroy", null);
                component.destroyed = true;
            }
            if (transform.parent != null) transform.parent.children.Remove(transform);
            destroyed = true;
        }
    }
}

// Stand-in for the engine's object model: objects, components, the transform hierarchy,
// MonoBehaviour with coroutines, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// The delay t is ignored here, and the object is only marked in Engine.destroyed; Unity
        /// waits t seconds before destroying.
        /// </summary>
        public static void Destroy(Object obj, float t = 0)
        {
            Engine.destroyed.Add(obj);
            if (obj is GameObject go)
                foreach (Transform child in go.transform.children) Destroy(child.gameObject);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.kept = true;
        }

        /// <summary>Clones the object with its children and components; references inside the
        /// original point at the matching clones.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = Copy(original, map);
            foreach (Component c in map.Values.OfType<Component>()) {
                for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        object value = f.GetValue(c);
                        if (value != null && map.TryGetValue(value, out object clone)) f.SetValue(c, clone);
                    }
            }
            foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>()) Engine.Send(b, "Awake");
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            // The clone keeps the original's name; Unity appends "(Clone)" to it.
            var copy = new GameObject(original.name) { active = original.active };
            ((RectTransform)copy.transform).rect = ((RectTransform)original.transform).rect;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Where(c => c != original.transform)) {
                Component k = c.Clone();
                k.gameObject = copy;
                copy.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, kept, isPrefab;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<RectTransform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy =>
            active && !isPrefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal GameObject Root => transform.parent == null ? this : transform.parent.gameObject.Root;

        /// <summary>
        /// Only the flag changes; Unity also calls OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour b) Engine.Send(b, "Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Looks in this object, then in its children, inactive ones too.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            foreach (Transform child in transform.children) {
                if (found != null) break;
                found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool destroyed;

        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        internal virtual Component Clone() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs the routine to its first yield now, then a step each frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            c.Step();
            if (!c.done) Engine.coroutines.Add(c);
            return c;
        }

        internal override Component Clone()
        {
            var copy = (MonoBehaviour)base.Clone();
            copy.started = false;
            return copy;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Only direct children are matched by name; Unity's Find also accepts paths such as "a/b".
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);
    }

    public class RectTransform : Transform
    {
        public Rect rect = new Rect(0, 0, 240, 80);
    }
}

// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. Plain: no renderer, no rotation; what src/ and the start call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        internal int Id = NewId();
        internal bool Destroyed;

        public virtual string name { get; set; }

        internal static int NewId() => ++_nextId;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.Destroyed, bNull = b is null || b.Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && Destroyed;
        public override int GetHashCode() => Id;
        public override string ToString() => name;

        public static void Destroy(Object obj) => Engine.MarkDestroyed(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.KeptOnLoad = true;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Engine.Clone(original, null);
            copy.transform.position = position;
            Engine.AwakeAtOnce(copy);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool KeptOnLoad, IsAsset;
        private bool _activeSelf = true;

        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            Engine.Register(this);
        }

        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive && !activeInHierarchy) Engine.OnDeactivated(this);
            else if (!wasActive && activeInHierarchy) Engine.AwakeAtOnce(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.Attach(this);
            Engine.AwakeAtOnce(component);
            return component;
        }

        internal IEnumerable<Component> Alive => Components.Where(c => !c.Destroyed);

        public T GetComponent<T>() => Alive.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Engine.Hierarchy(this).Where(go => includeInactive || go.activeInHierarchy)
                .SelectMany(go => go.Alive.OfType<T>()).ToArray();
        }

        public bool CompareTag(string value) => tag == value;

        /// <summary>Calls the method on every MonoBehaviour of this object, as a UI button or an animation event would.</summary>
        public void SendMessage(string methodName)
        {
            foreach (var behaviour in Alive.OfType<MonoBehaviour>().ToList())
            {
                Engine.Send(behaviour, methodName);
            }
        }

        public static GameObject Find(string name) => Engine.ActiveObjects.FirstOrDefault(go => go.name == name);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.ActiveObjects.FirstOrDefault(go => go.tag == tag);
    }

    public class Component : Object
    {
        internal bool Awoken, Started;

        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        internal void Attach(GameObject owner)
        {
            gameObject = owner;
            owner.Components.Add(this);
        }

        internal virtual Component CloneInto(GameObject owner)
        {
            // A shallow copy: a field pointing at an object in the original's hierarchy still
            // points there, while Unity's Instantiate redirects it to the matching copy.
            var copy = (Component)MemberwiseClone();
            copy.Id = NewId();
            copy.Awoken = copy.Started = copy.Destroyed = false;
            copy.Attach(owner);
            return copy;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public bool CompareTag(string value) => gameObject.CompareTag(value);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    /// <summary>World position is the parent's position plus the local position; no rotation.</summary>
    public class Transform : Component
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => _parent;
            // The local position is kept, so the world position shifts with the new parent;
            // Unity's parent property keeps the world position instead.
            set
            {
                _parent?._children.Remove(this);
                _parent = value;
                value?._children.Add(this);
            }
        }

        public Transform root => _parent is null ? this : _parent.root;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        /// <summary>
        /// Searches direct children only, with no "a/b" paths as Unity allows.
        /// </summary>
        public Transform Find(string name) => _children.FirstOrDefault(child => child.name == name && !child.gameObject.Destroyed);

        public void Translate(Vector3 translation) => position += translation;
    }
}

// Stand-in for the Unity engine (UnityEngine core): Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string _name;

        internal virtual bool Alive => !destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject?.name : _name;
            set { if (this is Component c) { if (c.gameObject != null) c.gameObject.name = value; } else _name = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || !o.Alive;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Engine.QueueDestroy(obj);
        /// <summary>
        /// Does nothing here, while Unity moves the object out of its scene so it survives scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object FindObjectOfType(Type type) =>
            Engine.SceneComponents().FirstOrDefault(c => type.IsInstanceOfType(c));
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.SceneComponents().OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, null);
        /// <summary>
        /// The rotation argument is ignored here; the clone gets only the position.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, null, position);
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isPrefabRoot;
        [NonSerialized] internal long order;

        /// <summary>
        /// A plain field here, so any string is accepted; Unity throws when the tag is not defined
        /// in the Tag Manager.
        /// </summary>
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; internal set; }
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Engine.Register(this);
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
            Engine.Track(transform);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsAsset => isPrefabRoot || (transform.parent is not null && transform.parent.gameObject.IsAsset);
        // in the scene, active and not destroyed: gets messages, coroutines, Update
        internal bool Live => !destroyed && activeInHierarchy && !IsAsset;

        public void SetActive(bool value)
        {
            if (destroyed || activeSelf == value) return;
            activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (destroyed) return null;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null)
                {
                    if (rc.m_Type0 == typeof(Collider2D)) AddComponent<CircleCollider2D>().radius = 0.5f;
                    else AddComponent(rc.m_Type0);
                }
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform existing) return existing;
                var rt = new RectTransform();
                transform.ReplaceWith(rt);
                return rt;
            }
            return AddRaw(type, true);
        }

        internal Component AddRaw(Type type, bool refresh)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            Engine.Track(c);
            if (refresh) Engine.RefreshComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject _gameObject;
        [NonSerialized] internal long order;

        internal virtual void Attach(GameObject go) => _gameObject = go;
        internal override bool Alive => !destroyed && _gameObject is not null && !_gameObject.destroyed;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public string tag { get => _gameObject?.tag; set { if (_gameObject is not null) _gameObject.tag = value; } }

        public T GetComponent<T>() => _gameObject is null ? default : _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject?.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject is null ? new T[0] : _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => _gameObject is null ? default : _gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; Engine.RefreshComponent(this); }
        }
        public bool isActiveAndEnabled => m_Enabled && Alive && gameObject.Live;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, x => typeof(IEnumerator).IsAssignableFrom(x.ReturnType) && x.GetParameters().Length <= 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return Coroutines.Start(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.routine == routine);
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.method == methodName);
        public void StopAllCoroutines() => Coroutines.Stop(this, c => true);

        public void Invoke(string methodName, float time) => Engine.ScheduleInvoke(this, methodName, time);
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;
        [SerializeField] private Vector3 m_EulerAngles;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        /// <summary>
        /// Only stored here, and nothing reads it for positions; in Unity eulerAngles is the world
        /// rotation and also turns children's positions.
        /// </summary>
        public Vector3 eulerAngles { get => m_EulerAngles; set => m_EulerAngles = value; }
        public Vector3 position
        {
            // World position here is the sum of local positions up the parent chain, ignoring the
            // parents' rotation and scale, which Unity applies.
            get => _parent is null ? m_LocalPosition : _parent.position + m_LocalPosition;
            set => m_LocalPosition = _parent is null ? value : value - _parent.position;
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (destroyed || gameObject is null) return;
            for (var p = parent; p is not null; p = p._parent) if (ReferenceEquals(p, this)) return;
            var world = position;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays) position = world;
            Engine.Refresh(gameObject);
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal void ReplaceWith(Transform other)
        {
            var go = gameObject;
            other.Attach(go);
            other._parent = _parent;
            if (_parent is not null) _parent.children[_parent.children.IndexOf(this)] = other;
            other.children = children;
            foreach (var c in children) c._parent = other;
            children = new List<Transform>();
            _parent = null;
            other.m_LocalPosition = m_LocalPosition;
            other.m_LocalScale = m_LocalScale;
            other.m_EulerAngles = m_EulerAngles;
            go.components[go.components.IndexOf(this)] = other;
            go.transform = other;
            other.order = order;
            destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] private Vector2 m_SizeDelta;

        public Vector2 anchoredPosition
        {
            // Simply the x and y of localPosition here; Unity measures anchoredPosition from the
            // anchors using the pivot.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        /// <summary>
        /// Writes sizeDelta directly; in Unity the result equals sizeDelta only when the anchors on
        /// that axis coincide.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) m_SizeDelta.x = size; else m_SizeDelta.y = size;
        }
    }
}

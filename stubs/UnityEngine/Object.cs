// Stand-in for Unity's scene objects: Object, GameObject, Component, Transform, RectTransform,
// Behaviour, MonoBehaviour. The frame loop and the scene rules they rely on are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        internal bool destroyed;
        string _name;

        public virtual string name { get => _name; set => _name = value; }
        public int GetInstanceID() => id;

        /// <summary>As in Unity, a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b) =>
            ((object)a == null || a.destroyed) ? ((object)b == null || b.destroyed) : (object)a == b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);
        /// <summary>Removed at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (obj != null) Engine.toDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) => Engine.Kill(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool active = true;
        /// <summary>Root of a prefab template: never active in the scene.</summary>
        internal bool template;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, null) { }
        internal GameObject(string name, Transform parent, bool active = true, bool template = false)
        {
            this.name = name;
            this.active = active;
            this.template = template;
            // Every object gets a RectTransform in this stub, whereas Unity gives a plain
            // Transform to a GameObject created without UI components.
            transform = new RectTransform();
            transform.go = this;
            comps.Add(transform);
            if (parent == null) { if (!template) Engine.roots.Add(this); }
            else { transform.parentT = parent; parent.children.Add(transform); }
        }

        public bool activeSelf => active;
        public bool activeInHierarchy =>
            active && !destroyed && (transform.parentT == null ? !template : transform.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.Changed(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)Engine.Add(this, typeof(T));
        /// <summary>Adds T when the object has none (scene rule 2).</summary>
        public T GetComponent<T>() => (T)(object)Engine.Get(this, typeof(T), true);
        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();

        /// <summary>Calls the named method on every component; a params object[] method gets arg inside the array.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (var c in comps.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) received |= Engine.Call(b, methodName, new[] { value });
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        /// <summary>The first T here or below; added here when there is none (scene rule 2).</summary>
        public T GetComponentInChildren<T>()
        {
            var c = Engine.All(transform).SelectMany(t => t.go.comps).OfType<T>().FirstOrDefault();
            return c != null ? c : (T)(object)Engine.Get(go, typeof(T), true);
        }
        /// <summary>Components on active objects only, as Unity's default.</summary>
        public T[] GetComponentsInChildren<T>() =>
            Engine.All(transform).Where(t => t.go.activeInHierarchy).SelectMany(t => t.go.comps).OfType<T>().ToArray();
    }

    /// <summary>Positions use a plain parent offset: position = parent position + localPosition.</summary>
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// Rotation is a plain field here that no position uses; in Unity it is the world rotation,
        /// derived from the parent chain and applied to children.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT == null ? value : value - parentT.position;
        }
        /// <summary>
        /// Adds p to the position with no rotation or scale, while Unity's TransformPoint applies
        /// both.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + p;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == parentT) return;
            bool was = go.activeInHierarchy;
            var pos = position;
            if (parentT == null) Engine.roots.Remove(go); else parentT.children.Remove(this);
            parentT = p;
            if (p == null) Engine.roots.Add(go); else p.children.Add(this);
            if (worldPositionStays) position = pos;
            Engine.Changed(go, was);
        }

        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public int GetSiblingIndex() => parentT == null ? Engine.roots.IndexOf(go) : parentT.children.IndexOf(this);

        /// <summary>The named descendant ('/' separated); missing ones are created (scene rule 1).</summary>
        public Transform Find(string path) => Engine.Find(this, path);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        /// <summary>
        /// Copies x and y straight into localPosition with no regard to anchors or pivot, unlike
        /// Unity, which measures from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled != value) { _enabled = value; Engine.Toggled(this); } }
        }
        public bool isActiveAndEnabled => _enabled && !destroyed && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        /// <summary>Runs to the first yield at once; stopped when the object is deactivated or destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation(this, methodName, time, -1));
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation(this, methodName, time, repeatRate));
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
    }

    /// <summary>A running coroutine: a stack of nested iterators and what it waits for.</summary>
    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int readyFrame;
        internal bool done;
    }

    public sealed class WaitForEndOfFrame { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}

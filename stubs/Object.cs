// Stand-in for Unity's API (UnityEngine), not the engine: the scene's objects and components, with
// only the members that the scripts, the example and the tests call.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        internal bool destroyed;
        public HideFlags hideFlags;
        public virtual string name { get; set; }

        // As in Unity, a destroyed object compares equal to null and converts to false.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(b, null)) return !a;
            if (ReferenceEquals(a, null)) return !b;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Destroys at once: OnDisable and OnDestroy run, and a GameObject leaves its parent.</summary>
        public static void Destroy(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) Destroy(child.gameObject);
                foreach (var c in go.components.ToArray()) Destroy(c);
                go.transform.parent = null;
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.enabled && b.awoken) Engine.Send(c, "OnDisable");
                Engine.Send(c, "OnDestroy");
                Engine.components.Remove(c);
            }
            obj.destroyed = true;
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);

        /// <summary>Copies a GameObject and its components, as a child of parent.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject;
            var copy = new GameObject(source.name + "(Clone)");
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.parent = parent;
            // Only components are copied, each field by field. Children of the original are not
            // cloned, unlike Unity, which copies the whole hierarchy.
            foreach (var c in source.components)
                if (!(c is Transform)) copy.Attach((Component)c.MemberwiseClone());
            return copy as T;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        /// <summary>Adds the component and runs its Awake, then its OnEnable, at once.</summary>
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            c.destroyed = false;
            components.Add(c);
            Engine.components.Add(c);
            if (c is Behaviour b)
            {
                b.started = false;
                Engine.Send(c, "Awake");
                b.awoken = true;
                if (b.enabled) Engine.Send(c, "OnEnable");
            }
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault(c => !c.destroyed);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        internal bool awoken, started;
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && !destroyed) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour { }

    public class Camera : Behaviour { }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                // Local position and scale stay as they were, so the world position moves. In
                // Unity, setting parent keeps the world position.
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Matrix4x4 localToWorldMatrix =>
            (parent != null ? parent.localToWorldMatrix : Matrix4x4.identity) * Matrix4x4.TS(localPosition, localScale);
    }
}

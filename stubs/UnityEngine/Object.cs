// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform) over the stand-in World. Written for this project; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// A destroyed object compares equal to null, as in Unity.
        /// </summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x.destroyed;
            bool yNull = ReferenceEquals(y, null) || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Copies a GameObject (or a component's GameObject) with its children and components;
        /// references to objects inside the copy point at the copy's own.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            // Anything other than a GameObject or a Component fails the cast here, while Unity's
            // Instantiate also copies other objects, such as ScriptableObjects.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = World.CopyHierarchy(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                    World.CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            World.Awaken(copy);
            return map[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            // Destruction happens at once in this stub: OnDisable and OnDestroy run and the object
            // compares equal to null before Destroy returns. Unity waits until after the current
            // Update loop.
            if (obj is GameObject)
                World.DestroyObject((GameObject)obj);
            else
                World.DestroyComponent((Component)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in World.objects)
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component component in go.components)
                {
                    // Only components are collected, so FindObjectsOfType<GameObject>() finds
                    // nothing here, unlike Unity, which returns the active GameObjects.
                    if (component is T)
                        found.Add((T)(object)component);
                }
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            World.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Activation runs Awake the first time, then OnEnable; deactivation runs OnDisable.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            World.Refresh(this, wasActive);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T)
                    return (T)(object)component;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the components named by RequireComponent first.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (components.Find(required.m_Type0.IsInstanceOfType) == null)
                    AddComponent(required.m_Type0);
            }
            Component component = (Component)Activator.CreateInstance(type);
            Attach(component);
            World.Awaken(component);
            return component;
        }

        public void SendMessage(string methodName)
        {
            // A message that no behaviour answers is silently dropped in this stub, while Unity's
            // default RequireReceiver option logs an error.
            World.Send(this, methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            World.Send(this, methodName, value);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }
    }

    public class Component : Object
    {
        internal bool awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool started;
        bool _enabled = true;

        /// <summary>
        /// Runs OnEnable or OnDisable on a live, active object.
        /// </summary>
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (awoken && gameObject.activeInHierarchy)
                    World.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Calls the named method after the given seconds of game time.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            World.Invoke(this, methodName, time);
        }
    }

    /// <summary>
    /// Enumerates its children, as Unity's does.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>
        /// The parents' local positions added up; rotation and scale are not applied.
        /// </summary>
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
        }

        public Transform parent
        {
            get { return _parent; }
            set
            {
                bool wasActive = gameObject.activeInHierarchy;
                // Only the parent link changes and localPosition is kept, so the world position
                // moves with the new parent. Assigning Unity's transform.parent keeps the world
                // position and adjusts the local one.
                SetParent(value);
                World.Refresh(gameObject, wasActive);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        internal void SetParent(Transform value)
        {
            if (_parent != null)
                _parent.children.Remove(this);
            _parent = value;
            if (value != null)
                value.children.Add(this);
        }
    }
}

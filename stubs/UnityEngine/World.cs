// Stand-in for the Unity player's loop: the live objects, the scenes and prefabs that the start
// registers, message dispatch by name, Invoke, trigger physics and the frame loop. Written for this
// project; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class World
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static readonly List<Tuple<MonoBehaviour, string, double>> invocations = new List<Tuple<MonoBehaviour, string, double>>();
        static HashSet<Tuple<BoxCollider, BoxCollider>> contacts = new HashSet<Tuple<BoxCollider, BoxCollider>>();
        static bool loading;
        static bool buildingAsset;
        static double fixedTime;
        internal static double now;

        /// <summary>
        /// Set by Application.Quit; the frame loop stops.
        /// </summary>
        public static bool quit { get; internal set; }

        public static string sceneName { get; private set; }

        /// <summary>
        /// The live root objects, in the order they were made.
        /// </summary>
        public static GameObject[] roots
        {
            get { return objects.Where(go => go.transform.parent == null).ToArray(); }
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Builds a prefab asset for Resources.Load: its objects are not live until instantiated.
        /// </summary>
        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            buildingAsset = true;
            try
            {
                prefabs[path] = build();
            }
            finally
            {
                buildingAsset = false;
            }
            return prefabs[path];
        }

        /// <summary>
        /// Drops every object, invocation, prefab and scene, and sets the clock back to zero.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                go.components.ForEach(component => component.destroyed = true);
            }
            objects.Clear();
            scenes.Clear();
            prefabs.Clear();
            invocations.Clear();
            contacts.Clear();
            now = fixedTime = 0;
            quit = false;
            Input.Reset();
            Resources.cache.Clear();
        }

        /// <summary>
        /// Advances the game by the given seconds in frames of 1/60 s.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int frame = (int)Math.Round(seconds / FrameTime); frame > 0 && !quit; frame--)
                Frame();
        }

        /// <summary>
        /// Start for new behaviours, FixedUpdate and triggers at each fixed step, Update, then the
        /// invocations that are due.
        /// </summary>
        public static void Frame()
        {
            Input.BeginFrame();
            now += FrameTime;
            // Every frame counts as exactly 1/60 s of game time, whatever the real time taken,
            // while Unity's deltaTime measures the real length of the frame.
            Time.deltaTime = FrameTime;
            foreach (Behaviour behaviour in LiveBehaviours())
            {
                if (!behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            for (fixedTime += FrameTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                Broadcast("FixedUpdate");
                StepPhysics();
            }
            Broadcast("Update");
            var due = invocations.Where(call => call.Item3 <= now + 1e-6).ToList();
            invocations.RemoveAll(due.Contains);
            foreach (var call in due.OrderBy(call => call.Item3))
            {
                if (call.Item1 != null)
                    Call(call.Item1, call.Item2);
            }
        }

        internal static void LoadScene(string name)
        {
            foreach (GameObject go in roots)
            {
                if (!go.dontDestroyOnLoad)
                    Object.Destroy(go);
            }
            sceneName = name;
            int first = objects.Count;
            loading = true;
            try
            {
                // A name never registered throws KeyNotFoundException here, after the old objects
                // are already destroyed, whereas Unity logs an error for a scene that is not in
                // the build.
                scenes[name]();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in objects.GetRange(first, objects.Count - first))
            {
                if (go.transform.parent == null)
                    Awaken(go);
            }
        }

        internal static void Add(GameObject go)
        {
            if (buildingAsset)
                go.isAsset = true;
            else
                objects.Add(go);
        }

        internal static void Invoke(MonoBehaviour target, string methodName, float time)
        {
            invocations.Add(Tuple.Create(target, methodName, now + time));
        }

        /// <summary>
        /// Awake (once) and OnEnable for an object that is now live and active, and its children.
        /// </summary>
        internal static void Awaken(GameObject go)
        {
            if (loading || go.isAsset || !go.activeInHierarchy)
                return;
            foreach (Component component in go.components.ToArray())
                Awaken(component);
            foreach (Transform child in go.transform.children.ToArray())
                Awaken(child.gameObject);
        }

        internal static void Awaken(Component component)
        {
            GameObject go = component.gameObject;
            if (loading || go.isAsset || !go.activeInHierarchy || component.destroyed)
                return;
            if (!component.awoken)
            {
                component.awoken = true;
                Call(component, "Awake");
            }
            if (component is Behaviour && ((Behaviour)component).enabled)
                Call(component, "OnEnable");
        }

        internal static void Refresh(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive)
                Awaken(go);
            else if (wasActive && !isActive)
                Disable(go);
        }

        static void Disable(GameObject go)
        {
            if (loading || go.isAsset)
                return;
            foreach (Component component in go.components.ToArray())
            {
                if (component.awoken && component is Behaviour && ((Behaviour)component).enabled)
                    Call(component, "OnDisable");
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    Disable(child.gameObject);
            }
        }

        internal static void DestroyObject(GameObject go)
        {
            if (go.activeInHierarchy)
                Disable(go);
            go.transform.SetParent(null);
            DestroyTree(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component component in go.components.ToArray())
            {
                if (component.awoken)
                    Call(component, "OnDestroy");
                component.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static void DestroyComponent(Component component)
        {
            if (component.awoken && component.gameObject.activeInHierarchy && component is Behaviour && ((Behaviour)component).enabled)
                Call(component, "OnDisable");
            if (component.awoken)
                Call(component, "OnDestroy");
            component.destroyed = true;
            component.gameObject.components.Remove(component);
        }

        internal static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components)
            {
                if (component is Transform)
                    continue;
                Component newComponent = (Component)Activator.CreateInstance(component.GetType());
                copy.Attach(newComponent);
                map[component] = newComponent;
            }
            foreach (Transform child in source.transform.children)
                CopyHierarchy(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        /// <summary>
        /// Copies the fields that the component's own classes declare, and enabled.
        /// </summary>
        internal static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            // Every instance field of the component's own classes is copied, private and
            // non-serialized ones included, as are events and dictionaries. Unity's Instantiate
            // copies only serialized fields, so those others keep their initial values in a Unity
            // clone.
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                CopyDeclaredFields(type, source, copy, map);
            if (source is Behaviour)
                ((Behaviour)copy).enabled = ((Behaviour)source).enabled;
        }

        static void CopyDeclaredFields(Type type, object source, object copy, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                field.SetValue(copy, CopyValue(field.GetValue(source), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            Object copy;
            if (value is Object)
                return map.TryGetValue((Object)value, out copy) ? copy : value;
            Delegate callback = value as Delegate;
            if (callback != null)
            {
                // A delegate whose target lies inside the copied hierarchy is rebound to the copy,
                // so copied callbacks call into the clone. Unity does not serialize delegates, so
                // a Unity clone keeps no subscriptions at all.
                return callback.Target is Object && map.TryGetValue((Object)callback.Target, out copy)
                    ? Delegate.CreateDelegate(callback.GetType(), copy, callback.Method)
                    : callback;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                    list.Add(CopyValue(item, map));
                return list;
            }
            if (value != null && value.GetType().IsDefined(typeof(SerializableAttribute), false) && !value.GetType().FullName.StartsWith("System."))
            {
                object clone = RuntimeHelpers.GetUninitializedObject(value.GetType());
                CopyDeclaredFields(value.GetType(), value, clone, map);
                return clone;
            }
            return value;
        }

        /// <summary>
        /// Sends a message to the enabled behaviours of an active object.
        /// </summary>
        internal static void Send(GameObject go, string methodName, params object[] args)
        {
            if (go.isAsset || !go.activeInHierarchy)
                return;
            foreach (Component component in go.components.ToArray())
            {
                if (component is Behaviour && ((Behaviour)component).enabled && !component.destroyed)
                    Call(component, methodName, args);
            }
        }

        /// <summary>
        /// Calls the method of that name on the most derived class that declares it, private ones
        /// of base classes included; an exception is logged, as Unity does.
        /// </summary>
        internal static void Call(Component component, string methodName, params object[] args)
        {
            MethodInfo method = FindMethod(component.GetType(), methodName, args.Length);
            if (method == null)
                return;
            try
            {
                // The return value is discarded, so a Start, or any other message, written as an
                // IEnumerator only builds the iterator and never runs its body, whereas Unity runs
                // it as a coroutine.
                method.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo FindMethod(Type componentType, string methodName, int argCount)
        {
            string key = componentType.FullName + "." + methodName + "/" + argCount;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
                return found;
            for (Type type = componentType; type != null && found == null; type = type.BaseType)
            {
                found = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(method => method.Name == methodName && method.GetParameters().Length == argCount);
            }
            methods[key] = found;
            return found;
        }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> behaviours = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
                behaviours.AddRange(go.components.OfType<Behaviour>());
            return behaviours;
        }

        static void Broadcast(string methodName)
        {
            foreach (Behaviour behaviour in LiveBehaviours())
            {
                if (behaviour.started && !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                    Call(behaviour, methodName);
            }
        }

        /// <summary>
        /// Two box colliders, one of them a trigger, that begin to overlap both get OnTriggerEnter.
        /// </summary>
        static void StepPhysics()
        {
            List<BoxCollider> colliders = new List<BoxCollider>();
            foreach (GameObject go in objects)
            {
                if (go.activeInHierarchy)
                    colliders.AddRange(go.components.OfType<BoxCollider>());
            }
            var overlapping = new HashSet<Tuple<BoxCollider, BoxCollider>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    // No Rigidbody is required here: any two active box colliders, one of them a
                    // trigger, count. Unity sends trigger messages only when at least one of the
                    // pair has a Rigidbody.
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && colliders[i].Overlaps(colliders[j]))
                        overlapping.Add(Tuple.Create(colliders[i], colliders[j]));
                }
            }
            // Only pairs that are new since the last step are reported, and no OnTriggerStay or
            // OnTriggerExit is ever sent, unlike Unity, which sends both.
            var entered = overlapping.Where(pair => !contacts.Contains(pair)).ToList();
            contacts = overlapping;
            foreach (var pair in entered)
            {
                if (!pair.Item1.gameObject.activeInHierarchy || !pair.Item2.gameObject.activeInHierarchy)
                    continue;
                // Send skips disabled behaviours, while Unity also delivers trigger messages to
                // disabled MonoBehaviours.
                Send(pair.Item1.gameObject, "OnTriggerEnter", pair.Item2);
                Send(pair.Item2.gameObject, "OnTriggerEnter", pair.Item1);
            }
        }
    }
}

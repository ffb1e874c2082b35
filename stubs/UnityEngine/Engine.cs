// Stand-in for the Unity engine's player loop: builds and clears the scene, runs one frame at a time
// on simulated time (FixedUpdate, physics, Update, coroutines, InvokeRepeating, tweens, LateUpdate,
// OnGUI, end of frame, destroys) and sends messages by name. The player (Main) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal object wait;
        internal int readyFrame;
        internal double readyTime;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public static class Engine
    {
        /// <summary>
        /// Every frame has this same length and runs exactly one FixedUpdate pass. In Unity, frames
        /// vary in length and a frame may run none, one or several FixedUpdate calls.
        /// </summary>
        public const float frameStep = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Repeat> repeats = new List<Repeat>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int suspended;

        /// <summary>Raised when the scene is cleared, so the stand-ins drop their own state with it.</summary>
        public static event Action SceneCleared;

        class Repeat
        {
            public MonoBehaviour owner;
            public string method;
            public double next;
            public float rate;
        }

        /// <summary>Clears the scene; what is built until EndScene wakes together, as a loaded scene.</summary>
        public static void BeginScene()
        {
            // Scripts run in the invariant culture, as on the engine's runtime ("{0:n0}" gives "1,250");
            // the UI culture stays the device's language.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Clear();
            suspended++;
        }

        public static void EndScene()
        {
            suspended--;
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null)
                    ActivationChanged(go, true);
        }

        /// <summary>Destroys every object, with OnDisable and OnDestroy, and starts time again.</summary>
        public static void Clear()
        {
            pendingDestroy.AddRange(objects.Where(go => go.transform.parent == null));
            ProcessDestroys();
            objects.Clear();
            coroutines.Clear();
            repeats.Clear();
            Time.Reset();
            Input.Reset();
            if (SceneCleared != null)
                SceneCleared();
        }

        public static void Quit() { Broadcast("OnApplicationQuit"); }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / frameStep);
            for (int i = 0; i < frames; i++)
                Step();
        }

        public static void Step()
        {
            Time.Advance(frameStep);
            RunStarts();
            Broadcast("FixedUpdate");
            Physics2D.Simulate(frameStep);
            PhotonNetwork.Dispatch();
            RunStarts();
            Broadcast("Update");
            RunCoroutines(false);
            RunRepeats();
            DG.Tweening.DOTween.Step(frameStep);
            Broadcast("LateUpdate");
            GUILayout.BeginPass();
            Broadcast("OnGUI");
            GUILayout.EndPass();
            RunCoroutines(true);
            ProcessDestroys();
            Input.EndFrame();
        }

        internal static void Attach(GameObject go, Component component)
        {
            component.mGameObject = go;
            go.components.Add(component);
        }

        internal static bool IsLive(GameObject go)
        {
            if (go.mDestroyed)
                return false;
            Transform t = go.transform;
            while (t.parent != null)
                t = t.parent;
            return !t.gameObject.asset;
        }

        static bool Running(GameObject go) { return suspended == 0 && IsLive(go) && go.activeInHierarchy; }

        /// <summary>After AddComponent: Awake and OnEnable at once when the object runs.</summary>
        internal static void Woken(Component component)
        {
            if (Running(component.gameObject))
                Wake(component);
        }

        static void Wake(Component component)
        {
            component.awoken = true;
            Send(component, "Awake");
            Behaviour behaviour = component as Behaviour;
            if (behaviour != null && behaviour.enabled && !component.mDestroyed && component.gameObject.activeInHierarchy)
                Send(component, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (suspended > 0 || !IsLive(go))
                return;
            foreach (Component component in go.components.ToArray())
            {
                if (active && !component.awoken)
                    Wake(component);
                else if (component.awoken && component is Behaviour && ((Behaviour)component).enabled)
                    Send(component, active ? "OnEnable" : "OnDisable");
                if (!active && component is MonoBehaviour)
                    StopCoroutines((MonoBehaviour)component, null);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    ActivationChanged(child.gameObject, active);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo found;
            if (!methods.TryGetValue(key, out found))
            {
                for (Type t = type; found == null && t != null && t != typeof(Component); t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                methods[key] = found;
            }
            return found;
        }

        /// <summary>Calls a message on one component; an exception is logged, as the engine does.</summary>
        internal static void Send(Component component, string message, object value = null)
        {
            MethodInfo method = FindMethod(component.GetType(), message);
            if (method == null)
                return;
            try
            {
                method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Sends a message to every enabled component of every active object (disabled ones too
        /// when asked, as SendMessage does).</summary>
        public static void Broadcast(string message, object value = null, bool includeDisabled = false)
        {
            foreach (Component component in LiveComponents())
                if (component.awoken && (includeDisabled || !(component is Behaviour) || ((Behaviour)component).enabled) && !component.mDestroyed)
                    Send(component, message, value);
        }

        static IEnumerable<Component> LiveComponents()
        {
            return objects.ToArray().Where(go => IsLive(go) && go.activeInHierarchy)
                .SelectMany(go => go.components.ToArray());
        }

        internal static IEnumerable<Component> Find(Type type)
        {
            return LiveComponents().Where(c => !c.mDestroyed && type.IsInstanceOfType(c));
        }

        static void RunStarts()
        {
            foreach (Component component in LiveComponents())
            {
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && behaviour.awoken && behaviour.enabled && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine, name = name };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        static void Advance(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                coroutine.done = true;
                Debug.LogException(e);
                return;
            }
            coroutine.wait = coroutine.routine.Current;
            coroutine.readyFrame = Time.frameCount + 1;
            WaitForSeconds seconds = coroutine.wait as WaitForSeconds;
            if (seconds != null)
                coroutine.readyTime = Time.now + seconds.seconds - 1e-6;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.done)
                    continue;
                if (!coroutine.owner)
                {
                    coroutine.done = true;
                    continue;
                }
                bool ready;
                if (coroutine.wait is WaitForEndOfFrame)
                    ready = endOfFrame;
                else if (endOfFrame)
                    ready = false;
                else if (coroutine.wait is Coroutine)
                    ready = ((Coroutine)coroutine.wait).done;
                else
                    ready = Time.frameCount >= coroutine.readyFrame && (!(coroutine.wait is WaitForSeconds) || Time.now >= coroutine.readyTime);
                if (ready)
                    Advance(coroutine);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine coroutine in coroutines)
                if (coroutine.owner == owner && (name == null || coroutine.name == name))
                    coroutine.done = true;
        }

        internal static void InvokeRepeating(MonoBehaviour owner, string method, float time, float rate)
        {
            repeats.Add(new Repeat { owner = owner, method = method, next = Time.now + time, rate = rate });
        }

        static void RunRepeats()
        {
            repeats.RemoveAll(r => !r.owner);
            foreach (Repeat repeat in repeats.ToArray())
            {
                if (Time.now + 1e-6 < repeat.next)
                    continue;
                repeat.next += Math.Max(repeat.rate, frameStep);
                Send(repeat.owner, repeat.method);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj && !pendingDestroy.Contains(obj))
                pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj.mDestroyed)
                    continue;
                GameObject go = obj as GameObject;
                Component component = obj as Component;
                if (go != null)
                {
                    // Every component still finds the others while it hears OnDisable and OnDestroy.
                    Component[] tree = go.GetComponentsInChildrenAll();
                    Retire(tree);
                    foreach (Component retired in tree)
                    {
                        retired.mDestroyed = true;
                        retired.gameObject.mDestroyed = true;
                        objects.Remove(retired.gameObject);
                    }
                    if (go.transform.parent != null)
                        go.transform.parent.children.Remove(go.transform);
                }
                else if (component != null && !(component is Transform))
                {
                    Retire(new[] { component });
                    component.mDestroyed = true;
                    component.gameObject.components.Remove(component);
                }
                else if (component == null)
                    obj.mDestroyed = true;
            }
        }

        static void Retire(Component[] components)
        {
            Component[] live = components.Where(c => c.awoken && IsLive(c.gameObject)).ToArray();
            foreach (Component component in live)
                if (component is Behaviour && ((Behaviour)component).enabled && component.gameObject.activeInHierarchy)
                    Send(component, "OnDisable");
            foreach (Component component in live)
                Send(component, "OnDestroy");
        }

        /// <summary>Clones the object's tree with its components' serialized fields; references inside the
        /// tree point at the clones. The clone wakes when it runs.</summary>
        internal static T Instantiate<T>(T original, Vector3? position = null, Quaternion? rotation = null) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root;
            suspended++;
            try
            {
                root = CloneTree(source, null, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component)
                        CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            finally
            {
                suspended--;
            }
            root.name = source.name + "(Clone)";
            if (position.HasValue)
                root.transform.position = position.Value;
            if (rotation.HasValue)
                root.transform.rotation = rotation.Value;
            if (root.activeSelf)
                ActivationChanged(root, true);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActive(source.activeSelf);
            go.transform.SetParent(parent, false);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                Component clone = (Component)Activator.CreateInstance(component.GetType());
                Attach(go, clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute)) || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType))
                        continue;
                    if (field.IsPublic || field.GetCustomAttribute<SerializeField>() != null)
                        field.SetValue(target, Remap(field.GetValue(source), map));
                }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            Object clone;
            if (!ReferenceEquals(obj, null))
                return map.TryGetValue(obj, out clone) ? clone : obj;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, such as an instance of a serializable plain class, is shared
            // here by the original and the clone. Unity's serialization gives the clone its own
            // copy.
            return value;
        }
    }
}

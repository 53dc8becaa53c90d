// Stand-in for the Unity engine's object model and player loop, not the engine itself: game objects,
// components, scene loading, Awake/Start/Update, coroutines, Invoke and Destroy, as the game's
// scripts rely on them. EngineHost holds the few hooks that the host example and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// Only a GameObject can be copied here, and a component throws on the cast. Unity's
        /// Instantiate copies any Object, and for a component it returns the component on a copy of
        /// its object.
        /// </summary>
        public static Object Instantiate(Object original) => EngineHost.Clone((GameObject)original);

        /// <summary>
        /// Only GameObjects are accepted, unlike Unity, where Destroy also removes a single
        /// component. Here the object and its children are marked and go at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => EngineHost.MarkDying((GameObject)obj);

        /// <summary>
        /// A component throws here, while Unity keeps the component's object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).persistent = true;

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        /// <summary>
        /// Only components are searched, so typeof(GameObject) or typeof(Transform) finds nothing
        /// here, unlike Unity.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type) {
            return EngineHost.objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components).Where(type.IsInstanceOfType).ToArray();
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) {
            bool aGone = a is null || a.destroyed, bGone = b is null || b.destroyed;
            return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, persistent, dying;

        public GameObject(string name, params Type[] components) {
            this.name = name;
            transform = new Transform { gameObject = this };
            EngineHost.objects.Add(this);
            foreach (Type type in components) {
                AddComponent(type);
            }
        }

        public Transform transform { get; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        /// <summary>
        /// The Transform is not in the component list, so GetComponent&lt;Transform&gt;() gives
        /// null here, unlike Unity.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) {
            Component component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            if (!EngineHost.loading && activeInHierarchy) {
                EngineHost.Awake(component);
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        internal Component Copy() {
            // MemberwiseClone copies every field, private ones included, and leaves arrays and
            // lists shared with the original. Unity's Instantiate copies only serialized fields
            // and gives the copy its own arrays.
            Component copy = (Component)MemberwiseClone();
            if (copy is Behaviour behaviour) {
                behaviour.awoken = behaviour.started = false;
            }
            return copy;
        }
    }

    /// <summary>
    /// Positions are kept in the parent's space only: nothing here renders, so no world space is needed.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition, localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public Transform parent {
            get => parentTransform;
            set {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public void Rotate(Vector3 eulers) => localEulerAngles += eulers;
    }

    public class Behaviour : Component
    {
        internal bool awoken, started;
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

        public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, EngineHost.time + time));
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }

        public static void LoadLevel(int index) => EngineHost.pendingLevel = index;

        public static void LoadLevel(string name) => LoadLevel(EngineHost.Scenes.FindIndex(s => s.name == name));
    }

    /// <summary>
    /// The world: every live object in creation order, the running coroutines and invokes, and the frame loop.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>The build settings: index, scene name and the method that lays the scene out.</summary>
        public static readonly List<(string name, Action layOut)> Scenes = new List<(string, Action)>();
        public static float FrameTime = 1 / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loading;
        internal static double time;
        internal static int pendingLevel = -1;
        private static long frame;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public long frame;
            public double due;
        }

        /// <summary>Keeps a template out of the scene: it gets no Awake, Start or Update and is never found.</summary>
        public static void MarkPrefab(GameObject prefab) {
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform.children) {
                MarkPrefab(child.gameObject);
            }
        }

        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / FrameTime - 0.001));

        public static void RunFrames(int count) {
            for (int i = 0; i < count; i++) {
                Frame();
            }
        }

        /// <summary>Destroys every object, persistent ones too, and stops all coroutines and invokes.</summary>
        public static void Reset() {
            objects.ForEach(MarkDying);
            RemoveDying();
            routines.Clear();
            invokes.Clear();
            pendingLevel = -1;
            time = 0;
            frame = 0;
        }

        private static void Frame() {
            frame++;
            time += FrameTime;
            Time.deltaTime = FrameTime;
            List<Behaviour> live = objects.SelectMany(o => o.components).OfType<Behaviour>().ToList();
            foreach (Behaviour behaviour in live) {
                if (!behaviour.started && Runs(behaviour)) {
                    Awake(behaviour);
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (Behaviour behaviour in live) {
                if (behaviour.started && Runs(behaviour)) {
                    Call(behaviour, "Update");
                }
            }
            foreach (Routine routine in routines.ToList()) {
                GameObject owner = routine.owner.gameObject;
                if (owner.dying || !owner.activeInHierarchy) {
                    routines.Remove(routine);
                }
                else if (routine.frame < frame && time >= routine.due - 1e-6
                         && !(routine.body.Current is WWW www && !www.isDone) && !Step(routine)) {
                    routines.Remove(routine);
                }
            }
            foreach (var call in invokes.Where(c => c.due <= time + 1e-6).ToList()) {
                invokes.Remove(call);
                if (!call.owner.gameObject.dying) {
                    Call(call.owner, call.method);
                }
            }
            RemoveDying();
            if (pendingLevel >= 0) {
                LoadLevel();
            }
        }

        private static bool Runs(Behaviour behaviour) {
            return behaviour.enabled && !behaviour.gameObject.dying && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>Every root object not kept by DontDestroyOnLoad goes, then the scene is laid out and woken.</summary>
        private static void LoadLevel() {
            int index = pendingLevel;
            pendingLevel = -1;
            objects.Where(o => o.transform.parent is null && !o.persistent).ToList().ForEach(MarkDying);
            RemoveDying();
            Application.loadedLevelName = Scenes[index].name;
            int first = objects.Count;
            loading = true;
            Scenes[index].layOut();
            loading = false;
            AwakeFrom(first);
        }

        private static void AwakeFrom(int first) {
            foreach (GameObject go in objects.Skip(first).ToList()) {
                foreach (Component component in go.components.ToList()) {
                    if (go.activeInHierarchy) {
                        Awake(component);
                    }
                }
            }
        }

        internal static void Awake(Component component) {
            if (component is Behaviour behaviour && !behaviour.awoken) {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
        }

        private static void Call(Component target, string method) {
            if (!methods.TryGetValue((target.GetType(), method), out MethodInfo info)) {
                // Only parameterless methods are found, and their return value is dropped. A Start
                // written as an IEnumerator therefore never runs its body here, while Unity runs
                // such a Start as a coroutine.
                info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                methods[(target.GetType(), method)] = info;
            }
            info?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) {
            Routine routine = new Routine { owner = owner, body = body };
            if (Step(routine)) {
                routines.Add(routine);
            }
        }

        /// <summary>Runs a coroutine to its next yield and notes when it may go on.</summary>
        private static bool Step(Routine routine) {
            if (!routine.body.MoveNext()) {
                return false;
            }
            routine.frame = frame;
            routine.due = routine.body.Current is WaitForSeconds wait ? time + wait.seconds : 0;
            return true;
        }

        internal static void MarkDying(GameObject go) {
            go.dying = true;
            foreach (Transform child in go.transform.children) {
                MarkDying(child.gameObject);
            }
        }

        private static void RemoveDying() {
            foreach (GameObject go in objects.Where(o => o.dying)) {
                go.destroyed = go.transform.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            objects.RemoveAll(o => o.dying);
        }

        /// <summary>
        /// Copies the object with its children and components; fields that referred inside the
        /// original point at the matching parts of the copy.
        /// </summary>
        internal static GameObject Clone(GameObject original) {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            int first = objects.Count;
            GameObject copy = CloneTree(original, copies);
            foreach (Component component in copies.Values.OfType<Component>()) {
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType) {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (field.GetValue(component) is Object value && copies.TryGetValue(value, out Object inside)) {
                            field.SetValue(component, inside);
                        }
                    }
                }
            }
            if (!loading) {
                AwakeFrom(first);
            }
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> copies) {
            GameObject copy = new GameObject(original.name) { active = original.active };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            // Rotation is not copied, so a copy starts with zero localEulerAngles, unlike Unity's
            // Instantiate.
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components) {
                Component clone = component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
                copies[component] = clone;
            }
            foreach (Transform child in original.transform.children) {
                CloneTree(child.gameObject, copies).transform.parent = copy.transform;
            }
            return copy;
        }
    }
}

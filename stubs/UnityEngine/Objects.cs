// Stand-in for the Unity engine (UnityEngine): the scene's objects, components and player loop,
// with only the members that src/ and example/ call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) {
            return o != null && !o.destroyed;
        }

        internal Object Clone() {
            return (Object)MemberwiseClone();
        }

        /// <summary>
        /// Makes an active scene copy with its children; references to parts of the original point
        /// at the copy's own parts. Awake and OnEnable run at once.
        /// </summary>
        public static GameObject Instantiate(GameObject original) {
            Dictionary<Object, Object> parts = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(null, parts);
            // Every field of each copied component is cloned, private ones included, and any field
            // that points at part of the original is redirected to the copy. Unity copies only
            // serialized fields.
            foreach (Component component in parts.Values.OfType<Component>())
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(component) is Object part && parts.TryGetValue(part, out Object own))
                            field.SetValue(component, own);
            if (copy.activeSelf) copy.Notify(true);
            return copy;
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(GameObject obj) {
            PlayerLoop.doomed.Add(obj);
        }
    }

    public class GameObject : Object {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        readonly bool prefab;

        /// <summary>
        /// A prefab and its children are not in the scene: no calls, no physics, not found.
        /// </summary>
        public GameObject(string name, bool prefab = false) {
            this.name = name;
            this.prefab = prefab;
            transform = AddComponent<Transform>();
            PlayerLoop.objects.Add(this);
        }

        internal bool inScene => !destroyed && (transform.parent ? transform.parent.gameObject.inScene : !prefab);

        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour && inScene && activeInHierarchy)
                behaviour.Enable(true);
            return component;
        }

        public void SetActive(bool value) {
            if (activeSelf == value)
                return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (inScene && was != activeInHierarchy)
                Notify(value);
        }

        /// <summary>
        /// Calls OnEnable or OnDisable down the part of the hierarchy whose state changed.
        /// </summary>
        internal void Notify(bool enabled) {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
                behaviour.Enable(enabled);
            foreach (Transform child in transform.children.ToList())
                if (child.gameObject.activeSelf)
                    child.gameObject.Notify(enabled);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) {
            // An undefined tag gives an empty array in this stub, unlike Unity, which throws.
            return PlayerLoop.objects.Where(o => o.tag == tag && o.inScene && o.activeInHierarchy).ToArray();
        }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> parts) {
            GameObject copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            parts[this] = copy;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.eulerAngles = transform.eulerAngles;
            foreach (Component component in components.Where(c => !(c is Transform))) {
                Component own = (Component)component.Clone();
                copy.components.Add(own);
                parts[component] = own;
            }
            foreach (Transform child in transform.children)
                child.gameObject.Copy(copy.transform, parts);
            return copy;
        }

        /// <summary>
        /// Marks the object and its children as gone without calling OnDisable or OnDestroy, which
        /// Unity calls on a destroyed object's scripts.
        /// </summary>
        internal void Remove() {
            destroyed = true;
            PlayerLoop.objects.Remove(this);
            foreach (Component component in components)
                component.destroyed = true;
            foreach (Transform child in transform.children)
                child.gameObject.Remove();
        }
    }

    public class Component : Object {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }
    }

    /// <summary>
    /// Position follows the parent's position and scale; rotation is only kept.
    /// </summary>
    public class Transform : Component {
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localScale = Vector3.one, eulerAngles;

        public Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale;

        public Vector3 position {
            get { return parent ? parent.position + Vector3.Scale(parent.lossyScale, localPosition) : localPosition; }
            set {
                Vector3 scale = parent ? parent.lossyScale : Vector3.one, offset = value - (parent ? parent.position : Vector3.zero);
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public Transform Find(string name) {
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) {
            return children[index];
        }

        public void SetParent(Transform newParent) {
            Vector3 kept = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = kept;
        }
    }

    /// <summary>
    /// Messages are found by name, private or public.
    /// </summary>
    public class MonoBehaviour : Component {
        bool awake;
        internal bool started;

        internal bool live => gameObject.activeInHierarchy && gameObject.inScene;

        internal void Call(string message, params object[] args) {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
        }

        internal void Enable(bool enabled) {
            if (enabled && !awake) {
                awake = true;
                Call("Awake");
            }
            Call(enabled ? "OnEnable" : "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new Coroutine(this, routine);
            coroutine.Advance();
            return coroutine;
        }

        public static void print(object message) {
            Console.WriteLine(message);
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Runs to each yield, then waits the yielded seconds of game time; it stops with its object.
    /// </summary>
    public class Coroutine {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Advance() {
            running.Remove(this);
            if (routine.MoveNext()) {
                // Any yielded value other than WaitForSeconds, a Coroutine included, resumes on
                // the next frame here. Unity instead waits for a yielded coroutine to finish.
                resumeTime = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
                running.Add(this);
            }
        }
    }

    /// <summary>
    /// The host's side: the scene's objects and the frames that run them.
    /// </summary>
    public static class PlayerLoop {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();

        public static bool running => !Application.quit;

        /// <summary>
        /// Drops the previous scene's objects, coroutines and tweens before a scene is built.
        /// </summary>
        public static void NewScene() {
            objects.Clear();
            doomed.Clear();
            Coroutine.running.Clear();
            DOTween.Clear();
            Application.quit = false;
        }

        static List<MonoBehaviour> behaviours => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static void Send(string message) {
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour.live)
                    behaviour.Call(message);
        }

        /// <summary>
        /// One frame: Start, FixedUpdate, physics, Update, coroutines, tweens, then the frame's
        /// Destroy calls. Returns false once the game has quit.
        /// </summary>
        public static bool Frame() {
            if (!running)
                return false;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour behaviour in behaviours)
                if (!behaviour.started && behaviour.live) {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
            Send("FixedUpdate");
            Rigidbody2D.Simulate(Time.deltaTime);
            Send("Update");
            foreach (Coroutine coroutine in Coroutine.running.ToList())
                if (!coroutine.owner.live)
                    Coroutine.running.Remove(coroutine);
                else if (Time.time >= coroutine.resumeTime)
                    coroutine.Advance();
            DOTween.Update(Time.deltaTime);
            foreach (GameObject gameObject in doomed)
                gameObject.Remove();
            doomed.Clear();
            Input.EndFrame();
            return running;
        }
    }
}

namespace UnityEngine.UI { }

namespace UnityEngine.SocialPlatforms.Impl { }

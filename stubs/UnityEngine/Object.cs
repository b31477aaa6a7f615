// Stand-in for the Unity engine, not the engine itself: objects, components, scripts and the frame loop,
// with only what the game's scripts and the host program call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Copies the object with its children and components; references into the copied hierarchy point at the copies.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(original, null, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (GameObject o in map.Keys.OfType<GameObject>().ToArray())
                foreach (Component c in o.components.Where(c => c is not Transform))
                {
                    var k = (Component)((Object)c).MemberwiseClone();
                    if (k is MonoBehaviour b)
                        (b.routines, b.started) = (new List<IEnumerator>(), false);
                    map[c] = k;
                    ((GameObject)map[o]).components.Add(k);
                }
            foreach (Component k in map.Values.OfType<Component>())
                for (var t = k.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(k) is object v && map.TryGetValue(v, out object m))
                            f.SetValue(k, m);
            Awake(map.Values.OfType<GameObject>());
            return copy;
        }

        static GameObject CopyTree(GameObject o, Transform parent, Dictionary<object, object> map)
        {
            var c = new GameObject(o.name) { tag = o.tag };
            c.SetActive(o.activeSelf);
            c.transform.parent = parent;
            c.transform.position = o.transform.position;
            c.transform.rotation = o.transform.rotation;
            map[o] = c;
            map[o.transform] = c.transform;
            foreach (Transform t in o.transform)
                CopyTree(t.gameObject, c.transform, map);
            return c;
        }

        /// <summary>
        /// Destruction here is immediate and calls no OnDestroy, unlike Unity, which waits until
        /// the end of the current frame.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            foreach (Transform child in obj.transform.children.ToArray())
                Destroy(child.gameObject);
            obj.destroyed = true;
            GameObject.all.Remove(obj);
        }

        public static void DontDestroyOnLoad(GameObject target) => target.own_scene = new Scene("DontDestroyOnLoad", -1);

        /// <summary>
        /// Awake here reaches inactive objects too, unlike Unity, which calls it only once an
        /// object is active.
        /// </summary>
        internal static void Awake(IEnumerable<GameObject> objects)
        {
            foreach (GameObject o in objects.ToArray())
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
                    if (!o.destroyed)
                        Call(b, "Awake");
        }

        // Calls a script's method by name, private or not, as the engine calls its messages.
        internal static void Call(object target, string method, object value = null)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        // A null scene name marks an asset such as a prefab, which belongs to no loaded scene.
        internal Scene own_scene = SceneManager.active;
        internal bool destroyed;
        bool active = true;
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public Scene scene => transform.parent != null ? transform.parent.gameObject.scene : own_scene;
        public bool activeSelf => active;
        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag; unlike Unity, no OnEnable or OnDisable is called.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A message no script handles is skipped silently here, unlike Unity, whose default
        /// options log an error.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
                Call(b, methodName, value);
        }

        /// <summary>
        /// An unknown tag gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            all.Where(o => o.tag == tag && o.activeInHierarchy && o.scene.name != null).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 position;
        public Quaternion rotation;
        Transform parent_transform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parent_transform;
            set
            {
                parent_transform?.children.Remove(this);
                parent_transform = value;
                value?.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal List<IEnumerator> routines = new List<IEnumerator>();
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add(routine);
        }

        public void StopAllCoroutines() => routines.Clear();

        internal void Step()
        {
            foreach (IEnumerator r in routines.ToArray())
                if (!gameObject.destroyed && routines.Contains(r) && (r.Current is not WaitForSeconds w || w.Done) && !r.MoveNext())
                    routines.Remove(r);
        }
    }

    // The host's side of the engine: one frame of the loop.
    public static class Engine
    {
        public const float frame_time = 0.05f;

        public static void Frame()
        {
            Time.realtimeSinceStartup += frame_time;
            Time.time += frame_time * Time.timeScale;
            MonoBehaviour[] running = Running();
            foreach (MonoBehaviour b in running)
                if (!b.started && !b.gameObject.destroyed)
                {
                    b.started = true;
                    Object.Call(b, "Start");
                }
            foreach (MonoBehaviour b in running)
                if (!b.gameObject.destroyed)
                    Object.Call(b, "Update");
            foreach (MonoBehaviour b in Running())
                b.Step();
        }

        static MonoBehaviour[] Running() => GameObject.all.Where(o => o.scene.name != null && o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
    }
}

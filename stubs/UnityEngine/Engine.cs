// Stand-in for the Unity engine (not Unity's code): the player loop, scenes, copies, coroutines, time and
// input. Engine is the host-facing part: the host registers scenes and assets, sets keys and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Host-facing: what Unity's player does around the scripts.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static AsyncOperation pendingLoad;
        private static int frame;

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
            public double wakeAt;
        }

        public static string SceneName { get; private set; }
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && Input.held.Add(key)) Input.pressed.Add(key);
            if (!down && Input.held.Remove(key)) Input.released.Add(key);
        }

        /// <summary>
        /// Components of type T on the active objects of the scene, in creation order.
        /// </summary>
        public static List<T> Active<T>()
        {
            var found = new List<T>();
            foreach (var go in objects)
            {
                if (!go.activeInHierarchy || !go.inScene) continue;
                foreach (var component in go.components)
                {
                    if (component is T match) found.Add(match);
                }
            }

            return found;
        }

        public static void Frame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.now += deltaTime;
            foreach (var body in Active<Rigidbody2D>())
            {
                // Bodies only move by velocity times the frame time, before any Update; unlike
                // Unity's 2D physics there is no gravity, drag or collision.
                body.position += body.velocity * deltaTime;
            }

            foreach (var behaviour in Active<Behaviour>())
            {
                if (!behaviour.started && Live(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }

            foreach (var behaviour in Active<Behaviour>())
            {
                if (behaviour.started && Live(behaviour)) Call(behaviour, "Update");
            }

            foreach (var routine in routines.ToArray())
            {
                // A routine ends only when its owner is destroyed; Unity also stops it when the
                // owner's object is deactivated.
                if (routine.owner.destroyed)
                {
                    routines.Remove(routine);
                }
                else if (routine.frame < frame && Time.now >= routine.wakeAt)
                {
                    Resume(routine);
                }
            }

            foreach (var obj in destroyQueue)
            {
                DestroyNow(obj);
            }

            destroyQueue.Clear();
            if (pendingLoad != null)
            {
                var load = pendingLoad;
                pendingLoad = null;
                foreach (var go in objects.ToArray())
                {
                    if (go.transform.parent == null && !go.kept) DestroyNow(go);
                }

                Time.levelLoad = Time.now;
                SceneName = load.scene;
                scenes[SceneName]();
                load.isDone = true;
            }

            Input.pressed.Clear();
            Input.released.Clear();
        }

        /// <summary>
        /// The last segment of the path names the scene.
        /// </summary>
        internal static AsyncOperation LoadScene(string path)
        {
            pendingLoad = new AsyncOperation { scene = path.Substring(path.LastIndexOf('/') + 1) };
            return pendingLoad;
        }

        internal static T Instantiate<T>(T original, Vector3? position, Quaternion rotation, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var copies = new Dictionary<Object, Object>();
            var root = Copy(source, parent, copies);
            if (position.HasValue) root.transform.position = position.Value;
            root.transform.rotation = rotation;
            Awaken(root);
            return (T)copies[original];
        }

        private static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            var go = new GameObject(source.name);
            go.components.Clear();
            go.SetActive(source.activeSelf);
            copies[source] = go;
            foreach (var component in source.components)
            {
                var copy = (Component)component.Clone();
                copy.gameObject = go;
                go.components.Add(copy);
                copies[component] = copy;
                if (copy is Behaviour behaviour) behaviour.awoken = behaviour.started = false;
                if (copy is Transform transform)
                {
                    transform.children = new List<Transform>();
                    go.transform = transform;
                }
            }

            go.transform.SetParent(parent);
            foreach (var child in source.transform.children)
            {
                Copy(child.gameObject, go.transform, copies);
            }

            return go;
        }

        /// <summary>
        /// Runs Awake once on each behaviour of an object, and its children, that is active in the scene.
        /// </summary>
        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy || !go.inScene) return;
            foreach (var component in go.components.ToArray())
            {
                if (component is Behaviour behaviour && !behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
            }

            foreach (var child in go.transform.children.ToArray())
            {
                Awaken(child.gameObject);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            var routine = new Routine { owner = owner, steps = steps };
            routines.Add(routine);
            Resume(routine);
        }

        private static void Resume(Routine routine)
        {
            if (!routine.steps.MoveNext())
            {
                routines.Remove(routine);
                return;
            }

            routine.frame = frame;
            // Any yield but WaitForSeconds waits one frame here; Unity would wait on a nested
            // routine or other yield instruction.
            routine.wakeAt = routine.steps.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
        }

        private static bool Live(Behaviour behaviour)
        {
            return behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy && behaviour.gameObject.inScene;
        }

        /// <summary>
        /// Calls a script's Awake, Start or Update, which may be private, as Unity does.
        /// </summary>
        private static void Call(Behaviour behaviour, string name)
        {
            var key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                methods[key] = method;
            }

            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                return;
            }

            var go = (GameObject)obj;
            go.transform.SetParent(null);
            MarkDestroyed(go);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (var component in go.components)
            {
                component.destroyed = true;
            }

            foreach (var child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }
    }

    public static class Time
    {
        internal static double now;
        internal static double levelLoad;

        public static float deltaTime { get; internal set; }
        /// <summary>
        /// With no time scale, this always equals deltaTime.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static float time => (float)now;
        public static float timeSinceLevelLoad => (float)(now - levelLoad);
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only these seven keys exist, unlike Unity's full KeyCode set, so the host rejects any
        /// other key name.
        /// </summary>
        Space, Return, Escape, LeftArrow, RightArrow, UpArrow, DownArrow,
    }

    /// <summary>
    /// Button "Jump" is Space; axis "Horizontal" is Right minus Left, any other Up minus Down.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();

        public static bool anyKeyDown => pressed.Count > 0;

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static bool GetButtonDown(string button)
        {
            // Only "Jump" is known and any other name gives false, where Unity throws for a button
            // that isn't set up.
            return button == "Jump" && pressed.Contains(KeyCode.Space);
        }

        public static bool GetButtonUp(string button)
        {
            return button == "Jump" && released.Contains(KeyCode.Space);
        }

        public static float GetAxis(string axis)
        {
            // Returns -1, 0 or 1 at once; Unity's keyboard axes ramp toward those values over
            // several frames.
            return axis == "Horizontal" ? Axis(KeyCode.RightArrow, KeyCode.LeftArrow) : Axis(KeyCode.UpArrow, KeyCode.DownArrow);
        }

        private static float Axis(KeyCode plus, KeyCode minus)
        {
            return (held.Contains(plus) ? 1 : 0) - (held.Contains(minus) ? 1 : 0);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        internal string scene;

        public bool isDone { get; internal set; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Engine.resources.TryGetValue(path, out var asset) ? asset as T : null;
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads take effect at the end of the frame.
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.LoadScene(sceneName);
        }
    }
}

// Stand-in for the Unity engine (not Unity's code): objects, components and transforms, as far as the
// game's scripts and the host use them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int lastId;
        private int id = ++lastId;
        internal bool destroyed;

        public string name { get; set; }

        public int GetInstanceID()
        {
            return id;
        }

        internal Object Clone()
        {
            // A shallow copy: fields that point at other objects in the copied hierarchy still
            // point at the originals, whereas Unity's Instantiate redirects them to the copies.
            var copy = (Object)MemberwiseClone();
            copy.id = ++lastId;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Instantiate(original, null, Quaternion.identity, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Engine.Instantiate(original, position, rotation, parent);
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool kept;

        /// <summary>
        /// Host-facing: a root marked so stays outside the scene (a prefab) and is only copied in.
        /// </summary>
        public bool isPrefab;

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; internal set; }
        public bool activeSelf { get; private set; }

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool inScene => !destroyed && (transform.parent == null ? !isPrefab : transform.parent.gameObject.inScene);

        private string path => (transform.parent == null ? "" : transform.parent.gameObject.path) + "/" + name;

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Awaken(this);
        }

        /// <summary>
        /// Host-facing: adds a component; it wakes at once when its object is active in the scene.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            if (component is Transform newTransform)
            {
                components.Remove(transform);
                transform = newTransform;
            }

            components.Add(component);
            Engine.Awaken(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found) return found;
            }

            return default;
        }

        public T GetComponentInChildren<T>()
        {
            var found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default;
        }

        /// <summary>
        /// This object and its descendants, skipping inactive ones.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found)
        {
            if (!activeSelf) return;
            foreach (var component in components)
            {
                if (component is T match) found.Add(match);
            }

            foreach (var child in transform.children)
            {
                child.gameObject.Collect(found);
            }
        }

        /// <summary>
        /// An active object in the scene by name, or by its path from a root when it starts with "/".
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.objects)
            {
                if ((name.StartsWith("/") ? go.path == name : go.name == name) && go.activeInHierarchy && go.inScene)
                {
                    return go;
                }
            }

            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }

        public static void print(object message)
        {
            // Goes to standard output, mixed in with the host's screens, where Unity sends it to
            // the log.
            System.Console.WriteLine(message);
        }
    }

    /// <summary>
    /// World position is the parent's position plus the local one; rotation and scale don't compose.
    /// </summary>
    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void DetachChildren()
        {
            foreach (var child in children.ToArray())
            {
                var position = child.position;
                child.SetParent(null);
                child.localPosition = position;
            }
        }

        /// <summary>
        /// Host-facing: keeps the local position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            // Unity's SetParent keeps the world position unless told otherwise.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal, Vertical,
        }

        public Rect rect;
        public Vector2 anchoredPosition;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                rect.width = size;
            }
            else
            {
                rect.height = size;
            }
        }
    }
}

// Stand-in for the Unity engine: objects, game objects, components and transforms.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. As in the engine, a destroyed object compares equal to
    /// null.
    /// </summary>
    public class Object
    {
        internal bool m_destroyed;

        public string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Destroys the object at the end of the current frame; a game object takes its components
        /// and children with it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.ScheduleDestroy(obj);
        }

        /// <summary>
        /// The stand-in runs one scene and never loads another, so nothing is unloaded either way.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>
        /// Copies the object, its components and its children; the copy is named name(Clone) and
        /// keeps the original's position.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = Copy(original, original.name + "(Clone)");
            if (parent != null)
            {
                copy.transform.SetParent(parent);
            }
            return copy;
        }

        /// <summary>
        /// Copies the object as above and places the copy at the given position and rotation.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Copy(original, original.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        private static GameObject Copy(GameObject original, string name)
        {
            GameObject copy = new GameObject(name);
            copy.SetActive(original.activeSelf);
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component component in original.Components)
            {
                copy.Attach(component.CopyFor(copy));
            }
            foreach (Transform child in original.transform.Children)
            {
                Copy(child.gameObject, child.gameObject.name).transform.SetParent(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Every component of type T on the active objects of the scene.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject gameObject in EngineLoop.SceneObjects())
            {
                if (gameObject.activeInHierarchy)
                {
                    foreach (Component component in gameObject.Components)
                    {
                        if (component is T match)
                        {
                            found.Add(match);
                        }
                    }
                }
            }
            return found.ToArray();
        }
    }

    /// <summary>
    /// An object of the scene: a transform, components and an active flag.
    /// </summary>
    public class GameObject : Object
    {
        private readonly List<Component> m_components = new List<Component>();
        private bool m_activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            EngineLoop.Register(this);
        }

        public Transform transform { get; }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        /// <summary>
        /// Active itself and under active parents.
        /// </summary>
        public bool activeInHierarchy
        {
            get { return m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal List<Component> Components
        {
            get { return m_components; }
        }

        public void SetActive(bool value)
        {
            m_activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            m_components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in m_components)
            {
                if (component is T match)
                {
                    return match;
                }
            }
            return default(T);
        }

        /// <summary>
        /// The object itself first, then its children, depth first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in transform.Children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }
    }

    /// <summary>
    /// A part of a game object.
    /// </summary>
    public class Component : Object
    {
        internal bool m_engineAwoken;
        internal bool m_engineStarted;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        /// <summary>
        /// A field-by-field copy for a copied game object; it wakes and starts again on its own.
        /// </summary>
        internal Component CopyFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.m_engineAwoken = false;
            copy.m_engineStarted = false;
            return copy;
        }
    }

    /// <summary>
    /// Where an object stands and what it hangs under. A child moves with its parent; rotations are
    /// kept per object.
    /// </summary>
    public class Transform : Component
    {
        private readonly List<Transform> m_children = new List<Transform>();
        private Transform m_parent;
        private Vector3 m_localPosition;

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.position + m_localPosition; }
            set { m_localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return m_parent; }
        }

        internal List<Transform> Children
        {
            get { return m_children; }
        }

        /// <summary>
        /// Hangs this transform under another, keeping its world position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = newParent;
            if (m_parent != null)
            {
                m_parent.m_children.Add(this);
            }
            position = world;
        }

        /// <summary>
        /// Moves the object by the given offset in world axes.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            position = position + translation;
        }
    }

    /// <summary>
    /// A script: the frame loop sends it Awake, Start and Update.
    /// </summary>
    public class MonoBehaviour : Component
    {
    }

    /// <summary>
    /// A data asset.
    /// </summary>
    public class ScriptableObject : Object
    {
    }
}

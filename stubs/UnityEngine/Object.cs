// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component): names, destruction, Instantiate as a deep copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = "";
        internal bool destroyed;
        internal bool destroyPending;

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value;
        }

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => GetInstanceID();

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0);

        /// <summary>Destroys at the end of the frame (or after t seconds), as Unity does.</summary>
        public static void Destroy(Object obj, float t)
        {
            // No instance ids are unique in this stub: they come from the runtime's identity hash,
            // which two live objects can share, unlike Unity, where each object's instance id is
            // its own.
            if (IsNull(obj) || obj.destroyPending)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
                return;
            }
            obj.destroyPending = true;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null)
            {
                // Given a child, this stub marks the child's root hierarchy to survive loads,
                // unlike Unity, which applies DontDestroyOnLoad only to root objects and only
                // warns for a child.
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in Engine.AllSceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T t)
                {
                    result.Add(t);
                }
                foreach (Component c in go.components)
                {
                    if (c is T tc && (!(c is Behaviour b) || b.enabled))
                    {
                        result.Add(tc);
                    }
                }
            }
            return result.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        /// <summary>
        /// The rotation argument is ignored in this stub, unlike Unity, which gives the copy that
        /// rotation as well as the position.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original, null, true);
            ToGameObject(copy).transform.position = position;
            return copy;
        }

        /// <summary>
        /// As above, the rotation is ignored here, while Unity applies it.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = Instantiate(original, parent, true);
            ToGameObject(copy).transform.position = position;
            return copy;
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = ToGameObject(original);
            if (source == null)
            {
                return (T)Engine.CloneAsset(original);
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            using (Engine.SuspendLifecycle())
            {
                copy = Engine.CloneHierarchy(source, map);
                copy.name = source.name + "(Clone)";
                if (parent != null)
                {
                    copy.transform.SetParent(parent, instantiateInWorldSpace);
                }
            }
            Engine.Refresh(copy);
            return (T)map[original];
        }

        private static GameObject ToGameObject(Object o) => o is Component c ? c.gameObject : o as GameObject;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        private RectTransform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            // Every GameObject gets a RectTransform in this stub, unlike Unity, where a plain
            // GameObject has a Transform and only UI objects have a RectTransform.
            m_Transform = new RectTransform();
            m_Transform.Attach(this);
            components.Add(m_Transform);
            if (!asset)
            {
                Engine.RegisterRoot(this);
            }
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is accepted as a layer here, without the 0 to 31 range check Unity applies.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when a tag is
        /// not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.parentValue)
                {
                    if (!t.gameObject.activeSelfValue || t.gameObject.destroyed)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>Active, in the scene and not an asset: what the life cycle runs on.</summary>
        internal bool IsLive => activeInHierarchy && !m_Transform.root.gameObject.isAsset;

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            activeSelfValue = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                // Asking for a Transform hands back the existing one in this stub, whereas Unity
                // adds nothing and reports an error.
                return m_Transform;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            components.Add(component);
            Engine.Refresh(this);
            return component;
        }

        internal void AddComponentRaw(Component component)
        {
            component.Attach(this);
            components.Add(component);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(m_Transform, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            result.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.childList)
            {
                CollectInChildren(child, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parentValue)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        public T[] GetComponentsInParent<T>()
        {
            var result = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.parentValue)
            {
                result.AddRange(t.gameObject.GetComponents<T>());
            }
            return result.ToArray();
        }

        public static GameObject Find(string name)
        {
            return Engine.AllSceneObjects().FirstOrDefault(go => go.activeInHierarchy && (go.name == name || Engine.PathOf(go).EndsWith("/" + name)));
        }
    }

    public class Component : Object
    {
        private GameObject m_GameObject;

        internal void Attach(GameObject go) => m_GameObject = go;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;

        public override string name
        {
            get => m_GameObject != null ? m_GameObject.name : base.name;
            set
            {
                if (m_GameObject != null)
                {
                    m_GameObject.name = value;
                }
            }
        }

        public string tag
        {
            get => m_GameObject.tag;
            set => m_GameObject.tag = value;
        }

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>() => m_GameObject.GetComponentsInParent<T>();
    }
}

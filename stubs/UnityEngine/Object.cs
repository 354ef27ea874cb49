// Stands in for the engine's object model: Object, GameObject, Component, Behaviour, ScriptableObject and the script attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nNextID;
        internal int m_nID = ++s_nNextID;
        internal bool m_bDestroyed;
        string m_strName = "";

        public virtual string name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        internal Object CloneShallow()
        {
            Object o = (Object)MemberwiseClone();
            o.m_nID = ++s_nNextID;
            return o;
        }

        public int GetInstanceID()
        {
            return m_nID;
        }

        internal static bool IsNull(Object o)
        {
            return (object)o == null || o.m_bDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return (object)a == (object)b;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object o)
        {
            if (o != null && !(o is Object))
            {
                return false;
            }
            return this == (Object)o;
        }

        public override int GetHashCode()
        {
            return m_nID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Only the copy-as-is overloads exist here; Unity also has Instantiate overloads that take
        /// a position and rotation, or a parent.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            return EngineHost.Clone(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineHost.Clone(original);
        }

        public static void Destroy(Object obj)
        {
            EngineHost.Destroy(obj, false);
        }

        public static void DestroyObject(Object obj)
        {
            EngineHost.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.Destroy(obj, true);
        }

        /// <summary>
        /// The bAllowDestroyingAssets flag is ignored in this stub; Unity refuses to destroy an
        /// asset unless the flag is true and logs an error instead.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool bAllowDestroyingAssets)
        {
            EngineHost.Destroy(obj, true);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            if (go != null)
            {
                go.transform.root.gameObject.m_bKeep = true;
            }
        }

        public static Object[] FindSceneObjectsOfType(Type type)
        {
            return EngineHost.FindObjects(type).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.FindObjects(typeof(T)).ConvertAll(o => (T)o).ToArray();
        }
    }

    public class ScriptableObject : Object
    {
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver,
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_lstComp = new List<Component>();
        internal bool m_bActiveSelf = true;
        internal bool m_bKeep;
        internal bool m_bAsset;
        string m_strTag = "Untagged";
        Transform m_transform;

        /// <summary>
        /// A plain field with no check in this stub, unlike Unity, where layer is a property that
        /// rejects values outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_lstComp.Add(m_transform);
            m_bAsset = EngineHost.s_nAsset > 0;
            if (!m_bAsset)
            {
                EngineHost.s_lstObjects.Add(this);
            }
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get { return m_strTag; } set { m_strTag = value; } }
        public bool activeSelf { get { return m_bActiveSelf; } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = m_transform.parent;
                return m_bActiveSelf && !m_bDestroyed && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool bActive)
        {
            if (m_bActiveSelf == bActive)
            {
                return;
            }
            bool bWas = activeInHierarchy;
            m_bActiveSelf = bActive;
            EngineHost.ActiveChanged(this, bWas);
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split(new char[] { '/' }, 2);
            foreach (GameObject go in EngineHost.s_lstObjects)
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (name.StartsWith("/") && go.transform.parent != null))
                {
                    continue;
                }
                Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineHost.s_lstObjects)
            {
                if (go.m_strTag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_type) == null)
                {
                    AddComponent(req.m_type);
                }
            }
            Component c = EngineHost.Attach(this, type);
            EngineHost.Wake(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_lstComp)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T[] arr = GetComponentsInChildren<T>(false);
            return arr.Length > 0 ? arr[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool bIncludeInactive) where T : Component
        {
            List<T> lst = new List<T>();
            Collect(lst, bIncludeInactive);
            return lst.ToArray();
        }

        void Collect<T>(List<T> lst, bool bIncludeInactive) where T : Component
        {
            if (!bIncludeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_lstComp)
            {
                if (c is T)
                {
                    lst.Add((T)c);
                }
            }
            foreach (Transform t in m_transform.m_lstChild)
            {
                t.gameObject.Collect(lst, bIncludeInactive);
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            bool bFound = false;
            foreach (Component c in m_lstComp.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_bDestroyed)
                {
                    bFound |= value == null ? EngineHost.Call(mb, methodName) : EngineHost.Call(mb, methodName, value);
                }
            }
            if (!bFound && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public override string name
        {
            get { return m_gameObject == null ? base.name : m_gameObject.name; }
            set
            {
                if (m_gameObject == null)
                {
                    base.name = value;
                }
                else
                {
                    m_gameObject.name = value;
                }
            }
        }

        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool bIncludeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(bIncludeInactive); }
        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_bEnabled = true;

        public bool enabled
        {
            get { return m_bEnabled; }
            set
            {
                if (m_bEnabled != value)
                {
                    m_bEnabled = value;
                    EngineHost.EnabledChanged(this);
                }
            }
        }
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is discarded in this stub; Unity's attribute keeps it in its componentMenu
        /// property.
        /// </summary>
        public AddComponentMenu(string menuName)
        {
        }
    }

    public sealed class ContextMenu : Attribute
    {
        /// <summary>
        /// The item name is discarded in this stub; Unity's attribute keeps it in its menuItem
        /// field.
        /// </summary>
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_type;

        /// <summary>
        /// Only the one-type constructor exists here; Unity's RequireComponent also has
        /// constructors that take two or three required types.
        /// </summary>
        public RequireComponent(Type type)
        {
            m_type = type;
        }
    }
}

// Stands in for the engine's player loop: scenes, frames, script messages, coroutines, invokes, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public static class EngineHost
    {
        class Invocation
        {
            public MonoBehaviour m_owner;
            public string m_strName;
            public float m_fTime;
            public float m_fRepeat;
            public bool m_bDone;
        }

        const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static List<GameObject> s_lstObjects = new List<GameObject>();
        static List<MonoBehaviour> s_lstBehaviours = new List<MonoBehaviour>();
        static List<Coroutine> s_lstCoroutines = new List<Coroutine>();
        static List<Invocation> s_lstInvokes = new List<Invocation>();
        static List<Object> s_lstDestroy = new List<Object>();
        static List<Component> s_lstPending = new List<Component>();
        static Dictionary<string, Action> s_dicScene = new Dictionary<string, Action>();
        static Dictionary<Type, Dictionary<string, MethodInfo>> s_dicMethod = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static int s_nDefer;
        // Above 0 while a prefab resource is read: its objects are assets, outside the scene, and their scripts sleep.
        internal static int s_nAsset;
        static string s_strLoadScene;
        static AsyncOperation s_loadOp;
        static bool s_bQuit;
        static string s_strDataFolder;

        public static float FrameTime = 1f / 30f;
        public static string ResourcesFolder;
        public static bool HasQuit;

        public static string DataFolder
        {
            get
            {
                if (s_strDataFolder == null)
                {
                    s_strDataFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlayerData");
                }
                return s_strDataFolder;
            }
            set { s_strDataFolder = value; }
        }

        /// <summary>
        /// A scene here is an action that builds its objects, registered by name, in place of a
        /// scene asset listed in the build settings.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            s_dicScene[name] = build;
        }

        public static void LoadScene(string name)
        {
            Action build;
            if (!s_dicScene.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in s_lstObjects.ToArray())
            {
                if (!go.m_bDestroyed && go.transform.parent == null && !go.m_bKeep)
                {
                    DestroyNow(go);
                }
            }
            // No OnLevelWasLoaded message is sent after the build, unlike Unity.
            Application.s_strLevel = name;
            s_nDefer++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                EndDefer();
            }
        }

        public static void RunFrame()
        {
            Time.s_nFrame++;
            Time.s_fDelta = FrameTime * Time.timeScale;
            Time.s_fTime += Time.s_fDelta;
            // This loop never sends FixedUpdate, OnGUI or the other physics and rendering messages
            // that Unity's loop sends.
            MonoBehaviour[] arr = s_lstBehaviours.ToArray();
            foreach (MonoBehaviour mb in arr)
            {
                if (Live(mb) && !mb.m_bStarted)
                {
                    mb.m_bStarted = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in arr)
            {
                if (Live(mb) && mb.m_bStarted)
                {
                    Call(mb, "Update");
                }
            }
            RunInvokes();
            RunCoroutines();
            foreach (MonoBehaviour mb in arr)
            {
                if (Live(mb) && mb.m_bStarted)
                {
                    Call(mb, "LateUpdate");
                }
            }
            while (s_lstDestroy.Count > 0)
            {
                Object[] dead = s_lstDestroy.ToArray();
                s_lstDestroy.Clear();
                foreach (Object o in dead)
                {
                    DestroyNow(o);
                }
            }
            if (s_strLoadScene != null)
            {
                string name = s_strLoadScene;
                AsyncOperation op = s_loadOp;
                s_strLoadScene = null;
                LoadScene(name);
                op.m_fProgress = 1f;
                op.m_bDone = true;
            }
            if (s_bQuit && !HasQuit)
            {
                HasQuit = true;
                foreach (MonoBehaviour mb in s_lstBehaviours.ToArray())
                {
                    if (mb.m_bAwake && !mb.m_bDestroyed)
                    {
                        Call(mb, "OnApplicationQuit");
                    }
                }
            }
        }

        internal static AsyncOperation RequestLoad(string name)
        {
            s_strLoadScene = name;
            s_loadOp = new AsyncOperation();
            return s_loadOp;
        }

        internal static void RequestQuit()
        {
            s_bQuit = true;
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.m_bDestroyed && mb.m_bAwake && mb.m_bEnabled && mb.gameObject.activeInHierarchy;
        }

        internal static MethodInfo FindMethod(Type type, string name, int nArgs)
        {
            Dictionary<string, MethodInfo> dic;
            if (!s_dicMethod.TryGetValue(type, out dic))
            {
                dic = new Dictionary<string, MethodInfo>();
                s_dicMethod[type] = dic;
            }
            string key = name + "/" + nArgs;
            MethodInfo found;
            if (dic.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(MEMBERS))
                {
                    if (mi.Name == name && mi.GetParameters().Length == nArgs && !mi.ContainsGenericParameters)
                    {
                        found = mi;
                        break;
                    }
                }
            }
            dic[key] = found;
            return found;
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo mi, object[] args)
        {
            try
            {
                return mi.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static bool Call(MonoBehaviour mb, string name)
        {
            MethodInfo mi = FindMethod(mb.GetType(), name, 0);
            if (mi == null)
            {
                return false;
            }
            IEnumerator routine = Invoke(mb, mi, null) as IEnumerator;
            if (routine != null)
            {
                StartCoroutine(mb, routine, name);
            }
            return true;
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo mi = FindMethod(mb.GetType(), name, 1);
            if (mi == null)
            {
                return Call(mb, name);
            }
            Invoke(mb, mi, new object[] { arg });
            return true;
        }

        internal static Component Attach(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_lstComp.Add(c);
            if (c is MonoBehaviour && !go.m_bAsset)
            {
                s_lstBehaviours.Add((MonoBehaviour)c);
            }
            return c;
        }

        internal static void Wake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_bAwake || mb.m_bDestroyed || mb.gameObject.m_bAsset || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (s_nDefer > 0)
            {
                s_lstPending.Add(mb);
                return;
            }
            mb.m_bAwake = true;
            Call(mb, "Awake");
            if (mb.m_bEnabled && !mb.m_bDestroyed && mb.gameObject.activeInHierarchy)
            {
                Call(mb, "OnEnable");
            }
        }

        static void EndDefer()
        {
            if (--s_nDefer > 0)
            {
                return;
            }
            Component[] arr = s_lstPending.ToArray();
            s_lstPending.Clear();
            foreach (Component c in arr)
            {
                Wake(c);
            }
        }

        internal static void ActiveChanged(GameObject go, bool bWasActive)
        {
            if (go.activeInHierarchy != bWasActive)
            {
                Propagate(go, !bWasActive);
            }
        }

        static void Propagate(GameObject go, bool bActive)
        {
            foreach (Component c in go.m_lstComp.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_bDestroyed)
                {
                    continue;
                }
                if (!bActive)
                {
                    StopCoroutines(mb, null);
                    if (mb.m_bAwake && mb.m_bEnabled)
                    {
                        Call(mb, "OnDisable");
                    }
                }
                else if (!mb.m_bAwake)
                {
                    Wake(mb);
                }
                else if (mb.m_bEnabled)
                {
                    Call(mb, "OnEnable");
                }
            }
            foreach (Transform t in go.transform.m_lstChild.ToArray())
            {
                if (t.gameObject.m_bActiveSelf)
                {
                    Propagate(t.gameObject, bActive);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && mb.m_bAwake && !mb.m_bDestroyed && mb.gameObject.activeInHierarchy)
            {
                Call(mb, mb.m_bEnabled ? "OnEnable" : "OnDisable");
            }
        }

        internal static void Destroy(Object o, bool bNow)
        {
            if (Object.IsNull(o))
            {
                return;
            }
            if (bNow)
            {
                DestroyNow(o);
            }
            else if (!s_lstDestroy.Contains(o))
            {
                s_lstDestroy.Add(o);
            }
        }

        static void DestroyNow(Object o)
        {
            // A Transform is skipped without a word here, while Unity refuses to destroy it and
            // logs an error.
            if (Object.IsNull(o) || o is Transform)
            {
                return;
            }
            GameObject go = o as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    Propagate(go, false);
                }
                DestroyTree(go);
                Transform p = go.transform.parent;
                if (p != null)
                {
                    p.m_lstChild.Remove(go.transform);
                }
                return;
            }
            MonoBehaviour mb = o as MonoBehaviour;
            if (mb != null && mb.m_bAwake)
            {
                if (mb.m_bEnabled && mb.gameObject.activeInHierarchy)
                {
                    Call(mb, "OnDisable");
                }
                Call(mb, "OnDestroy");
            }
            o.m_bDestroyed = true;
            Component c = o as Component;
            if (c != null)
            {
                c.gameObject.m_lstComp.Remove(c);
                s_lstBehaviours.Remove(mb);
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_lstComp.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_bAwake && !mb.m_bDestroyed)
                {
                    Call(mb, "OnDestroy");
                }
            }
            foreach (Transform t in go.transform.m_lstChild.ToArray())
            {
                DestroyTree(t.gameObject);
            }
            foreach (Component c in go.m_lstComp)
            {
                c.m_bDestroyed = true;
                if (c is MonoBehaviour)
                {
                    s_lstBehaviours.Remove((MonoBehaviour)c);
                }
            }
            go.m_bDestroyed = true;
            s_lstObjects.Remove(go);
        }

        internal static List<Object> FindObjects(Type type)
        {
            List<Object> lst = new List<Object>();
            foreach (GameObject go in s_lstObjects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    lst.Add(go);
                }
                foreach (Component c in go.m_lstComp)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        lst.Add(c);
                    }
                }
            }
            return lst;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            Coroutine co = new Coroutine();
            co.m_owner = mb;
            co.m_routine = routine;
            co.m_strName = name;
            s_lstCoroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.m_routine.MoveNext())
                {
                    co.m_bDone = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.m_bDone = true;
                Debug.LogException(e);
                return;
            }
            co.m_wait = co.m_routine.Current;
            co.m_nFrame = Time.s_nFrame;
            WaitForSeconds w = co.m_wait as WaitForSeconds;
            co.m_fUntil = w == null ? 0f : Time.s_fTime + w.m_fSeconds;
        }

        static bool Ready(Coroutine co)
        {
            object w = co.m_wait;
            if (Time.s_nFrame <= co.m_nFrame)
            {
                return false;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            if (w is WWW)
            {
                return ((WWW)w).isDone;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).m_bDone;
            }
            // Any other yielded value waits for the next frame's coroutine pass, while Unity
            // resumes WaitForEndOfFrame late in the same frame and WaitForFixedUpdate after
            // physics.
            return Time.s_fTime >= co.m_fUntil;
        }

        static void RunCoroutines()
        {
            for (int i = 0; i < s_lstCoroutines.Count; i++)
            {
                Coroutine co = s_lstCoroutines[i];
                if (!co.m_bDone && (Object.IsNull(co.m_owner) || !co.m_owner.gameObject.activeInHierarchy))
                {
                    co.m_bDone = true;
                }
                if (!co.m_bDone && Ready(co))
                {
                    Step(co);
                }
            }
            s_lstCoroutines.RemoveAll(co => co.m_bDone);
        }

        internal static void StopCoroutines(MonoBehaviour mb, string name)
        {
            foreach (Coroutine co in s_lstCoroutines)
            {
                if (co.m_owner == mb && (name == null || co.m_strName == name))
                {
                    co.m_bDone = true;
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
        {
            Invocation inv = new Invocation();
            inv.m_owner = mb;
            inv.m_strName = name;
            inv.m_fTime = Time.s_fTime + time;
            inv.m_fRepeat = repeat;
            s_lstInvokes.Add(inv);
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            foreach (Invocation inv in s_lstInvokes)
            {
                if (inv.m_owner == mb && (name == null || inv.m_strName == name))
                {
                    inv.m_bDone = true;
                }
            }
        }

        static void RunInvokes()
        {
            for (int i = 0; i < s_lstInvokes.Count; i++)
            {
                Invocation inv = s_lstInvokes[i];
                if (inv.m_bDone || Time.s_fTime < inv.m_fTime)
                {
                    continue;
                }
                if (Object.IsNull(inv.m_owner))
                {
                    inv.m_bDone = true;
                    continue;
                }
                if (inv.m_fRepeat < 0f)
                {
                    inv.m_bDone = true;
                }
                else
                {
                    inv.m_fTime += Math.Max(inv.m_fRepeat, 1e-4f);
                }
                if (!Call(inv.m_owner, inv.m_strName))
                {
                    Debug.LogError("Trying to Invoke method: " + inv.m_owner.GetType().Name + "." + inv.m_strName + " couldn't be called.");
                }
            }
            s_lstInvokes.RemoveAll(inv => inv.m_bDone);
        }

        internal static Object Clone(Object original)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The thing you want to instantiate is null.");
            }
            Component comp = original as Component;
            GameObject go = comp != null ? comp.gameObject : original as GameObject;
            if (go == null)
            {
                Object o = original.CloneShallow();
                o.name = original.name + "(Clone)";
                return o;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            s_nDefer++;
            try
            {
                GameObject copy = CopyTree(go, null, map);
                copy.name = go.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> kv in map)
                {
                    if (kv.Key is Component && !(kv.Key is Transform))
                    {
                        CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map, 0);
                    }
                }
                return comp != null ? map[comp] : copy;
            }
            finally
            {
                EndDefer();
            }
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.name);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.m_bActiveSelf = src.m_bActiveSelf;
            // With no parent, the clone takes the original's local position, rotation and scale as
            // its own, so a copied child lands at its local offset from the origin; Unity's
            // Instantiate places the clone at the original's world position and rotation.
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            if (parent != null)
            {
                dst.transform.parent = parent;
                dst.transform.localPosition = src.transform.localPosition;
                dst.transform.localRotation = src.transform.localRotation;
                dst.transform.localScale = src.transform.localScale;
            }
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (Component c in src.m_lstComp)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component n = Attach(dst, c.GetType());
                map[c] = n;
                if (c is MonoBehaviour)
                {
                    ((Behaviour)n).m_bEnabled = ((Behaviour)c).m_bEnabled;
                }
                Wake(n);
            }
            foreach (Transform t in src.transform.m_lstChild)
            {
                CopyTree(t.gameObject, dst.transform, map);
            }
            return dst;
        }

        // Engine components copy all their state; scripts copy what the engine serializes (public or [SerializeField]).
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int nDepth)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool bEngine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(MEMBERS))
                {
                    if (bEngine || (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType)))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, nDepth));
                    }
                }
            }
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serialized(t.GetGenericArguments()[0]);
            }
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.FullName.StartsWith("System."));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int nDepth)
        {
            Object o = v as Object;
            if (o != null)
            {
                Object c;
                return map.TryGetValue(o, out c) ? c : o;
            }
            if (v == null || v is string || v.GetType().IsValueType || nDepth > 7)
            {
                return v;
            }
            Type t = v.GetType();
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++)
                {
                    a.SetValue(CopyValue(a.GetValue(i), map, nDepth + 1), i);
                }
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    l.Add(CopyValue(e, map, nDepth + 1));
                }
                return l;
            }
            if (t.IsSerializable && !(v is Delegate) && !t.FullName.StartsWith("System."))
            {
                bool bCtor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
                object n = bCtor ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);
                CopyFields(v, n, t, map, nDepth + 1);
                return n;
            }
            return v;
        }
    }
}

// Stands in for the engine's asset loading: Resources (the folder "Resources" beside the game assembly: text, prefab resources
// read by PrefabLoader, blank art), TextAsset, AssetBundle and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static string[] s_szTextExt = { ".txt", ".xml", ".bytes", ".ini" };
        static Type[] s_arrArt = { typeof(Texture), typeof(AudioClip), typeof(Material), typeof(Shader), typeof(Font), typeof(Sprite), typeof(AnimationClip) };
        static Dictionary<string, Object> s_dicCache = new Dictionary<string, Object>();
        static string s_strFolder;

        static string Folder
        {
            get
            {
                if (EngineHost.ResourcesFolder != null)
                {
                    return EngineHost.ResourcesFolder;
                }
                if (s_strFolder == null)
                {
                    s_strFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (a.GetName().Name == "Game" && !(a is System.Reflection.Emit.AssemblyBuilder))
                        {
                            string dir = Path.Combine(Path.GetDirectoryName(new Uri(a.CodeBase).LocalPath), "Resources");
                            if (Directory.Exists(dir))
                            {
                                s_strFolder = dir;
                            }
                        }
                    }
                }
                return s_strFolder;
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName;
            Object o;
            if (s_dicCache.TryGetValue(key, out o) && !Object.IsNull(o))
            {
                return o;
            }
            o = Find(path, systemTypeInstance);
            if (o != null)
            {
                s_dicCache[key] = o;
            }
            return o;
        }

        static Object Find(string path, Type type)
        {
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string ext in s_szTextExt)
                {
                    string file = Path.Combine(Folder, path + ext);
                    if (File.Exists(file))
                    {
                        TextAsset t = new TextAsset(File.ReadAllBytes(file));
                        t.name = Path.GetFileName(path);
                        return t;
                    }
                }
            }
            string prefab = Path.Combine(Folder, path + ".prefab");
            if (type.IsAssignableFrom(typeof(GameObject)) && File.Exists(prefab))
            {
                return PrefabLoader.Load(prefab, path);
            }
            // Any art type is made up blank whether or not a file exists at path, so such loads
            // never give null here; Unity returns null when no asset is found.
            foreach (Type art in s_arrArt)
            {
                if (art.IsAssignableFrom(type))
                {
                    Object o = type == typeof(Texture) ? new Texture2D() : type == typeof(Material) ? new Material(new Shader()) : (Object)Activator.CreateInstance(type, true);
                    o.name = Path.GetFileName(path);
                    return o;
                }
            }
            return null;
        }

        /// <summary>
        /// Only files with the text extensions are loaded; Unity's LoadAll returns every asset of
        /// type T in the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> lst = new List<T>();
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir))
            {
                string[] files = Directory.GetFiles(dir);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    if (Array.IndexOf(s_szTextExt, Path.GetExtension(file)) >= 0)
                    {
                        T t = Load(path + "/" + Path.GetFileNameWithoutExtension(file), typeof(T)) as T;
                        if (t != null)
                        {
                            lst.Add(t);
                        }
                    }
                }
            }
            return lst.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in new List<string>(s_dicCache.Keys))
            {
                if ((object)s_dicCache[key] == (object)assetToUnload)
                {
                    s_dicCache.Remove(key);
                }
            }
        }

        /// <summary>
        /// Done at once with progress 1; in Unity the unload runs asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            s_dicCache.Clear();
            AsyncOperation op = new AsyncOperation();
            op.m_bDone = true;
            op.m_fProgress = 1f;
            return op;
        }
    }

    public class TextAsset : Object
    {
        byte[] m_bytes;

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return Decode(m_bytes); } }

        internal static string Decode(byte[] b)
        {
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
            {
                return Encoding.UTF8.GetString(b, 3, b.Length - 3);
            }
            if (b.Length >= 2 && b[0] == 0xFF && b[1] == 0xFE)
            {
                return Encoding.Unicode.GetString(b, 2, b.Length - 2);
            }
            return Encoding.UTF8.GetString(b);
        }
    }

    public class AssetBundle : Object
    {
        /// <summary>
        /// Ignores name and type and finishes at once with a null asset; Unity loads the named
        /// asset asynchronously.
        /// </summary>
        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            AssetBundleRequest req = new AssetBundleRequest();
            req.m_bDone = true;
            req.m_fProgress = 1f;
            return req;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get { return null; } }
    }

    // Reads file:// URLs and local paths at once; asset bundles are never present here.
    public class WWW : IDisposable
    {
        string m_strUrl;
        byte[] m_bytes;
        string m_strError;

        /// <summary>
        /// Reads the file synchronously, and any other scheme fails with an error instead of
        /// downloading as Unity does.
        /// </summary>
        public WWW(string url)
        {
            m_strUrl = url;
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (path.Contains("://"))
            {
                m_strError = "Couldn't resolve host name";
                return;
            }
            try
            {
                m_bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                m_strError = e.Message;
            }
        }

        /// <summary>
        /// version is ignored and nothing is cached, unlike Unity.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public string url { get { return m_strUrl; } }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get { return m_strError; } }
        public byte[] bytes { get { return m_bytes; } }
        public string text { get { return m_bytes == null ? "" : TextAsset.Decode(m_bytes); } }
        public AssetBundle assetBundle { get { return null; } }

        public void Dispose()
        {
        }
    }
}

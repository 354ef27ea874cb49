// Stands in for the engine's player services: Application, Debug, Time, Input, Screen, SystemInfo, PlayerPrefs and LayerMask.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback s_logCallback;
        static bool s_bInCallback;
        internal static string s_strLevel = "";

        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// This stub always reports WindowsPlayer, whatever it runs on; Unity reports the platform
        /// that is actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static string loadedLevelName { get { return s_strLevel; } }
        /// <summary>
        /// These are folders under EngineHost.DataFolder, created when read; Unity bases these
        /// paths on the player's install location and platform.
        /// </summary>
        public static string dataPath { get { return Folder("Data"); } }
        public static string persistentDataPath { get { return Folder("Persistent"); } }
        public static string temporaryCachePath { get { return Folder("Cache"); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        static string Folder(string name)
        {
            string str = Path.Combine(EngineHost.DataFolder, name);
            Directory.CreateDirectory(str);
            return str.Replace('\\', '/');
        }

        public static void Quit()
        {
            EngineHost.RequestQuit();
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            s_logCallback = handler;
        }

        /// <summary>
        /// The level loads all at once at the end of the host's current frame, and the operation
        /// finishes only then, whereas Unity loads over several frames.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return EngineHost.RequestLoad(levelName);
        }

        public static void LoadLevel(string levelName)
        {
            EngineHost.RequestLoad(levelName);
        }

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            TextWriter w = type == LogType.Log || type == LogType.Warning ? Console.Out : Console.Error;
            w.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            if (type == LogType.Exception)
            {
                w.WriteLine(stackTrace);
            }
            if (s_logCallback != null && !s_bInCallback)
            {
                s_bInCallback = true;
                try
                {
                    s_logCallback(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Exception in log callback: " + e);
                }
                finally
                {
                    s_bInCallback = false;
                }
            }
        }
    }

    public static class Debug
    {
        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            Application.Report(Text(message), "", LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Report(Text(message), "", LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Report(Text(message), new StackTrace(1, true).ToString(), LogType.Error);
        }

        internal static void LogException(Exception e)
        {
            Application.Report(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
        }

        /// <summary>
        /// This does nothing here, while Unity pauses the editor.
        /// </summary>
        public static void Break()
        {
        }
    }

    public static class Time
    {
        static Stopwatch s_clock = Stopwatch.StartNew();
        internal static int s_nFrame;
        internal static float s_fTime;
        internal static float s_fDelta;

        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;

        public static float time { get { return s_fTime; } }
        /// <summary>
        /// Each frame lasts exactly EngineHost.FrameTime times timeScale, while Unity measures the
        /// real length of each frame.
        /// </summary>
        public static float deltaTime { get { return s_fDelta; } }
        public static int frameCount { get { return s_nFrame; } }
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        KeypadEnter = 271,
        Home = 278,
        RightAlt = 307,
        LeftAlt = 308,
    }

    // No mouse; a key that the host presses (Press) is down during the next frame.
    public static class Input
    {
        static Dictionary<KeyCode, int> s_dicDown = new Dictionary<KeyCode, int>();

        static int s_nMouseDown = -1;
        static Vector3 s_vMouse;

        public static void Press(KeyCode key) { s_dicDown[key] = Time.s_nFrame + 1; }
        // the left mouse button pressed at a screen position for the next frame; the mouse stays there
        public static void Press(Vector3 position) { s_vMouse = position; s_nMouseDown = Time.s_nFrame + 1; }
        public static Vector3 mousePosition { get { return s_vMouse; } }
        /// <summary>
        /// This is true only on the frame of the press, like GetKeyDown, while Unity's GetKey stays
        /// true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
        public static bool GetKeyDown(KeyCode key) { int n; return s_dicDown.TryGetValue(key, out n) && n == Time.s_nFrame; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_nMouseDown == Time.s_nFrame; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 960 by 640, while Unity gives the real screen size.
        /// </summary>
        public static int width { get { return 960; } }
        public static int height { get { return 640; } }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
    }

    public static class LayerMask
    {
        static string[] s_szBuiltIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            // Layers that the project defines give -1 here, while Unity returns their index.
            return Array.IndexOf(s_szBuiltIn, layerName);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_dic;

        static string FilePath { get { return Path.Combine(EngineHost.DataFolder, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_dic == null)
                {
                    s_dic = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] kv = line.Split('\t');
                            if (kv.Length == 2)
                            {
                                s_dic[Uri.UnescapeDataString(kv[0])] = Uri.UnescapeDataString(kv[1]);
                            }
                        }
                    }
                }
                return s_dic;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }

        public static string GetString(string key, string defaultValue)
        {
            string str;
            return Values.TryGetValue(key, out str) ? str : defaultValue;
        }

        public static int GetInt(string key, int defaultValue)
        {
            int n;
            return int.TryParse(GetString(key, null), out n) ? n : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            float f;
            return float.TryParse(GetString(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // This stub writes the file on every change, while Unity keeps changes in memory until
            // Save is called or the application quits.
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values)
            {
                lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value));
            }
            Directory.CreateDirectory(EngineHost.DataFolder);
            File.WriteAllLines(FilePath, lines.ToArray());
        }
    }
}

// Stand-in for the Unity engine's services: Debug, Application, Screen, PlayerPrefs (a JSON file), Resources (registered prefabs, blank art), SceneManager, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int min, int max) { }
    }

    public static class Debug
    {
        public static void Log(object o) => Console.WriteLine(o);
        public static void LogWarning(object o) => Console.WriteLine("Warning: " + o);
        public static void LogError(object o) => Console.Error.WriteLine("Error: " + o);
    }

    public enum RuntimePlatform { WindowsEditor, Android, IPhonePlayer, LinuxPlayer }
    public enum SystemLanguage { English, Korean }

    public static class Application
    {
        public static bool isPlaying = true;
        /// <summary>
        /// The platform is fixed at Android whatever the host is, while Unity reports the platform
        /// it actually runs on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static string lastOpenedURL;
        /// <summary>
        /// This only records and prints the URL and opens nothing, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) { lastOpenedURL = url; Console.WriteLine("OpenURL " + url); }
        public static void Quit() { Engine.quitRequested = true; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static int sleepTimeout;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string loadedFrom;
        public static string FilePath
        {
            get => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.json";
            set => Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", value);
        }
        static Dictionary<string, object> Data
        {
            get
            {
                if (data == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    data = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, object>();
                }
                return data;
            }
        }
        static void Write() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));
        public static bool HasKey(string k) => Data.ContainsKey(k);
        /// <summary>
        /// Each setter and delete writes the whole file at once, whereas Unity keeps changes in
        /// memory until Save or quit.
        /// </summary>
        public static void SetString(string k, string v) { Data[k] = v; Write(); }
        public static string GetString(string k, string d = "") => Data.TryGetValue(k, out var v) ? Convert.ToString(v) : d;
        public static void SetInt(string k, int v) { Data[k] = v; Write(); }
        public static int GetInt(string k, int d = 0) => Data.TryGetValue(k, out var v) ? Convert.ToInt32(v) : d;
        public static void SetFloat(string k, float v) { Data[k] = v; Write(); }
        public static float GetFloat(string k, float d = 0) => Data.TryGetValue(k, out var v) ? Convert.ToSingle(v) : d;
        public static void DeleteKey(string k) { Data.Remove(k); Write(); }
        public static void DeleteAll() { Data.Clear(); Write(); }
        public static void Save() => Write();
    }

    public static class Resources
    {
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static Dictionary<string, Object> blanks = new Dictionary<string, Object>();

        // The start registers the prefabs it builds; a registered GameObject is an asset: never awake, never updated.
        public static void Register(string path, Object o)
        {
            if (o is GameObject g) g.isAsset = true;
            if (o is Component c) c.gameObject.isAsset = true;
            assets[path] = o;
        }

        internal static void Reset() { assets.Clear(); blanks.Clear(); }

        public static Object Load(string path) => Load<Object>(path);
        public static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue(path, out var o))
            {
                if (o is T t) return t;
                var g = o as GameObject ?? (o as Component)?.gameObject;
                if (g != null && typeof(Component).IsAssignableFrom(typeof(T))) return g.GetComponent<T>();
                return null;
            }
            // A path that was never registered gives a cached blank asset of the requested type,
            // or null for other types, where Unity returns null for a missing resource.
            var key = typeof(T).Name + ":" + path;
            if (blanks.TryGetValue(key, out var b)) return (T)b;
            Object blank = null;
            var n = System.IO.Path.GetFileName(path);
            if (typeof(T) == typeof(Sprite)) blank = new Sprite { name = n, texture = new Texture2D(1, 1) { name = n } };
            else if (typeof(T) == typeof(Texture) || typeof(T) == typeof(Texture2D)) blank = new Texture2D(1, 1) { name = n };
            else if (typeof(T) == typeof(Mesh)) blank = new Mesh { name = n };
            else if (typeof(T) == typeof(AudioClip)) blank = new AudioClip { name = n };
            else if (typeof(T) == typeof(MeshFilter))
            {
                var g = new GameObject(n) { isAsset = true };
                var mf = g.AddComponent<MeshFilter>();
                mf.sharedMesh = new Mesh { name = n };
                blank = mf;
            }
            if (blank != null) blanks[key] = blank;
            return (T)blank;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public class AsyncOperation { public bool isDone; }
    public static class SceneManager
    {
        /// <summary>
        /// The mode is not passed on, and the returned operation's isDone is never set, unlike
        /// Unity's, which tracks the load.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.RequestScene(name);
            return new AsyncOperation();
        }
        public static void LoadScene(string name) => Engine.RequestScene(name);
    }
}

namespace UnityEngine.Networking { }

// A stand-in for Unity's runtime services (Debug, Application, Time, Input, PlayerPrefs) and for the
// components and assets that are held as plain values here (Animator, audio, Camera, Material,
// Texture2D, Gizmos): Unity is not on these machines, and nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine($"[Warning] {message}");
        public static void LogError(object message) => Console.WriteLine($"[Error] {message}");
        /// <summary>
        /// The context object is dropped and only the message is printed; Unity uses it to tie the
        /// message to that object.
        /// </summary>
        public static void LogError(object message, Object context) => Console.WriteLine($"[Error] {message}");
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static bool isPlaying => true;

        /// <summary>Writes the address to the log; nothing is opened.</summary>
        public static void OpenURL(string url) => Console.WriteLine($"[Application.OpenURL] {url}");
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Input
    {
        // Set by the host for one frame.
        internal static bool mouseButtonDown;

        /// <summary>
        /// Only the left button (0) can report a press here; Unity also reports the right and
        /// middle buttons, which always give false in this stub.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseButtonDown;
    }

    /// <summary>
    /// Kept in a JSON file between runs: the path in PLAYERPREFS_FILE, else PlayerPrefs.json in the
    /// working directory.
    /// </summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;

        private static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json";

        private static Store Prefs => store ??= File.Exists(Path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(Path)) : new Store();

        public static int GetInt(string key, int defaultValue = 0) => Prefs.Ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.Floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.Strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetInt(string key, int value) { DeleteKey(key); Prefs.Ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); Prefs.Floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); Prefs.Strings[key] = value; }

        public static void DeleteKey(string key)
        {
            Prefs.Ints.Remove(key);
            Prefs.Floats.Remove(key);
            Prefs.Strings.Remove(key);
        }

        public static void Save() => File.WriteAllText(Path, JsonSerializer.Serialize(Prefs));
    }

    public class Animator : Behaviour
    {
        [NonSerialized] internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        [NonSerialized] internal readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] internal int playing;

        /// <summary>
        /// This rolling hash is not Unity's own, so a fixed id copied from Unity would not match;
        /// only ids got through this method (or Shader.PropertyToID, which reuses it) agree with
        /// each other.
        /// </summary>
        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name) hash = hash * 31 + c;
            return hash;
        }

        public void SetFloat(int id, float value) => floats[id] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public void Play(int stateNameHash) => playing = stateNameHash;

        public void Rebind()
        {
            floats.Clear();
            bools.Clear();
            playing = 0;
        }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// The sample count, channels, frequency and stream flag are ignored; the clip holds no
        /// audio data.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        [NonSerialized] private bool playing;

        public bool isPlaying => playing;
        public void Play() => playing = clip != null;
        public void Stop() => playing = false;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Array.Find(Object.FindObjectsOfType<Camera>(), c => c.CompareTag("MainCamera"));
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => Animator.StringToHash(name);
    }

    public class Material : Object
    {
        [NonSerialized] internal readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();

        public Material(Shader shader) => name = shader.name;
        public void SetVector(int nameID, Vector4 value) => vectors[nameID] = value;
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        [NonSerialized] private Color[] pixels;

        public Texture2D(int width, int height) => pixels = new Color[width * height];

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public void Apply() { }
    }

    /// <summary>Gizmos are drawn only in the editor's scene view, so they do nothing here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}

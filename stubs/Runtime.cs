// Stand-in for the Unity engine (not Unity): input, camera, screen, preferences, GUI, logging, rendering and
// audio components. Nothing is drawn or played: these keep the values the scripts set and read.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        UpArrow, DownArrow, LeftArrow, RightArrow, Escape, Space, Return, BackQuote, LeftControl, LeftShift
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), previous = new HashSet<string>();
        public static Vector3 mousePosition { get; internal set; }
        internal static void Set(string name, bool down) { if (down) held.Add(name); else held.Remove(name); }
        internal static void EndFrame() { previous.Clear(); previous.UnionWith(held); }
        internal static void Reset() { held.Clear(); previous.Clear(); mousePosition = Vector3.zero; }
        public static bool GetKey(KeyCode key) => GetButton(key.ToString());
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        /// <summary>
        /// Unity reads keys from the device and throws on a button name not set up in the input
        /// settings; here keys and buttons share one set filled by Set, and an unknown name just
        /// gives false.
        /// </summary>
        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => held.Contains(name) && !previous.Contains(name);
        public static bool GetButtonUp(string name) => !held.Contains(name) && previous.Contains(name);
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public static Camera main
        {
            get
            {
                GameObject go = Engine.objects.Find(o => o.tag == "MainCamera" && o.activeInHierarchy && o.GetComponent<Camera>() != null);
                return go?.GetComponent<Camera>();
            }
        }
        float Unit => 2 * orthographicSize / Screen.height;
        /// <summary>
        /// Treats the camera as orthographic with no rotation, which matches Unity only for such a
        /// camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (s.x - Screen.width / 2f) * Unit, p.y + (s.y - Screen.height / 2f) * Unit, p.z + s.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / Unit + Screen.width / 2f, (w.y - p.y) / Unit + Screen.height / 2f, w.z - p.z);
        }
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
        /// <summary>
        /// A fixed list of five sizes, unlike Unity, which lists the monitor's modes.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1280, height = 1024 },
            new Resolution { width = 1366, height = 768 }, new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 2560, height = 1080 }
        };
        /// <summary>
        /// Takes effect at once, while Unity switches at the end of the frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        internal static void Reset() { SetResolution(1920, 1080, true); }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        internal static string file;
        public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out object v) ? (float)v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) ? (int)v : defaultValue;
        /// <summary>
        /// Each set writes the file at once, while Unity writes only on PlayerPrefs.Save or on
        /// quit.
        /// </summary>
        public static void SetFloat(string key, float value) { prefs[key] = value; Save(); }
        public static void SetInt(string key, int value) { prefs[key] = value; Save(); }

        // kept on disk as lines "key<TAB>f|i<TAB>value" once the player program names the file
        internal static void Load(string path)
        {
            file = path;
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] p = line.Split('\t');
                prefs[p[0]] = p[1] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)int.Parse(p[2]);
            }
        }
        static void Save()
        {
            if (file == null) return;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in prefs)
                lines.Add(pair.Key + "\t" + (pair.Value is float f ? "f\t" + f.ToString("R", CultureInfo.InvariantCulture) : "i\t" + pair.Value));
            File.WriteAllLines(file, lines);
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class GUI
    {
        /// <summary>
        /// Returns the text unchanged and only records it, where Unity returns what the user typed.
        /// </summary>
        public static string TextArea(Rect position, string text) { Engine.GuiDrawn.Add("TextArea:" + text); return text; }
        public static void DrawTexture(Rect position, Texture image) { Engine.GuiDrawn.Add("Texture:" + image?.name); }
    }

    public sealed class Event
    {
        public static Event current { get; } = new Event();
        public Vector2 mousePosition => new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string layerName) => System.Array.IndexOf(names, layerName);
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static void Quit() { Engine.QuitRequested = true; }
        internal static void Log(object message, LogType type) { logMessageReceived?.Invoke(message?.ToString(), "", type); }
        internal static void ClearLog() { logMessageReceived = null; }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message, LogType.Log); }
        public static void LogError(object message) { Application.Log(message, LogType.Error); }
    }

    public class Texture : Object { }
    public class Texture2D : Texture
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>
        /// Ignores the pivot, which Unity keeps on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, name = texture.name };
    }
    public class Font : Object { }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
        public bool flipX;
    }

    public class Animator : Behaviour
    {
        public string lastPlayed;
        [System.NonSerialized] Dictionary<string, float> floats;
        public void Play(string stateName) { lastPlayed = stateName; }
        public void SetFloat(string name, float value) { (floats ??= new Dictionary<string, float>())[name] = value; }
        public float GetFloat(string name) => floats != null && floats.TryGetValue(name, out float v) ? v : 0;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, maxDistance = 500, spatialBlend, dopplerLevel = 1;
        public bool loop;
        public AudioRolloffMode rolloffMode;
        public bool isPlaying { get; private set; }
        bool paused;
        /// <summary>
        /// isPlaying stays true until Pause or Stop, even with no clip or after a clip would end,
        /// unlike Unity.
        /// </summary>
        public void Play() { isPlaying = true; paused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { isPlaying = true; paused = false; } }
        public void Stop() { isPlaying = paused = false; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    // The tutorial's `using` of the render pipeline needs one type in this namespace.
    public class Light2D : Behaviour { }
}

namespace Cinemachine
{
    using UnityEngine;

    public struct LensSettings { public float OrthographicSize; }
    public class CinemachineComponentBase : MonoBehaviour { }
    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase { public float m_AmplitudeGain; }
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 5 };
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();
    }
}

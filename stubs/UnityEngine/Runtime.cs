// Stand-in for the Unity engine: input, time, the device, saved preferences, camera, sound and
// particles. No device is here: the host sets the input and screen, sounds and particles keep state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None, Escape }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public struct Touch
    {
        public TouchPhase phase;
    }

    /// <summary>
    /// State the host sets for a frame; downs, ups, keys and axes last that frame only.
    /// </summary>
    public static class Input
    {
        private static bool held, down, up;
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition;
        public static int touchCount;

        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        /// <summary>
        /// Every index gives a default touch, phase Began, even when touchCount is zero; Unity
        /// throws for an index past the touches.
        /// </summary>
        public static Touch GetTouch(int index) { return new Touch(); }

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out var value) ? value : 0f;
        }

        public static void SetMouseButton(bool pressed)
        {
            down = pressed && !held;
            up = !pressed && held;
            held = pressed;
        }

        public static void SetKey(KeyCode key)
        {
            keys.Add(key);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void EndFrame()
        {
            down = up = false;
            keys.Clear();
            axes.Clear();
        }
    }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float smoothDeltaTime;
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            // Always Android here, whatever the host runs on.
            get { return RuntimePlatform.Android; }
        }

        /// <summary>
        /// Set by Quit: the host ends.
        /// </summary>
        public static bool HasQuit;

        public static void OpenURL(string url)
        {
            // Only prints the address to standard output; Unity opens it in a browser or app.
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            HasQuit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    /// <summary>
    /// Kept in memory; Load and Save keep them in a file of the host's.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string file;

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }

        public static void Load(string path)
        {
            file = path;
            values.Clear();
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                var parts = line.Split(new[] { '\t' }, 3);
                values[parts[1]] = parts[0] == "i" ? int.Parse(parts[2]) : parts[0] == "f" ? float.Parse(parts[2], CultureInfo.InvariantCulture) : (object)parts[2];
            }
        }

        public static void Save()
        {
            if (file != null)
            {
                File.WriteAllLines(file, values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + kv.Key + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
            }
        }
    }

    public static class Screen
    {
        public static int width = 600;
        public static int height = 960;
        private static ScreenOrientation _orientation = ScreenOrientation.Portrait;

        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;

        /// <summary>
        /// Setting Portrait or Landscape turns the device: width and height swap to match.
        /// </summary>
        public static ScreenOrientation orientation
        {
            get { return _orientation; }
            set
            {
                _orientation = value;
                var portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                if (value != ScreenOrientation.AutoRotation && portrait != height > width)
                {
                    var w = width;
                    width = height;
                    height = w;
                }
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>
        /// A plain perspective: the screen point at depth z in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var h = 2f * position.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            var w = h * Screen.width / Screen.height;
            var local = new Vector3((position.x / Screen.width - 0.5f) * w, (position.y / Screen.height - 0.5f) * h, position.z);
            return transform.rotation * local + transform.position;
        }
    }

    public class AudioSource : Behaviour
    {
        public bool mute;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        /// <summary>
        /// The delay is ignored; Unity starts playing after it. Only Stop clears isPlaying here,
        /// while Unity also clears it when a non-looping clip ends.
        /// </summary>
        public void PlayDelayed(float delay) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>
    /// Plays when enabled and stays alive for duration seconds after a Play.
    /// </summary>
    public class ParticleSystem : Behaviour
    {
        public float duration = 2f;
        public bool enableEmission = true;
        private float playedAt = float.NegativeInfinity;

        public bool isStopped
        {
            get { return !IsAlive(true); }
        }

        public void Play(bool withChildren) { playedAt = Time.time; }
        public void Stop(bool withChildren) { playedAt = float.NegativeInfinity; }

        public bool IsAlive(bool withChildren)
        {
            // Alive for duration seconds after the last Play, whether or not emission is on; Unity
            // counts a system alive while it emits or has living particles.
            return Time.time - playedAt < duration;
        }

        private void OnEnable()
        {
            Play(true);
        }
    }
}

// Stand-in for the game engine, written from the calls that src/, example/ and tests/ make; it is not
// the engine's code. Maths, colours, logging, device settings, assets and JSON.
using System;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Gives plain versions of engine types for console runs; the notes below mark where they act
    /// otherwise than the engine.
    /// </summary>
    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    /// <summary>A rotation; Euler angles apply Z, then X, then Y, as in the engine.</summary>
    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion Euler(float x, float y, float z)
        {
            double rad = Math.PI / 360.0; // half angle in radians
            double cx = Math.Cos(x * rad), sx = Math.Sin(x * rad);
            double cy = Math.Cos(y * rad), sy = Math.Sin(y * rad);
            double cz = Math.Cos(z * rad), sz = Math.Sin(z * rad);
            return new Quaternion
            {
                x = (float)(sx * cy * cz + cx * sy * sz),
                y = (float)(cx * sy * cz - sx * cy * sz),
                z = (float)(cx * cy * sz - sx * sy * cz),
                w = (float)(cx * cy * cz + sx * sy * sz),
            };
        }

        /// <summary>The angles in degrees, each in [0, 360).</summary>
        public Vector3 eulerAngles
        {
            get
            {
                double sinX = Math.Clamp(2.0 * (w * x - y * z), -1.0, 1.0);
                double ex = Math.Asin(sinX);
                double ey = Math.Atan2(2.0 * (w * y + x * z), 1.0 - 2.0 * (x * x + y * y));
                double ez = Math.Atan2(2.0 * (w * z + x * y), 1.0 - 2.0 * (x * x + z * z));
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        private static float Degrees(double radians)
        {
            double degrees = radians * 180.0 / Math.PI % 360.0;
            return (float)(degrees < 0 ? degrees + 360.0 : degrees);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>Logs to the console.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>The device's screen; settable, so a phone or a tablet can be set up.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        /// <summary>
        /// dpi stays 96 until set, unlike Unity, which reports the device's value or 0 when
        /// unknown.
        /// </summary>
        public static float dpi { get; set; } = 96f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Resources
    {
        /// <summary>Nothing is loaded here, so the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    /// <summary>The real machine's figures.</summary>
    public static class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription;
        /// <summary>
        /// Derived from the memory available to the .NET garbage collector, which can be below the
        /// machine's physical memory that Unity reports.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }

    /// <summary>A sound player; nothing plays here.</summary>
    public class AudioSource : Behaviour
    {
        public bool isPlaying => false;
    }

    /// <summary>A blank placeholder image with a name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    /// <summary>JSON of public fields.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        /// <summary>
        /// System.Text.Json also writes public properties and needs no [Serializable], unlike
        /// Unity's JsonUtility, which serializes fields of serializable types only.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene activeScene = new Scene { name = "Main" };

        public static Scene GetActiveScene() => activeScene;

        /// <summary>Destroys the loaded scene's objects but the kept ones; the named scene, empty here, becomes the active one.</summary>
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject root in Host.roots.ToArray())
                if (!root.kept) Object.Destroy(root);
            // The active scene changes at once here, while in Unity a LoadScene call completes on
            // the next frame, so GetActiveScene still gives the old scene until then.
            activeScene = new Scene { name = sceneName };
        }
    }
}

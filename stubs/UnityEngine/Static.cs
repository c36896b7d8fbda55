// Stand-in for the Unity engine (static services and attributes): Debug, Time, Input, Application, Random, Handheld, GUIUtility, SerializeField and friends.
using System;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
        public static void Log(object message) => Write(message);
        public static void LogWarning(object message) => Write(message);
        /// <summary>
        /// Warnings and errors print just like Log; Unity keeps their severity.
        /// </summary>
        public static void LogError(object message) => Write(message);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        public static float time => (float)Engine.Now;
    }

    // Set by Engine.SetMouse; a button press or release lasts one Step.
    public static class Input
    {
        static bool down, up, nextDown, nextUp;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 is ever reported; other buttons always read false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        internal static void Set(Vector3 position, bool press, bool release) { mousePosition = position; nextDown |= press; nextUp |= release; }
        internal static void BeginFrame() { down = nextDown; up = nextUp; nextDown = nextUp = false; }
        internal static void EndFrame() => down = up = false;
        internal static void Clear() { down = up = nextDown = nextUp = false; mousePosition = Vector3.zero; }
    }

    public static class Application
    {
        // GAME_DATA_PATH (read each time) or "PersistentData" beside the Stubs assembly; created if missing.
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    var dir = Path.GetDirectoryName(typeof(Application).Assembly.Location);
                    path = Path.Combine(string.IsNullOrEmpty(dir) ? AppContext.BaseDirectory : dir, "PersistentData");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public static class Random
    {
        /// <summary>
        /// A fixed seed makes every run and every Reseed repeat the same sequence, unlike Unity,
        /// which seeds differently each launch.
        /// </summary>
        const int Seed = 12345;
        static System.Random rng = new System.Random(Seed);
        internal static void Reseed() => rng = new System.Random(Seed);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs a line; nothing vibrates.
        /// </summary>
        public static void Vibrate() => Debug.Log("Vibrate");
    }

    public static class GUIUtility
    {
        public static int hotControl { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// Takes a single type; Unity's RequireComponent also has constructors for two or three
        /// types.
        /// </summary>
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

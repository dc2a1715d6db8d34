// Stand-ins for Unity's small engine types: Vector3, Time, Random, Debug, Input, KeyCode,
// Application and the component attributes. Written for this project; not Unity's code.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public override string ToString()
        {
            // Coordinates are rounded to whole numbers here, so 0.4 prints as 0, while Unity
            // prints them with decimals.
            return string.Format("({0:0}, {1:0}, {2:0})", x, y, z);
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime { get; internal set; }
        /// <summary>
        /// This stub fixes the step at 0.02 s, which is Unity's default; Unity lets the project or
        /// code change it.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float time { get { return (float)World.now; } }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static int seed
        {
            set { random = new System.Random(value); }
        }

        /// <summary>
        /// The max is left out.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max > min ? random.Next(min, max) : min;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    /// <summary>
    /// Only these seven keys exist, and their numeric values are not Unity's, where A is 97, so a
    /// key cast to or from an int does not match Unity.
    /// </summary>
    public enum KeyCode
    {
        A,
        D,
        LeftArrow,
        RightArrow,
        LeftControl,
        RightControl,
        Escape,
    }

    /// <summary>
    /// Keys go down for one frame and up the next; axes stay where they were set.
    /// </summary>
    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis that was never set gives 0 in this stub, whereas Unity throws an
            // ArgumentException for an axis that is not set up.
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        /// <summary>
        /// For the start: the key goes down in the next frame and up in the one after.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void BeginFrame()
        {
            up = down;
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            pressed.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
        }
    }

    public static class Application
    {
        /// <summary>
        /// Destroys all but the DontDestroyOnLoad objects and builds the registered scene.
        /// </summary>
        public static void LoadLevel(string name)
        {
            World.LoadScene(name);
        }

        public static void Quit()
        {
            World.quit = true;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}

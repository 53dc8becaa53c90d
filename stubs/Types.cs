// Stand-ins for the Unity engine's value types and small services, not the engine itself: vectors,
// colours, Mathf, Random, Debug, AnimationCurve, Screen and Camera, with the members the scripts call.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);

        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);

        public static Color red => new Color(1, 0, 0);

        public static Color green => new Color(0, 1, 0);

        public static Color yellow => new Color(1, 0.92f, 0.016f);
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);

        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);

        public static float Floor(float f) => MathF.Floor(f);

        public static int RoundToInt(float f) => (int)MathF.Round(f);

        public static float MoveTowards(float current, float target, float maxDelta) {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>The maximum is left out.</summary>
        public static int Range(int min, int max) => min < max ? generator.Next(min, max) : min;

        /// <summary>Both ends can come out.</summary>
        public static float Range(float min, float max) => Math.Min(max, min + (float)generator.NextDouble() * (max - min));
    }

    public static class Debug
    {
        /// <summary>
        /// Log writes to standard error here, where Unity writes to its console and log file.
        /// LogError also adds an "Error: " prefix that Unity does not.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Interpolates linearly between its keys, and holds the end values outside them.</summary>
    public class AnimationCurve
    {
        private readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) {
            this.keys = keys.OrderBy(k => k.time).ToArray();
        }

        /// <summary>
        /// This stub draws straight lines between keys, whereas Unity's curves follow each key's
        /// tangents, so values between keys differ from the engine's.
        /// </summary>
        public float Evaluate(float time) {
            if (time <= keys[0].time) {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++) {
                if (time <= keys[i].time) {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>
    /// Here width is settable with a fixed default of 1024, while Unity's Screen.width is read-only
    /// and reports the real window.
    /// </summary>
    public static class Screen
    {
        /// <summary>Set by the host, from the player's -screen-width argument.</summary>
        public static int width { get; set; } = 1024;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 1;
    }
}

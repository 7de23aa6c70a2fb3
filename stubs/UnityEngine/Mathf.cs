// Stand-in for Unity's Mathf: float maths helpers.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Asin(float f) { return (float)Math.Asin(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int value) { return Math.Abs(value); }

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }

        // The signed difference target - current in degrees, in (-180, 180].
        public static float DeltaAngle(float current, float target)
        {
            float d = (float)((target - current) % 360.0);
            if (d > 180f) d -= 360f;
            else if (d <= -180f) d += 360f;
            return d;
        }

        // One frame of a critically damped spring pulling current to target (it settles in about
        // smoothTime); currentVelocity carries its speed from frame to frame. It never passes the target.
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            double stiffness = 2.0 / Math.Max(smoothTime, 1e-4f), t = Time.deltaTime;
            double offset = current - target;
            double drift = (currentVelocity + stiffness * offset) * t;
            // The decay here is the exact exponential, where Unity's SmoothDamp uses a polynomial
            // approximation of it, so positions and velocities come out slightly different from
            // Unity's for the same inputs.
            double decay = Math.Exp(-stiffness * t);
            double next = (offset + drift) * decay;
            currentVelocity = (float)((currentVelocity - stiffness * drift) * decay);
            if (next * offset < 0)
            {
                next = 0;
                currentVelocity = 0f;
            }
            return target + (float)next;
        }
    }
}

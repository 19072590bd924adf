// Stand-in for the Unity engine (not Unity's code): the math types that the game's scripts,
// the example and the tests call, computed for real.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 V)
        {
            return new Vector2(V.x, V.y);
        }
    }

    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3 : IEquatable<Vector3>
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
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }

        public float magnitude { get { return Mathf.Sqrt(Dot(this, this)); } }

        public Vector3 normalized
        {
            get
            {
                float Length = magnitude;
                return Length > 1e-5f ? this / Length : zero;
            }
        }

        public void Normalize()
        {
            this = normalized;
        }

        public static float Dot(Vector3 A, Vector3 B)
        {
            return A.x * B.x + A.y * B.y + A.z * B.z;
        }

        public static Vector3 Cross(Vector3 A, Vector3 B)
        {
            return new Vector3(A.y * B.z - A.z * B.y, A.z * B.x - A.x * B.z, A.x * B.y - A.y * B.x);
        }

        // A critically damped spring towards Target (x'' = -w^2 x - 2 w x', w = 2 / SmoothTime), solved
        // exactly over the frame; with MaxSpeed, the offset followed is at most MaxSpeed * SmoothTime long.
        public static Vector3 SmoothDamp(Vector3 Current, Vector3 Target, ref Vector3 CurrentVelocity, float SmoothTime, float MaxSpeed = float.PositiveInfinity)
        {
            float DeltaTime = Time.deltaTime;
            float Omega = 2f / Mathf.Max(0.0001f, SmoothTime);
            // Uses the exact exponential; Unity's SmoothDamp uses a polynomial approximation of
            // this decay instead, so results differ slightly from Unity's.
            float Decay = (float)Math.Exp(-Omega * DeltaTime);
            Vector3 Offset = Current - Target;
            float MaxOffset = MaxSpeed * Mathf.Max(0.0001f, SmoothTime);
            if (Offset.magnitude > MaxOffset)
            {
                Offset = Offset.normalized * MaxOffset;
            }
            Vector3 Impulse = (CurrentVelocity + Omega * Offset) * DeltaTime;
            CurrentVelocity = (CurrentVelocity - Omega * Impulse) * Decay;
            Vector3 Result = Current - Offset + (Offset + Impulse) * Decay;
            if (Dot(Target - Current, Result - Target) > 0f)
            {
                CurrentVelocity = zero;
                return Target;
            }
            return Result;
        }

        public static Vector3 operator +(Vector3 A, Vector3 B) { return new Vector3(A.x + B.x, A.y + B.y, A.z + B.z); }
        public static Vector3 operator -(Vector3 A, Vector3 B) { return new Vector3(A.x - B.x, A.y - B.y, A.z - B.z); }
        public static Vector3 operator *(Vector3 A, float F) { return new Vector3(A.x * F, A.y * F, A.z * F); }
        public static Vector3 operator *(float F, Vector3 A) { return A * F; }
        public static Vector3 operator /(Vector3 A, float F) { return new Vector3(A.x / F, A.y / F, A.z / F); }

        public bool Equals(Vector3 Other)
        {
            return x == Other.x && y == Other.y && z == Other.z;
        }

        public override bool Equals(object Other)
        {
            return Other is Vector3 && Equals((Vector3)Other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion AngleAxis(float Angle, Vector3 Axis)
        {
            Vector3 V = Axis.normalized * Mathf.Sin(0.5f * Angle * Mathf.Deg2Rad);
            return new Quaternion(V.x, V.y, V.z, Mathf.Cos(0.5f * Angle * Mathf.Deg2Rad));
        }

        // Rotates around z first, then x, then y.
        public static Quaternion Euler(Vector3 Angles)
        {
            return AngleAxis(Angles.y, Vector3.up) * AngleAxis(Angles.x, new Vector3(1f, 0f, 0f)) * AngleAxis(Angles.z, Vector3.forward);
        }

        // The angles of Euler, each in [0, 360).
        public Vector3 eulerAngles
        {
            get
            {
                float SinX = Mathf.Clamp(2f * (x * w - y * z), -1f, 1f);
                float AngleX = (float)Math.Asin(SinX);
                float AngleY;
                float AngleZ = 0f;
                if (Mathf.Abs(SinX) > 0.9999f)
                {
                    AngleY = Mathf.Atan2(2f * (y * w - x * z), 1f - 2f * (y * y + z * z));
                }
                else
                {
                    AngleY = Mathf.Atan2(2f * (x * z + y * w), 1f - 2f * (x * x + y * y));
                    AngleZ = Mathf.Atan2(2f * (x * y + z * w), 1f - 2f * (x * x + z * z));
                }
                return new Vector3(Wrap(AngleX * Mathf.Rad2Deg), Wrap(AngleY * Mathf.Rad2Deg), Wrap(AngleZ * Mathf.Rad2Deg));
            }
        }

        public static Quaternion LookRotation(Vector3 Forward, Vector3 Up)
        {
            if (Forward.magnitude < 1e-6f)
            {
                // A zero Forward gives identity silently here; Unity also returns identity but
                // logs a message.
                return identity;
            }
            Vector3 Z = Forward.normalized;
            Vector3 X = Vector3.Cross(Up, Z).normalized;
            if (X.magnitude < 0.5f)
            {
                X = new Vector3(1f, 0f, 0f);
            }
            Vector3 Y = Vector3.Cross(Z, X);
            float Trace = X.x + Y.y + Z.z;
            if (Trace > 0f)
            {
                float S = Mathf.Sqrt(Trace + 1f) * 2f;
                return new Quaternion((Y.z - Z.y) / S, (Z.x - X.z) / S, (X.y - Y.x) / S, 0.25f * S);
            }
            if (X.x > Y.y && X.x > Z.z)
            {
                float S = Mathf.Sqrt(1f + X.x - Y.y - Z.z) * 2f;
                return new Quaternion(0.25f * S, (Y.x + X.y) / S, (Z.x + X.z) / S, (Y.z - Z.y) / S);
            }
            if (Y.y > Z.z)
            {
                float S = Mathf.Sqrt(1f + Y.y - X.x - Z.z) * 2f;
                return new Quaternion((Y.x + X.y) / S, 0.25f * S, (Z.y + Y.z) / S, (Z.x - X.z) / S);
            }
            {
                float S = Mathf.Sqrt(1f + Z.z - X.x - Y.y) * 2f;
                return new Quaternion((Z.x + X.z) / S, (Z.y + Y.z) / S, 0.25f * S, (X.y - Y.x) / S);
            }
        }

        public static float Angle(Quaternion A, Quaternion B)
        {
            float Dot = Mathf.Min(Mathf.Abs(A.x * B.x + A.y * B.y + A.z * B.z + A.w * B.w), 1f);
            return Dot > 1f - 1e-6f ? 0f : 2f * (float)Math.Acos(Dot) * Mathf.Rad2Deg;
        }

        // Turns From towards To by at most MaxDegreesDelta; To itself once it is within reach.
        public static Quaternion RotateTowards(Quaternion From, Quaternion To, float MaxDegreesDelta)
        {
            float Total = Angle(From, To);
            if (Total <= MaxDegreesDelta)
            {
                return To;
            }
            float T = MaxDegreesDelta / Total;
            float Dot = From.x * To.x + From.y * To.y + From.z * To.z + From.w * To.w;
            if (Dot < 0f)
            {
                To = new Quaternion(-To.x, -To.y, -To.z, -To.w);
                Dot = -Dot;
            }
            float Theta = (float)Math.Acos(Mathf.Min(Dot, 1f));
            float Sin = Mathf.Sin(Theta);
            float A = Mathf.Sin((1f - T) * Theta) / Sin;
            float B = Mathf.Sin(T * Theta) / Sin;
            return new Quaternion(A * From.x + B * To.x, A * From.y + B * To.y, A * From.z + B * To.z, A * From.w + B * To.w);
        }

        public static Quaternion Inverse(Quaternion Q)
        {
            return new Quaternion(-Q.x, -Q.y, -Q.z, Q.w);
        }

        public static Quaternion operator *(Quaternion A, Quaternion B)
        {
            return new Quaternion(
                A.w * B.x + A.x * B.w + A.y * B.z - A.z * B.y,
                A.w * B.y - A.x * B.z + A.y * B.w + A.z * B.x,
                A.w * B.z + A.x * B.y - A.y * B.x + A.z * B.w,
                A.w * B.w - A.x * B.x - A.y * B.y - A.z * B.z);
        }

        public static Vector3 operator *(Quaternion Q, Vector3 V)
        {
            Vector3 U = new Vector3(Q.x, Q.y, Q.z);
            Vector3 T = 2f * Vector3.Cross(U, V);
            return V + Q.w * T + Vector3.Cross(U, T);
        }

        private static float Wrap(float Degrees)
        {
            Degrees %= 360f;
            if (Degrees < 0f)
            {
                Degrees += 360f;
            }
            return Degrees >= 360f ? 0f : Degrees;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float F) { return Math.Abs(F); }
        public static float Sqrt(float F) { return (float)Math.Sqrt(F); }
        public static float Sin(float F) { return (float)Math.Sin(F); }
        public static float Cos(float F) { return (float)Math.Cos(F); }
        public static float Atan2(float Y, float X) { return (float)Math.Atan2(Y, X); }
        public static float Min(float A, float B) { return Math.Min(A, B); }
        public static int Min(int A, int B) { return Math.Min(A, B); }
        public static float Max(float A, float B) { return Math.Max(A, B); }
        public static int FloorToInt(float F) { return (int)Math.Floor(F); }
        public static int RoundToInt(float F) { return (int)Math.Round(F); }
        /// <summary>
        /// System.Math.Clamp throws ArgumentException when Min exceeds Max, unlike Unity's
        /// Mathf.Clamp, which does not throw; Repeat with a negative Length reaches this.
        /// </summary>
        public static float Clamp(float Value, float Min, float Max) { return Math.Clamp(Value, Min, Max); }
        public static float Clamp01(float Value) { return Math.Clamp(Value, 0f, 1f); }
        public static float Lerp(float A, float B, float T) { return A + (B - A) * Clamp01(T); }

        public static float InverseLerp(float A, float B, float Value)
        {
            return A != B ? Clamp01((Value - A) / (B - A)) : 0f;
        }

        public static float Repeat(float T, float Length)
        {
            return Clamp(T - (float)Math.Floor(T / Length) * Length, 0f, Length);
        }
    }

    public struct Bounds
    {
        public Vector3 min { get; private set; }
        public Vector3 max { get; private set; }
        public Vector3 size { get { return max - min; } }

        public void SetMinMax(Vector3 Min, Vector3 Max)
        {
            min = Min;
            max = Max;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f); } }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f) };

        public void SetKeys(GradientColorKey[] ColorKeys, GradientAlphaKey[] AlphaKeys)
        {
            colorKeys = ColorKeys;
            alphaKeys = AlphaKeys;
        }

        // Interpolates between the keys that surround Time (keys sorted by time).
        public Color Evaluate(float Time)
        {
            Color Result = colorKeys[0].color;
            for (int I = 1; I < colorKeys.Length && colorKeys[I - 1].time < Time; I++)
            {
                float T = Mathf.InverseLerp(colorKeys[I - 1].time, colorKeys[I].time, Time);
                Color From = colorKeys[I - 1].color;
                Color To = colorKeys[I].color;
                Result = new Color(Mathf.Lerp(From.r, To.r, T), Mathf.Lerp(From.g, To.g, T), Mathf.Lerp(From.b, To.b, T));
            }
            Result.a = alphaKeys[0].alpha;
            for (int I = 1; I < alphaKeys.Length && alphaKeys[I - 1].time < Time; I++)
            {
                Result.a = Mathf.Lerp(alphaKeys[I - 1].alpha, alphaKeys[I].alpha, Mathf.InverseLerp(alphaKeys[I - 1].time, alphaKeys[I].time, Time));
            }
            return Result;
        }
    }

    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int Seed)
        {
            // A seed gives System.Random's sequence, not the one Unity produces for the same seed.
            s_Random = new System.Random(Seed);
        }

        /// <summary>
        /// NextDouble stays below 1, so value is never 1 and the float Range never returns Max;
        /// Unity's Random.value and float Random.Range both include their upper bound.
        /// </summary>
        public static float value { get { return (float)s_Random.NextDouble(); } }

        // Max excluded.
        public static int Range(int Min, int Max)
        {
            return Max > Min ? s_Random.Next(Min, Max) : Min;
        }

        public static float Range(float Min, float Max)
        {
            return Min + (Max - Min) * value;
        }
    }
}

// Stands in for the Unity engine (namespace UnityEngine): the maths that src/ calls, in Unity's
// conventions (left-handed, +Z forward, +Y up, +X right, angles in degrees), handed to System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine {
	/// <summary>
	/// Equality here compares each field exactly, unlike Unity's == on Vector3, which treats
	/// vectors closer than about 1e-5 as equal.
	/// </summary>
	public record struct Vector3(float x, float y, float z = 0) {
		public static readonly Vector3 zero = new(0, 0), up = new(0, 1), down = new(0, -1), right = new(1, 0), forward = new(0, 0, 1);
		public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
		public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
		public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
		public static Vector3 operator *(Vector3 a, float f) => (N.Vector3)a * f;
		public static Vector3 operator *(float f, Vector3 a) => (N.Vector3)a * f;
		public static Vector3 operator /(Vector3 a, float f) => (N.Vector3)a / f;
		public float magnitude => ((N.Vector3)this).Length();
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a, b);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion {
		private N.Quaternion q;
		private Quaternion(N.Quaternion q) { this.q = q; }
		public static readonly Quaternion identity = new(N.Quaternion.Identity);
		public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
		public static Vector3 operator *(Quaternion a, Vector3 v) => N.Vector3.Transform(v, a.q);
		public static Quaternion Inverse(Quaternion a) => new(N.Quaternion.Inverse(a.q));
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new(N.Quaternion.Lerp(a.q, b.q, Mathf.Clamp(t, 0, 1)));
		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegrees) {
			float angle = 2 * MathF.Acos(Math.Min(1, Math.Abs(N.Quaternion.Dot(from.q, to.q)))) * 180 / MathF.PI;
			return angle < 1e-3f ? to : new(N.Quaternion.Slerp(from.q, to.q, Math.Min(1, maxDegrees / angle)));
		}
		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
		// The rotation that turns +Z to forward and +Y toward up; straight up or down keeps +X as right.
		public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
			N.Vector3 f = N.Vector3.Normalize(forward), r = N.Vector3.Cross(up, f);
			r = r.LengthSquared() < 1e-8f ? N.Vector3.UnitX : N.Vector3.Normalize(r);
			var u = N.Vector3.Cross(f, r);
			return new(N.Quaternion.CreateFromRotationMatrix(new(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
		}
		public void SetLookRotation(Vector3 view, Vector3 up) { this = LookRotation(view, up); }
	}

	public static class Mathf {
		public static float Round(float f) => MathF.Round(f);
		public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
		public static float InverseLerp(float a, float b, float v) => a == b ? 0 : Clamp((v - a) / (b - a), 0, 1);
		public static float SmoothStep(float from, float to, float t) {
			t = Clamp(t, 0, 1);
			t = -2 * t * t * t + 3 * t * t;
			return to * t + from * (1 - t);
		}
	}

	public static class Random {
		/// <summary>
		/// Seeded with 1 and reseeded by Engine.Reset, so every run draws the same sequence; Unity
		/// picks a different seed at startup.
		/// </summary>
		internal static System.Random s_rng = new(1);
		public static int Range(int min, int max) => s_rng.Next(min, max);
		/// <summary>
		/// The max is never returned here, because NextDouble stays below 1, while Unity's float
		/// Range includes max.
		/// </summary>
		public static float Range(float min, float max) => min + (max - min) * (float)s_rng.NextDouble();
	}

	public record struct Color(float r, float g, float b, float a = 1) {
		public static Color Lerp(Color a, Color b, float t) {
			t = Mathf.Clamp(t, 0, 1);
			return new(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
	}

	public record struct Rect(float x, float y, float width, float height);
}

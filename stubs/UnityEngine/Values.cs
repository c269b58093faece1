// Stand-in for the Unity engine, not the engine itself: value types and static helpers; the vector math is handed on to System.Numerics.
using System;
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static implicit operator N.Vector3 (Vector3 v) => new N.Vector3 (v.x, v.y, v.z);
		public static implicit operator Vector3 (N.Vector3 v) => new Vector3 (v.X, v.Y, v.Z);
		public static Vector3 zero => new Vector3 ();
		public static Vector3 up => N.Vector3.UnitY;
		public static Vector3 right => N.Vector3.UnitX;
		public static Vector3 forward => N.Vector3.UnitZ;
		public float magnitude => ((N.Vector3)this).Length ();
		internal Vector3 normalized => magnitude == 0 ? zero : N.Vector3.Normalize (this);
		public static Vector3 operator + (Vector3 a, Vector3 b) => N.Vector3.Add (a, b);
		public static Vector3 operator - (Vector3 a, Vector3 b) => N.Vector3.Subtract (a, b);
		public static Vector3 operator * (Vector3 a, float d) => N.Vector3.Multiply (a, d);
		public static float Distance (Vector3 a, Vector3 b) => N.Vector3.Distance (a, b);

		public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta) {
			Vector3 delta = target - current;
			return delta.magnitude <= maxDistanceDelta ? target : current + delta.normalized * maxDistanceDelta;
		}

		public override string ToString () => $"({x:0.0}, {y:0.0}, {z:0.0})";
	}

	public struct Quaternion {
		const float Deg = MathF.PI / 180;
		N.Quaternion value;

		Quaternion (N.Quaternion value) {
			this.value = value;
		}

		public static Quaternion identity => new Quaternion (N.Quaternion.Identity);
		public static Quaternion Euler (float x, float y, float z) => new Quaternion (N.Quaternion.CreateFromYawPitchRoll (y * Deg, x * Deg, z * Deg));
		public static Vector3 operator * (Quaternion rotation, Vector3 point) => N.Vector3.Transform (point, rotation.value);

		/// <summary>
		/// Turns +Z onto forward; a zero forward gives identity, as in the engine.
		/// </summary>
		public static Quaternion LookRotation (Vector3 forward, Vector3 upwards) {
			// upwards is ignored and roll stays 0; Unity uses upwards to orient the result.
			Vector3 f = forward.normalized;
			return forward.magnitude == 0 ? identity : Euler (-MathF.Asin (f.y) / Deg, MathF.Atan2 (f.x, f.z) / Deg, 0);
		}

		public static Quaternion RotateTowards (Quaternion from, Quaternion to, float maxDegreesDelta) {
			float angle = 2 * MathF.Acos (Math.Min (1, Math.Abs (N.Quaternion.Dot (from.value, to.value)))) / Deg;
			return angle <= maxDegreesDelta ? to : new Quaternion (N.Quaternion.Slerp (from.value, to.value, maxDegreesDelta / angle));
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Bounds {
		public Vector3 min, max;
	}

	public static class Mathf {
		public static float Max (float a, float b) => Math.Max (a, b);
	}

	public static class Random {
		static System.Random random = new System.Random ();
		public static int seed { set => random = new System.Random (value); }
		public static int Range (int min, int max) => random.Next (min, max);
		/// <summary>
		/// Excludes max, as NextDouble stays below 1; Unity's float Range can return max.
		/// </summary>
		public static float Range (float min, float max) => min + (float)random.NextDouble () * (max - min);
	}

	public static class Time {
		public static float time { get; internal set; }
		/// <summary>
		/// Fixed at 1/50 s to match Host.Step; in Unity it is the measured time of the last frame.
		/// </summary>
		public static float deltaTime => 1 / 50f;
	}

	public static class Debug {
		public static void Log (object message) => Console.WriteLine ($"{Time.time,6:0.00}s  {message}");
		public static void LogError (object message) => Log (message);
	}

	public struct LayerMask {
		static Dictionary<string, int> layers = new Dictionary<string, int> ();
		/// <summary>
		/// An unknown name is given the next free number; Unity returns −1 for a layer that is not
		/// defined.
		/// </summary>
		public static int NameToLayer (string layerName) => layers.TryGetValue (layerName, out int layer) ? layer : layers [layerName] = layers.Count + 1;
	}
}

// Stand-in for the Unity engine's value types and small services (UnityEngine), which can't be had
// here: only the members that src/ and the console host use.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { return magnitude > 0 ? this * (1 / magnitude) : zero; } }
		public void Normalize() { this = normalized; }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public static class Random
	{
		static readonly System.Random numbers = new System.Random();

		public static float Range(float minInclusive, float maxInclusive)
		{
			// NextDouble stays below 1, so maxInclusive is never returned, unlike Unity's float
			// Range.
			return minInclusive + (float)numbers.NextDouble() * (maxInclusive - minInclusive);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					var point = new Vector3(Range(-1, 1), Range(-1, 1), Range(-1, 1));
					if (point.magnitude <= 1)
						return point;
				}
			}
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at 1/60 s. In Unity this is the measured length of the last frame.
		/// </summary>
		public static float deltaTime { get { return 1f / 60; } }
	}

	public enum KeyCode { D, M, R, S }

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}
}

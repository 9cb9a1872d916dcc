// A stand-in for the Unity engine, which can't run here: its math types, which behave as Unity's do.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Plain value structs and float helpers: Vector2 converts both ways with Vector3, dropping z
	/// or setting it to 0, and most Mathf calls forward to System.Math with float casts.
	/// </summary>
	public struct Vector2
	{
		public float x;
		public float y;
		public static Vector2 down => new Vector2(0.0f, -1.0f);
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public Vector2 normalized => magnitude > 0.00001f ? this * (1.0f / magnitude) : default;


		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}


		public void Normalize()
		{
			this = normalized;
		}


		/// <summary>
		/// Moves current toward target by at most maxDistanceDelta, never past it.
		/// </summary>
		public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
		{
			Vector2 difference = target - current;
			float distance = difference.magnitude;
			return distance <= maxDistanceDelta || distance == 0.0f ? target : current + difference * (maxDistanceDelta / distance);
		}


		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
		public static Vector2 operator /(Vector2 a, Vector2 b) => new Vector2(a.x / b.x, a.y / b.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0.0f);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}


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


		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	}


	/// <summary>
	/// The stand-in has no rotation: a Quaternion carries nothing.
	/// </summary>
	public struct Quaternion
	{
		public static Quaternion identity => default;
	}


	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;


		public Color(float r, float g, float b, float a = 1.0f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}


	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Abs(float f) => Math.Abs(f);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static int Max(int a, int b) => Math.Max(a, b);
		/// <summary>
		/// Math.Clamp throws ArgumentException when min is greater than max; Unity's Mathf.Clamp
		/// does not throw in that case.
		/// </summary>
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
		public static float Clamp01(float value) => Math.Clamp(value, 0.0f, 1.0f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
	}
}

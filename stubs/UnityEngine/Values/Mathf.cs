// Stand-in for UnityEngine.Mathf and UnityEngine.Random (Unity engine): float maths and a seedable random source.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public static int Abs(int v) => Math.Abs(v);
		public static float Abs(float v) => Math.Abs(v);
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		// Takes the shorter way round: the difference is wrapped into (-180, 180].
		public static float LerpAngle(float a, float b, float t)
		{
			float delta = ((b - a) % 360f + 360f) % 360f;
			return a + (delta > 180f ? delta - 360f : delta) * Clamp01(t);
		}
		public static float Floor(float v) => (float)Math.Floor(v);
		public static int FloorToInt(float v) => (int)Math.Floor(v);
		public static int CeilToInt(float v) => (int)Math.Ceiling(v);
		public static float Round(float v) => (float)Math.Round(v);
		public static float Sqrt(float v) => (float)Math.Sqrt(v);

		public static bool Approximately(float a, float b) =>
			Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
	}

	public static class Random
	{
		static System.Random _rng = new System.Random();
		static int _seed;

		// Setting the seed makes the sequence repeatable (tests).
		public static int seed
		{
			get { return _seed; }
			set { _seed = value; _rng = new System.Random(value); }
		}

		// A float in [0, 1] inclusive, as Unity's.
		public static float value => (float)(_rng.Next(0, 0x1000001) / (double)0x1000000);

		// Max is exclusive (min when min == max).
		public static int Range(int min, int max) => min < max ? _rng.Next(min, max) : min > max ? _rng.Next(max + 1, min + 1) : min;
	}
}

// Stand-in helper for the Unity engine's transform maths (quaternions and Unity's Z-X-Y Euler order).
using System;

namespace UnityEngine
{
	static class TMath
	{
		const float Deg = (float)(180.0 / Math.PI), Rad = (float)(Math.PI / 180.0);

		internal static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		internal static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			Quaternion r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0f)), Inverse(q));
			return new Vector3(r.x, r.y, r.z);
		}

		internal static Quaternion Euler(Vector3 e)
		{
			Quaternion Axis(float a, float x, float y, float z)
			{
				float h = a * Rad / 2f, s = (float)Math.Sin(h);
				return new Quaternion(x * s, y * s, z * s, (float)Math.Cos(h));
			}
			return Mul(Mul(Axis(e.y, 0, 1, 0), Axis(e.x, 1, 0, 0)), Axis(e.z, 0, 0, 1));
		}

		internal static Vector3 ToEuler(Quaternion q)
		{
			float sx = 2f * (q.w * q.x - q.y * q.z);
			float x = (float)Math.Asin(Math.Max(-1f, Math.Min(1f, sx)));
			float y = (float)Math.Atan2(2f * (q.w * q.y + q.x * q.z), 1f - 2f * (q.x * q.x + q.y * q.y));
			float z = (float)Math.Atan2(2f * (q.w * q.z + q.x * q.y), 1f - 2f * (q.x * q.x + q.z * q.z));
			return new Vector3(Wrap(x * Deg), Wrap(y * Deg), Wrap(z * Deg));
		}
		static float Wrap(float a) => a < 0f ? a + 360f : a >= 360f ? a - 360f : a;

		internal static Quaternion LookRotation(Vector3 f, Vector3 up)
		{
			Vector3 z = Norm(f), x = Norm(Cross(up, z)), y = Cross(z, x);
			if (x.x == 0f && x.y == 0f && x.z == 0f)
				return Quaternion.identity;
			float t = x.x + y.y + z.z;
			if (t > 0f)
			{
				float s = (float)Math.Sqrt(t + 1f) * 2f;
				return new Quaternion((y.z - z.y) / s, (z.x - x.z) / s, (x.y - y.x) / s, s / 4f);
			}
			if (x.x > y.y && x.x > z.z)
			{
				float s = (float)Math.Sqrt(1f + x.x - y.y - z.z) * 2f;
				return new Quaternion(s / 4f, (y.x + x.y) / s, (z.x + x.z) / s, (y.z - z.y) / s);
			}
			if (y.y > z.z)
			{
				float s = (float)Math.Sqrt(1f + y.y - x.x - z.z) * 2f;
				return new Quaternion((y.x + x.y) / s, s / 4f, (z.y + y.z) / s, (z.x - x.z) / s);
			}
			float s2 = (float)Math.Sqrt(1f + z.z - x.x - y.y) * 2f;
			return new Quaternion((z.x + x.z) / s2, (z.y + y.z) / s2, s2 / 4f, (x.y - y.x) / s2);
		}

		static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		static Vector3 Norm(Vector3 v)
		{
			float m = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
			return m < 1e-6f ? new Vector3(0f, 0f, 0f) : new Vector3(v.x / m, v.y / m, v.z / m);
		}
	}
}

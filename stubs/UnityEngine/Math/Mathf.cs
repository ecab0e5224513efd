// Stand-in for UnityEngine.Mathf: the engine's float maths, for the game's calls.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI * 2f / 360f;
		public const float Rad2Deg = 1f / Deg2Rad;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Exp(float power) { return (float)Math.Exp(power); }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		/// <summary>Rounds to nearest; halves go to the even number (banker's rounding), as in the engine.</summary>
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		/// <summary>Rounds to nearest; halves go to the even number (banker's rounding), as in the engine.</summary>
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				value = min;
			}
			else if (value > max)
			{
				value = max;
			}
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
			{
				value = min;
			}
			else if (value > max)
			{
				value = max;
			}
			return value;
		}

		public static float Clamp01(float value)
		{
			if (value < 0f)
			{
				return 0f;
			}
			if (value > 1f)
			{
				return 1f;
			}
			return value;
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static float LerpUnclamped(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		/// <summary>The shortest signed difference from current to target, in degrees (-180..180).</summary>
		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			return delta > 180f ? delta - 360f : delta;
		}

		/// <summary>Wraps t into 0..length.</summary>
		public static float Repeat(float t, float length)
		{
			return Clamp(t - Floor(t / length) * length, 0f, length);
		}

		/// <summary>Whether two floats are equal within a small relative tolerance (used by Plane.Raycast).</summary>
		internal static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
		}

		/// <summary>Smooth 2D gradient noise, roughly in 0..1; repeats every 256 units.</summary>
		public static float PerlinNoise(float x, float y)
		{
			return PerlinNoise2D.Sample(x, y);
		}
	}

	/// <summary>Classic 2D gradient noise on a fixed permutation table, scaled into 0..1.</summary>
	static class PerlinNoise2D
	{
		static readonly int[] perm = BuildPermutation();

		static int[] BuildPermutation()
		{
			int[] p = new int[256];
			for (int i = 0; i < 256; i++)
			{
				p[i] = i;
			}
			// Fixed shuffle from a small linear congruential generator, so the noise is the same every run.
			uint state = 0x9E3779B9u;
			for (int i = 255; i > 0; i--)
			{
				state = state * 1664525u + 1013904223u;
				int j = (int)((state >> 8) % (uint)(i + 1));
				int t = p[i];
				p[i] = p[j];
				p[j] = t;
			}
			int[] doubled = new int[512];
			for (int i = 0; i < 512; i++)
			{
				doubled[i] = p[i & 255];
			}
			return doubled;
		}

		static double Fade(double t)
		{
			return t * t * t * (t * (t * 6.0 - 15.0) + 10.0);
		}

		static double Grad(int hash, double x, double y)
		{
			switch (hash & 7)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		internal static float Sample(float fx, float fy)
		{
			double x = fx;
			double y = fy;
			double x0 = Math.Floor(x);
			double y0 = Math.Floor(y);
			int xi = (int)((long)x0 & 255);
			int yi = (int)((long)y0 & 255);
			double xf = x - x0;
			double yf = y - y0;
			double u = Fade(xf);
			double v = Fade(yf);

			int aa = perm[perm[xi] + yi];
			int ab = perm[perm[xi] + yi + 1];
			int ba = perm[perm[xi + 1] + yi];
			int bb = perm[perm[xi + 1] + yi + 1];

			double x1 = Lerp(Grad(aa, xf, yf), Grad(ba, xf - 1.0, yf), u);
			double x2 = Lerp(Grad(ab, xf, yf - 1.0), Grad(bb, xf - 1.0, yf - 1.0), u);
			double n = Lerp(x1, x2, v);

			// n lies within about -1..1; map it into 0..1.
			double value = (n + 1.0) * 0.5;
			return (float)Math.Clamp(value, 0.0, 1.0);
		}

		static double Lerp(double a, double b, double t)
		{
			return a + (b - a) * t;
		}
	}
}

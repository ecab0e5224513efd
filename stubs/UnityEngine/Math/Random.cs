// Stand-in for UnityEngine.Random: the engine's global random numbers, backed by System.Random.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static readonly object sync = new object();
		static int s_Seed = Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		/// <summary>Setting the seed restarts the sequence, so the same seed gives the same numbers.</summary>
		public static int seed
		{
			get { lock (sync) { return s_Seed; } }
			set
			{
				lock (sync)
				{
					s_Seed = value;
					s_Rng = new System.Random(value);
				}
			}
		}

		/// <summary>A number in 0..1, both ends included.</summary>
		public static float value
		{
			get
			{
				lock (sync)
				{
					return s_Rng.Next(0x1000001) / (float)0x1000000;
				}
			}
		}

		/// <summary>A float in min..max, both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>An int from min (included) to max (excluded); min when they are equal.</summary>
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			lock (sync)
			{
				if (min < max)
				{
					return (int)(min + s_Rng.NextInt64((long)max - min));
				}
				return (int)(max + 1 + s_Rng.NextInt64((long)min - max));
			}
		}

		/// <summary>A uniformly spread point inside the circle of radius 1.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle;
				double radius;
				lock (sync)
				{
					angle = s_Rng.NextDouble() * 2.0 * Math.PI;
					radius = Math.Sqrt(s_Rng.NextDouble());
				}
				return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
			}
		}

		/// <summary>A uniformly spread point inside the sphere of radius 1.</summary>
		public static Vector3 insideUnitSphere
		{
			get
			{
				lock (sync)
				{
					while (true)
					{
						double x = s_Rng.NextDouble() * 2.0 - 1.0;
						double y = s_Rng.NextDouble() * 2.0 - 1.0;
						double z = s_Rng.NextDouble() * 2.0 - 1.0;
						if (x * x + y * y + z * z <= 1.0)
						{
							return new Vector3((float)x, (float)y, (float)z);
						}
					}
				}
			}
		}
	}
}

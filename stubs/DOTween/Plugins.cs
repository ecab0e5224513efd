// Stand-in for DOTween's plugins: the interpolation of each kind of value the game tweens, and the shake.
using System;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins
{
	public sealed class FloatPlugin : ABSTweenPlugin<float, float, FloatOptions>
	{
		internal static readonly FloatPlugin Instance = new FloatPlugin();

		internal override float Evaluate(float start, float end, float eased)
		{
			// This is always a plain lerp. DOTween's version also rounds the value when snapping
			// is set, an option that FloatOptions lacks here.
			return start + (end - start) * eased;
		}

		internal override float Add(float start, float by)
		{
			return start + by;
		}
	}

	public sealed class IntPlugin : ABSTweenPlugin<int, int, NoOptions>
	{
		internal static readonly IntPlugin Instance = new IntPlugin();

		internal override int Evaluate(int start, int end, float eased)
		{
			return (int)Math.Round(start + (end - start) * (double)eased);
		}

		internal override int Add(int start, int by)
		{
			return start + by;
		}
	}

	public sealed class Vector3Plugin : ABSTweenPlugin<Vector3, Vector3, VectorOptions>
	{
		internal static readonly Vector3Plugin Instance = new Vector3Plugin();

		internal override Vector3 Evaluate(Vector3 start, Vector3 end, float eased)
		{
			// Every axis moves here. DOTween can also lock axes or snap values through
			// VectorOptions, which is empty here.
			return start + (end - start) * eased;
		}

		internal override Vector3 Add(Vector3 start, Vector3 by)
		{
			return start + by;
		}
	}

	public sealed class Vector4Plugin : ABSTweenPlugin<Vector4, Vector4, VectorOptions>
	{
		internal static readonly Vector4Plugin Instance = new Vector4Plugin();

		internal override Vector4 Evaluate(Vector4 start, Vector4 end, float eased)
		{
			return start + (end - start) * eased;
		}

		internal override Vector4 Add(Vector4 start, Vector4 by)
		{
			return start + by;
		}
	}

	public sealed class ColorPlugin : ABSTweenPlugin<Color, Color, ColorOptions>
	{
		internal static readonly ColorPlugin Instance = new ColorPlugin();

		internal override Color Evaluate(Color start, Color end, float eased)
		{
			// All four channels move here, whereas DOTween can limit the tween to alpha through
			// ColorOptions.
			return start + (end - start) * eased;
		}

		internal override Color Add(Color start, Color by)
		{
			return start + by;
		}
	}

	/// <summary>
	/// A shake: the start position plus random offsets in the XY plane, drawn once per tween, that turn about by
	/// 180 degrees give or take the randomness each step, shrink to zero when fading out, and end at zero.
	/// </summary>
	internal sealed class ShakePlugin : ABSTweenPlugin<Vector3, Vector3, VectorOptions>
	{
		readonly Vector3[] mOffsets;

		internal ShakePlugin(float duration, float strength, int vibrato, float randomness, bool fadeOut)
		{
			int steps = Math.Max(2, (int)(vibrato * duration));
			mOffsets = new Vector3[steps + 1];
			float angle = UnityEngine.Random.Range(0f, 360f);
			for (int i = 1; i < steps; i++)
			{
				float size = fadeOut ? strength * (steps - i) / steps : strength;
				double rad = angle * Math.PI / 180.0;
				mOffsets[i] = new Vector3((float)Math.Cos(rad) * size, (float)Math.Sin(rad) * size, 0f);
				angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
			}
		}

		internal override Vector3 Evaluate(Vector3 start, Vector3 end, float eased)
		{
			int steps = mOffsets.Length - 1;
			float f = Math.Max(0f, Math.Min(1f, eased)) * steps;
			int i = Math.Min((int)f, steps - 1);
			Vector3 a = mOffsets[i];
			Vector3 b = mOffsets[i + 1];
			return start + a + (b - a) * (f - i);
		}

		internal override Vector3 Add(Vector3 start, Vector3 by)
		{
			return start;
		}
	}
}

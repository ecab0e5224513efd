// Stand-in for DOTween's shortcut extensions: tweens of engine values, each with its component or material as target.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		// CanvasGroup, Graphic (Image, TMP_Text), Material

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return Float(target, () => target.alpha, x => target.alpha = x, endValue, duration);
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return Float(target, () => target.color.a, x =>
			{
				Color c = target.color;
				c.a = x;
				target.color = c;
			}, endValue, duration);
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return ColorTween(target, () => target.color, x => target.color = x, endValue, duration);
		}

		/// <summary>Tweens the material's main color ("_Color").</summary>
		public static Tweener DOColor(this Material target, Color endValue, float duration)
		{
			return target.DOColor(endValue, "_Color", duration);
		}

		public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
		{
			return ColorTween(target, () => target.GetColor(property), x => target.SetColor(property, x), endValue, duration);
		}

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
		{
			return Float(target, () => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration);
		}

		public static Tweener DOVector(this Material target, Vector4 endValue, string property, float duration)
		{
			return Target(new TweenerCore<Vector4, Vector4, Plugins.Options.VectorOptions>(Vector4Plugin.Instance,
				() => target.GetVector(property), x => target.SetVector(property, x), endValue, duration), target);
		}

		public static Tweener DOSetFloat(this AudioMixer target, string floatName, float endValue, float duration)
		{
			return Float(target, () =>
			{
				float current;
				target.GetFloat(floatName, out current);
				return current;
			}, x => target.SetFloat(floatName, x), endValue, duration);
		}

		// Transform

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			// The snapping argument is ignored here and in every other shortcut in this file that
			// takes it. DOTween rounds the tweened values to whole numbers when snapping is true.
			return Vector(target, () => target.position, x => target.position = x, endValue, duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Vector(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Float(target, () => target.localPosition.x, x =>
			{
				Vector3 p = target.localPosition;
				p.x = x;
				target.localPosition = p;
			}, endValue, duration);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Float(target, () => target.localPosition.y, y =>
			{
				Vector3 p = target.localPosition;
				p.y = y;
				target.localPosition = p;
			}, endValue, duration);
		}

		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Float(target, () => target.localPosition.z, z =>
			{
				Vector3 p = target.localPosition;
				p.z = z;
				target.localPosition = p;
			}, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Vector(target, () => target.localScale, x => target.localScale = x, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			return Float(target, () => target.localScale.x, x =>
			{
				Vector3 s = target.localScale;
				s.x = x;
				target.localScale = s;
			}, endValue, duration);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return Float(target, () => target.localScale.y, y =>
			{
				Vector3 s = target.localScale;
				s.y = y;
				target.localScale = s;
			}, endValue, duration);
		}

		public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
		{
			return Float(target, () => target.localScale.z, z =>
			{
				Vector3 s = target.localScale;
				s.z = z;
				target.localScale = s;
			}, endValue, duration);
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return Float(target, () => target.anchoredPosition.x, x =>
			{
				Vector2 p = target.anchoredPosition;
				p.x = x;
				target.anchoredPosition = p;
			}, endValue, duration);
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return Float(target, () => target.anchoredPosition.y, y =>
			{
				Vector2 p = target.anchoredPosition;
				p.y = y;
				target.anchoredPosition = p;
			}, endValue, duration);
		}

		/// <summary>Shakes the local position with offsets that die down, ending where it started.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return Shake(target, target, duration, strength, vibrato, randomness, fadeOut);
		}

		/// <summary>Shakes the camera's local position with offsets that die down, ending where it started.</summary>
		public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			return Shake(target, target.transform, duration, strength, vibrato, randomness, fadeOut);
		}

		/// <summary>Kills the tweens whose target is this component; returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		/// <summary>Rewinds the tweens whose target is this component to their start values, paused; returns how many.</summary>
		public static int DORewind(this Component target, bool includeDelay = true)
		{
			int count = 0;
			foreach (Tween t in TweenManager.WithTarget(target))
			{
				t.DoRewind(includeDelay);
				count++;
			}
			return count;
		}

		static Tweener Shake(object target, Transform t, float duration, float strength, int vibrato, float randomness, bool fadeOut)
		{
			ShakePlugin plugin = new ShakePlugin(duration, strength, vibrato, randomness, fadeOut);
			Tweener tween = new TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions>(plugin,
				() => t.localPosition, x => t.localPosition = x, Vector3.zero, duration);
			tween.easeType = Ease.Linear;
			return Target(tween, target);
		}

		static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Target(DOTween.To(getter, setter, endValue, duration), target);
		}

		static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Target(new TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions>(Vector3Plugin.Instance, getter, setter, endValue, duration), target);
		}

		static Tweener ColorTween(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Target(new TweenerCore<Color, Color, Plugins.Options.ColorOptions>(ColorPlugin.Instance, getter, setter, endValue, duration), target);
		}

		static Tweener Target(Tweener tween, object target)
		{
			tween.target = target;
			return tween;
		}
	}
}

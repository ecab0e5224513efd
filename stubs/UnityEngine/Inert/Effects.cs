// Stand-in for the engine's legacy Animation, clips and particle systems: clips play for their length on game time, particles are inert.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class Motion : Object
	{
	}

	public class AnimationClip : Motion
	{
		/// <summary>Seconds; a clip made in code is empty.</summary>
		public float length { get; internal set; }
	}

	/// <summary>A played clip counts as playing until its length has passed, even when it loops, so waits on isPlaying end.</summary>
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationClip> mClips = new Dictionary<string, AnimationClip>();
		AnimationClip mPlaying;
		float mStartTime;

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		public bool isPlaying
		{
			get { return mPlaying != null && Time.time - mStartTime < mPlaying.length; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			mClips[newName] = clip;
		}

		public bool Play()
		{
			return Start(clip);
		}

		public bool Play(string animation)
		{
			return Start(Find(animation));
		}

		/// <summary>Keeps a clip that is already playing running; otherwise starts the named one.</summary>
		public void CrossFade(string animation, float fadeLength)
		{
			AnimationClip next = Find(animation);
			if (next != null && ReferenceEquals(next, mPlaying) && isPlaying)
			{
				return;
			}
			Start(next);
		}

		public void Stop()
		{
			mPlaying = null;
		}

		AnimationClip Find(string animation)
		{
			AnimationClip found;
			if (mClips.TryGetValue(animation, out found))
			{
				return found;
			}
			return clip != null && clip.name == animation ? clip : null;
		}

		bool Start(AnimationClip next)
		{
			if (next == null)
			{
				return false;
			}
			mPlaying = next;
			mStartTime = Time.time;
			return true;
		}
	}

	public class ParticleSystem : Component
	{
		MinMaxCurve mRate = new MinMaxCurve(10f);

		public EmissionModule emission { get { return new EmissionModule(this); } }

		public void Play(bool withChildren = true)
		{
		}

		public void Stop(bool withChildren = true)
		{
		}

		public int maxParticles { get; set; } = 1000;

		/// <summary>Nothing is simulated, so no particle is ever alive.</summary>
		public int GetParticles(Particle[] particles)
		{
			return 0;
		}

		public void SetParticles(Particle[] particles, int size)
		{
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
		}

		/// <summary>A view on its particle system: setting a value here sets it there.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem mSystem;

			internal EmissionModule(ParticleSystem system)
			{
				mSystem = system;
			}

			public MinMaxCurve rate
			{
				get { return mSystem.mRate; }
				set { mSystem.mRate = value; }
			}
		}

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant)
			{
				constantMin = constant;
				constantMax = constant;
			}

			public float constantMin { get; set; }
			public float constantMax { get; set; }
		}
	}
}

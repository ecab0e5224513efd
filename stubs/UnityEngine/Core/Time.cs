// Stand-in for UnityEngine.Time: frame times from the real clock, scaled by timeScale.
using System.Diagnostics;

namespace UnityEngine
{
	/// <summary>
	/// Advances only on BeginFrame calls; realtimeSinceStartup counts from this class's first use,
	/// where Unity counts from startup.
	/// </summary>
	public static class Time
	{
		/// <summary>The longest step one frame may take, as the engine's maximumDeltaTime.</summary>
		const float kMaximumDeltaTime = 1f / 3f;

		static readonly Stopwatch sClock = Stopwatch.StartNew();
		static float sLastFrameReal;
		static float sUnscaledDelta;
		static float sSmoothDelta;

		public static float timeScale { get; set; } = 1f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float deltaTime { get { return sUnscaledDelta * timeScale; } }
		public static float smoothDeltaTime { get { return sSmoothDelta * timeScale; } }
		public static float realtimeSinceStartup { get { return (float)sClock.Elapsed.TotalSeconds; } }

		internal static void BeginFrame()
		{
			float now = realtimeSinceStartup;
			sUnscaledDelta = Mathf.Min(now - sLastFrameReal, kMaximumDeltaTime);
			sLastFrameReal = now;
			sSmoothDelta = frameCount == 0 ? sUnscaledDelta : Mathf.Lerp(sSmoothDelta, sUnscaledDelta, 0.2f);
			time += deltaTime;
			unscaledTime += sUnscaledDelta;
			frameCount++;
		}
	}
}

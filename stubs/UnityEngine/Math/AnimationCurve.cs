// Stand-in for UnityEngine.AnimationCurve: keyed values over time, read back with linear interpolation.
using System;

namespace UnityEngine
{
	public class AnimationCurve
	{
		float[] m_Times;
		float[] m_Values;

		public AnimationCurve()
		{
			m_Times = new float[0];
			m_Values = new float[0];
		}

		AnimationCurve(float[] times, float[] values)
		{
			m_Times = times;
			m_Values = values;
		}

		/// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new[] { timeStart }, new[] { valueStart });
			}
			return new AnimationCurve(new[] { timeStart, timeEnd }, new[] { valueStart, valueEnd });
		}

		/// <summary>The number of keys.</summary>
		public int length { get { return m_Times.Length; } }

		/// <summary>The value at time: linear between keys, held at the first and last key outside them, 0 with no keys.</summary>
		public float Evaluate(float time)
		{
			int count = m_Times.Length;
			if (count == 0)
			{
				return 0f;
			}
			if (count == 1 || time <= m_Times[0])
			{
				return m_Values[0];
			}
			if (time >= m_Times[count - 1])
			{
				return m_Values[count - 1];
			}
			int i = 1;
			while (m_Times[i] < time)
			{
				i++;
			}
			float t0 = m_Times[i - 1];
			float t1 = m_Times[i];
			float t = t1 > t0 ? (time - t0) / (t1 - t0) : 1f;
			return m_Values[i - 1] + (m_Values[i] - m_Values[i - 1]) * t;
		}
	}
}

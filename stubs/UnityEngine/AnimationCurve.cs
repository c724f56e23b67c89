// Stand-in for the engine's UnityEngine.AnimationCurve and Keyframe (headless, only the members the game calls).
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	// Cubic Hermite segments between keys (tangents are slopes); before the first and after the last key the end values hold.
	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get
			{
				return (Keyframe[])m_Keys.Clone();
			}
			set
			{
				m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public float Evaluate(float time)
		{
			int n = m_Keys.Length;
			if (n == 0)
				return 0f;
			if (time <= m_Keys[0].time)
				return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time)
				return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time)
				i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * k0.outTangent * dt + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
		}
	}
}

// Stand-in for UnityEngine.Gradient and its keys: a colour ramp over colour and alpha keys.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Keeps colour and alpha keys in separate time-sorted arrays that default to opaque white at 0
	/// and 1. Evaluate clamps time to 0..1 and finds colour and alpha independently, blending
	/// neighbours or, in Fixed mode, taking the later key.
	/// </summary>
	public enum GradientMode
	{
		Blend = 0,
		Fixed = 1
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public class Gradient
	{
		private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public GradientMode mode = GradientMode.Blend;

		public GradientColorKey[] colorKeys
		{
			get => (GradientColorKey[])m_ColorKeys.Clone();
			set
			{
				m_ColorKeys = (GradientColorKey[])value.Clone();
				Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public GradientAlphaKey[] alphaKeys
		{
			get => (GradientAlphaKey[])m_AlphaKeys.Clone();
			set
			{
				m_AlphaKeys = (GradientAlphaKey[])value.Clone();
				Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public Color Evaluate(float time)
		{
			time = Mathf.Clamp01(time);
			Color c = Color.white;
			int n = m_ColorKeys.Length;
			if (n > 0)
			{
				c = m_ColorKeys[n - 1].color;
				if (time <= m_ColorKeys[0].time)
				{
					c = m_ColorKeys[0].color;
				}
				else
				{
					for (int i = 1; i < n; i++)
					{
						if (time <= m_ColorKeys[i].time)
						{
							GradientColorKey k0 = m_ColorKeys[i - 1];
							GradientColorKey k1 = m_ColorKeys[i];
							c = mode == GradientMode.Fixed ? k1.color : Color.Lerp(k0.color, k1.color, Mathf.InverseLerp(k0.time, k1.time, time));
							break;
						}
					}
				}
			}
			float a = 1f;
			int m = m_AlphaKeys.Length;
			if (m > 0)
			{
				a = m_AlphaKeys[m - 1].alpha;
				if (time <= m_AlphaKeys[0].time)
				{
					a = m_AlphaKeys[0].alpha;
				}
				else
				{
					for (int i = 1; i < m; i++)
					{
						if (time <= m_AlphaKeys[i].time)
						{
							GradientAlphaKey k0 = m_AlphaKeys[i - 1];
							GradientAlphaKey k1 = m_AlphaKeys[i];
							a = mode == GradientMode.Fixed ? k1.alpha : Mathf.Lerp(k0.alpha, k1.alpha, Mathf.InverseLerp(k0.time, k1.time, time));
							break;
						}
					}
				}
			}
			c.a = a;
			return c;
		}
	}
}

// Stand-in for Ultimate Water System (namespace UltimateWater): Water, WaterSample, WaterCamera,
// WaterVolumeSubtract, the water profiles and their blend, WaterQualitySettings and SubmersionState.
// The sea is flat at height 0: every height sample is 0 and nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace UltimateWater
{
	public enum SubmersionState
	{
		None,
		Partial,
		Full
	}

	public class Water : MonoBehaviour
	{
		private float time = -1f;

		// The water's own clock: the scene time until something sets it.
		public float Time
		{
			get { return time < 0f ? UnityEngine.Time.time : time; }
			set { time = value; }
		}

		public float GetHeightAt(float x, float z, float time)
		{
			return 0f;
		}
	}

	public class WaterSample
	{
		public enum DisplacementMode
		{
			Height,
			Displacement,
			HeightAndForces
		}

		public enum ComputationsMode
		{
			Normal,
			Stochastic,
			ForceCompletion
		}

		private readonly Water water;
		private readonly DisplacementMode displacementMode;
		private readonly float precision;
		private bool started;
		private float x;
		private float z;

		public WaterSample(Water water, DisplacementMode displacementMode = DisplacementMode.Height, float precision = 1f)
		{
			this.water = water;
			this.displacementMode = displacementMode;
			this.precision = precision;
		}

		public void Start(Vector3 origin)
		{
			Start(origin.x, origin.z);
		}

		public void Start(float x, float z)
		{
			this.x = x;
			this.z = z;
			started = true;
		}

		public void Stop()
		{
			started = false;
		}

		// The surface point at (x, z), and the next sample starts there.
		public Vector3 GetAndReset(float x, float z, ComputationsMode computationsMode = ComputationsMode.Normal)
		{
			Start(x, z);
			float height = water != null ? water.GetHeightAt(x, z, water.Time) : 0f;
			return new Vector3(x, height, z);
		}
	}

	public class WaterCamera : MonoBehaviour
	{
	}

	public class WaterVolumeSubtract : MonoBehaviour
	{
	}

	public class WaterProfileData
	{
		public float WindSpeed = 5f;
	}

	public class WaterProfile : ScriptableObject
	{
		public WaterProfileData Data = new WaterProfileData();
	}

	// Blends water profiles by weight; the flat sea has no waves to blend, so applying a change only
	// keeps one weight per profile.
	public class WaterProfileBlend : MonoBehaviour
	{
		public List<WaterProfile> _Profiles = new List<WaterProfile>();
		public List<float> _Weights = new List<float>();

		public void OnValidate()
		{
			while (_Weights.Count < _Profiles.Count)
			{
				_Weights.Add(0f);
			}
			if (_Weights.Count > _Profiles.Count)
			{
				_Weights.RemoveRange(_Profiles.Count, _Weights.Count - _Profiles.Count);
			}
		}
	}

	public class WaterQualitySettings
	{
		private static WaterQualitySettings instance;
		private int qualityLevel;

		public static WaterQualitySettings Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new WaterQualitySettings();
				}
				return instance;
			}
		}

		public int GetQualityLevel()
		{
			return qualityLevel;
		}

		public void SetQualityLevel(int index)
		{
			qualityLevel = index;
		}
	}
}

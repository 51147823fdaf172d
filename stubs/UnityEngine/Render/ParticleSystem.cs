// Stand-in for UnityEngine.ParticleSystem, its modules and ParticleSystemRenderer: the system keeps its
// play state, particle count and module settings (the module structs store into their system); no
// particles are simulated or drawn.
namespace UnityEngine
{
	public enum ParticleSystemCurveMode
	{
		Constant,
		Curve,
		TwoCurves,
		TwoConstants
	}

	public enum ParticleSystemGradientMode
	{
		Color,
		Gradient,
		TwoColors,
		TwoGradients,
		RandomColor
	}

	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear,
		StopEmitting
	}

	public enum ParticleSystemSimulationSpace
	{
		Local,
		World,
		Custom
	}

	public enum ParticleSystemRenderMode
	{
		Billboard,
		Stretch,
		HorizontalBillboard,
		VerticalBillboard,
		Mesh,
		None
	}

	public sealed class ParticleSystem : Component
	{
		[System.Serializable]
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constantMin;
			public float constantMax;
			public float curveMultiplier;
			public AnimationCurve curveMin;
			public AnimationCurve curveMax;

			public MinMaxCurve(float constant)
			{
				mode = ParticleSystemCurveMode.Constant;
				constantMin = 0f;
				constantMax = constant;
				curveMultiplier = 0f;
				curveMin = null;
				curveMax = null;
			}

			public MinMaxCurve(float min, float max)
			{
				mode = ParticleSystemCurveMode.TwoConstants;
				constantMin = min;
				constantMax = max;
				curveMultiplier = 0f;
				curveMin = null;
				curveMax = null;
			}

			public MinMaxCurve(float multiplier, AnimationCurve curve)
			{
				mode = ParticleSystemCurveMode.Curve;
				constantMin = 0f;
				constantMax = 0f;
				curveMultiplier = multiplier;
				curveMin = null;
				curveMax = curve;
			}

			public float constant
			{
				get { return constantMax; }
				set { constantMax = value; }
			}

			public AnimationCurve curve
			{
				get { return curveMax; }
				set { curveMax = value; }
			}

			public float Evaluate(float time)
			{
				return Evaluate(time, 1f);
			}

			public float Evaluate(float time, float lerpFactor)
			{
				switch (mode)
				{
					case ParticleSystemCurveMode.TwoConstants:
						return Mathf.Lerp(constantMin, constantMax, lerpFactor);
					case ParticleSystemCurveMode.Curve:
						return curveMax != null ? curveMax.Evaluate(time) * curveMultiplier : 0f;
					case ParticleSystemCurveMode.TwoCurves:
						float min = curveMin != null ? curveMin.Evaluate(time) : 0f;
						float max = curveMax != null ? curveMax.Evaluate(time) : 0f;
						return Mathf.Lerp(min, max, lerpFactor) * curveMultiplier;
					default:
						return constantMax;
				}
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		[System.Serializable]
		public struct MinMaxGradient
		{
			public ParticleSystemGradientMode mode;
			public Color colorMin;
			public Color colorMax;
			public Gradient gradientMin;
			public Gradient gradientMax;

			public MinMaxGradient(Color color)
			{
				mode = ParticleSystemGradientMode.Color;
				colorMin = Color.black;
				colorMax = color;
				gradientMin = null;
				gradientMax = null;
			}

			public MinMaxGradient(Color min, Color max)
			{
				mode = ParticleSystemGradientMode.TwoColors;
				colorMin = min;
				colorMax = max;
				gradientMin = null;
				gradientMax = null;
			}

			public MinMaxGradient(Gradient gradient)
			{
				mode = ParticleSystemGradientMode.Gradient;
				colorMin = Color.black;
				colorMax = Color.black;
				gradientMin = null;
				gradientMax = gradient;
			}

			public Color color
			{
				get { return colorMax; }
				set { colorMax = value; }
			}

			public Gradient gradient
			{
				get { return gradientMax; }
				set { gradientMax = value; }
			}

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}

			public static implicit operator MinMaxGradient(Gradient gradient)
			{
				return new MinMaxGradient(gradient);
			}
		}

		// The main module's values, held by the system.
		float durationField = 5f;
		bool loopField = true;
		bool prewarmField;
		MinMaxCurve startDelayField = 0f;
		MinMaxCurve startLifetimeField = 5f;
		MinMaxCurve startSpeedField = 5f;
		MinMaxCurve startSizeField = 1f;
		MinMaxCurve startRotationField = 0f;
		MinMaxGradient startColorField = Color.white;
		MinMaxCurve gravityModifierField = 0f;
		float simulationSpeedField = 1f;
		ParticleSystemSimulationSpace simulationSpaceField = ParticleSystemSimulationSpace.Local;
		bool playOnAwakeField = true;
		int maxParticlesField = 1000;

		// The emission module's values.
		bool emissionEnabledField = true;
		MinMaxCurve rateOverTimeField = 10f;
		MinMaxCurve rateOverDistanceField = 0f;

		bool playing;
		bool paused;

		public bool isPlaying
		{
			get { return playing && !paused; }
		}

		public bool isPaused
		{
			get { return paused; }
		}

		public bool isStopped
		{
			get { return !playing && !paused && particleCount == 0; }
		}

		public bool isEmitting
		{
			get { return playing && !paused && emissionEnabledField; }
		}

		public int particleCount { get; private set; }
		public float time { get; set; }

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public EmissionModule emission
		{
			get { return new EmissionModule(this); }
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.playing = true;
				system.paused = false;
			}
		}

		public void Stop()
		{
			Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}

		public void Stop(bool withChildren)
		{
			Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
		}

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.playing = false;
				system.paused = false;
				system.time = 0f;
				// Nothing is simulated, so particles left to die out are gone at once as well.
				system.particleCount = 0;
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.paused = true;
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.particleCount = 0;
			}
		}

		public void Emit(int count)
		{
			// Nothing ages here, so the counted particles stay until Stop or Clear. In Unity,
			// emitted particles die once their start lifetime runs out. Example: with maxParticles
			// 1000 and 995 alive, Emit(10) gives 1000.
			particleCount = Mathf.Min(maxParticlesField, particleCount + Mathf.Max(0, count));
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (system.playing || system.particleCount > 0)
				{
					return true;
				}
			}
			return false;
		}

		public struct MainModule
		{
			readonly ParticleSystem system;

			internal MainModule(ParticleSystem system)
			{
				this.system = system;
			}

			public float duration
			{
				get { return system.durationField; }
				set { system.durationField = value; }
			}

			public bool loop
			{
				get { return system.loopField; }
				set { system.loopField = value; }
			}

			public bool prewarm
			{
				get { return system.prewarmField; }
				set { system.prewarmField = value; }
			}

			public MinMaxCurve startDelay
			{
				get { return system.startDelayField; }
				set { system.startDelayField = value; }
			}

			public MinMaxCurve startLifetime
			{
				get { return system.startLifetimeField; }
				set { system.startLifetimeField = value; }
			}

			public MinMaxCurve startSpeed
			{
				get { return system.startSpeedField; }
				set { system.startSpeedField = value; }
			}

			public MinMaxCurve startSize
			{
				get { return system.startSizeField; }
				set { system.startSizeField = value; }
			}

			public MinMaxCurve startRotation
			{
				get { return system.startRotationField; }
				set { system.startRotationField = value; }
			}

			public MinMaxGradient startColor
			{
				get { return system.startColorField; }
				set { system.startColorField = value; }
			}

			public MinMaxCurve gravityModifier
			{
				get { return system.gravityModifierField; }
				set { system.gravityModifierField = value; }
			}

			public float simulationSpeed
			{
				get { return system.simulationSpeedField; }
				set { system.simulationSpeedField = value; }
			}

			public ParticleSystemSimulationSpace simulationSpace
			{
				get { return system.simulationSpaceField; }
				set { system.simulationSpaceField = value; }
			}

			public bool playOnAwake
			{
				get { return system.playOnAwakeField; }
				set { system.playOnAwakeField = value; }
			}

			public int maxParticles
			{
				get { return system.maxParticlesField; }
				set { system.maxParticlesField = value; }
			}
		}

		public struct EmissionModule
		{
			readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system)
			{
				this.system = system;
			}

			public bool enabled
			{
				get { return system.emissionEnabledField; }
				set { system.emissionEnabledField = value; }
			}

			public MinMaxCurve rateOverTime
			{
				get { return system.rateOverTimeField; }
				set { system.rateOverTimeField = value; }
			}

			public float rateOverTimeMultiplier
			{
				get { return system.rateOverTimeField.constant; }
				// Here this always reads and writes constantMax, whatever the mode, so in Curve
				// and TwoCurves mode it leaves curveMultiplier, which Evaluate uses, unchanged. In
				// Unity the multiplier scales the curve in those modes.
				set { system.rateOverTimeField.constant = value; }
			}

			public MinMaxCurve rateOverDistance
			{
				get { return system.rateOverDistanceField; }
				set { system.rateOverDistanceField = value; }
			}
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
		public ParticleSystemRenderMode renderMode { get; set; } = ParticleSystemRenderMode.Billboard;
		public Mesh mesh { get; set; }
		public float lengthScale { get; set; } = 2f;
		public float velocityScale { get; set; }
	}
}

// Stand-in for UnityEngine.Animator and the animation assets (RuntimeAnimatorController, AnimationClip,
// Avatar): the animator is a real parameter store and remembers the state last played on each layer,
// whose normalized time runs with game time; no pose is animated.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate,
		CullUpdateTransforms,
		CullCompletely
	}

	public enum AnimatorUpdateMode
	{
		Normal,
		AnimatePhysics,
		UnscaledTime
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public int nameHash
		{
			get { return Animator.StringToHash(name); }
		}
		public AnimatorControllerParameterType type { get; set; }
		public float defaultFloat { get; set; }
		public int defaultInt { get; set; }
		public bool defaultBool { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal int shortHash;
		internal int fullHash;
		internal float normalized;
		internal float stateLength;
		internal float stateSpeed;

		public int shortNameHash
		{
			get { return shortHash; }
		}

		public int fullPathHash
		{
			get { return fullHash; }
		}

		public int nameHash
		{
			get { return fullHash; }
		}

		public int tagHash
		{
			// Always 0 here, and loop is always false and speedMultiplier always 1; Unity fills
			// these from the state that is playing.
			get { return 0; }
		}

		public float normalizedTime
		{
			get { return normalized; }
		}

		public float length
		{
			get { return stateLength; }
		}

		public float speed
		{
			get { return stateSpeed; }
		}

		public float speedMultiplier
		{
			get { return 1f; }
		}

		public bool loop
		{
			get { return false; }
		}
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }
		public bool isLooping { get; set; }
	}

	public class Avatar : Object
	{
		public bool isValid
		{
			// Always true in this stub; Unity reports whether the avatar asset is valid.
			get { return true; }
		}

		public bool isHuman { get; set; }
	}

	public class Animator : Behaviour
	{
		// The length given to every state, as no clips are loaded.
		const float StateLength = 1f;

		class Parameter
		{
			public string name;
			public AnimatorControllerParameterType type;
			public float floatValue;
			public int intValue;
			public bool boolValue;
		}

		class LayerState
		{
			public int shortHash;
			public int fullHash;
			public float startNormalizedTime;
			public float startTime;
			public float extraTime;
		}

		static readonly uint[] crcTable = MakeCrcTable();
		static readonly Dictionary<int, string> namesByHash = new Dictionary<int, string>();

		// Runtime state, not copied when the object is instantiated (a copy starts afresh, as in Unity).
		class RuntimeState
		{
			public readonly Dictionary<int, Parameter> parameters = new Dictionary<int, Parameter>();
			public readonly List<int> parameterOrder = new List<int>();
			public readonly Dictionary<int, LayerState> layerStates = new Dictionary<int, LayerState>();
			public readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
		}

		readonly RuntimeState runtime = new RuntimeState();

		Dictionary<int, Parameter> parameterStore
		{
			get { return runtime.parameters; }
		}

		List<int> parameterOrder
		{
			get { return runtime.parameterOrder; }
		}

		Dictionary<int, LayerState> layerStates
		{
			get { return runtime.layerStates; }
		}

		Dictionary<int, float> layerWeights
		{
			get { return runtime.layerWeights; }
		}

		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public Avatar avatar { get; set; }
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public bool keepAnimatorControllerStateOnDisable { get; set; }

		public bool isInitialized
		{
			get { return true; }
		}

		public int layerCount
		{
			get
			{
				// Counts only the layers touched so far: the highest index found in layerWeights
				// or layerStates plus one, and at least one. Unity takes the count from the
				// controller. For example, after Play on layer 2 alone, this gives 3.
				int count = 1;
				foreach (int layer in layerWeights.Keys)
				{
					count = Mathf.Max(count, layer + 1);
				}
				foreach (int layer in layerStates.Keys)
				{
					count = Mathf.Max(count, layer + 1);
				}
				return count;
			}
		}

		public int parameterCount
		{
			get { return parameterStore.Count; }
		}

		// The parameters this animator has been given so far, in the order they were first set.
		public AnimatorControllerParameter[] parameters
		{
			get
			{
				List<AnimatorControllerParameter> result = new List<AnimatorControllerParameter>();
				foreach (int hash in parameterOrder)
				{
					Parameter parameter = parameterStore[hash];
					result.Add(new AnimatorControllerParameter { name = parameter.name, type = parameter.type });
				}
				return result.ToArray();
			}
		}

		// CRC-32 of the UTF-8 name, so the same name always gives the same id.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			int hash = (int)(crc ^ 0xFFFFFFFFu);
			lock (namesByHash)
			{
				namesByHash[hash] = name;
			}
			return hash;
		}

		static uint[] MakeCrcTable()
		{
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				table[i] = c;
			}
			return table;
		}

		Parameter GetParameter(int hash, AnimatorControllerParameterType type)
		{
			Parameter parameter;
			// Setting an id that has not been seen before creates the parameter, whose type is
			// fixed by that first call. Unity only logs a warning and stores nothing for a name
			// the controller lacks. The name is recovered from the hashes StringToHash has
			// recorded, or else it is the hash written out as a number.
			if (!parameterStore.TryGetValue(hash, out parameter))
			{
				string name;
				lock (namesByHash)
				{
					namesByHash.TryGetValue(hash, out name);
				}
				parameter = new Parameter { name = name ?? hash.ToString(), type = type };
				parameterStore[hash] = parameter;
				parameterOrder.Add(hash);
			}
			return parameter;
		}

		Parameter FindParameter(int hash)
		{
			Parameter parameter;
			parameterStore.TryGetValue(hash, out parameter);
			return parameter;
		}

		public void SetBool(string name, bool value)
		{
			SetBool(StringToHash(name), value);
		}

		public void SetBool(int id, bool value)
		{
			GetParameter(id, AnimatorControllerParameterType.Bool).boolValue = value;
		}

		public bool GetBool(string name)
		{
			return GetBool(StringToHash(name));
		}

		public bool GetBool(int id)
		{
			Parameter parameter = FindParameter(id);
			return parameter != null && parameter.boolValue;
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(StringToHash(name), value);
		}

		public void SetFloat(int id, float value)
		{
			GetParameter(id, AnimatorControllerParameterType.Float).floatValue = value;
		}

		// Damping is not simulated: the value is set at once.
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			SetFloat(StringToHash(name), value);
		}

		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			SetFloat(id, value);
		}

		public float GetFloat(string name)
		{
			return GetFloat(StringToHash(name));
		}

		public float GetFloat(int id)
		{
			Parameter parameter = FindParameter(id);
			return parameter != null ? parameter.floatValue : 0f;
		}

		public void SetInteger(string name, int value)
		{
			SetInteger(StringToHash(name), value);
		}

		public void SetInteger(int id, int value)
		{
			GetParameter(id, AnimatorControllerParameterType.Int).intValue = value;
		}

		public int GetInteger(string name)
		{
			return GetInteger(StringToHash(name));
		}

		public int GetInteger(int id)
		{
			Parameter parameter = FindParameter(id);
			return parameter != null ? parameter.intValue : 0;
		}

		// A trigger stays set until reset, as no transition consumes it here.
		public void SetTrigger(string name)
		{
			SetTrigger(StringToHash(name));
		}

		public void SetTrigger(int id)
		{
			GetParameter(id, AnimatorControllerParameterType.Trigger).boolValue = true;
		}

		public void ResetTrigger(string name)
		{
			ResetTrigger(StringToHash(name));
		}

		public void ResetTrigger(int id)
		{
			GetParameter(id, AnimatorControllerParameterType.Trigger).boolValue = false;
		}

		public string GetLayerName(int layerIndex)
		{
			// The names are built from the index; Unity returns the layer names from the
			// controller.
			return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState state;
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.stateLength = StateLength;
			info.stateSpeed = 1f;
			if (layerStates.TryGetValue(layerIndex, out state))
			{
				info.shortHash = state.shortHash;
				info.fullHash = state.fullHash;
				info.normalized = state.startNormalizedTime + ((Time.time - state.startTime) * speed + state.extraTime) / StateLength;
			}
			else
			{
				info.normalized = Time.time * speed / StateLength;
			}
			return info;
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, float.NegativeInfinity);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			// A layer of -1 always means layer 0 here; Unity plays the first layer that has a
			// state with this name.
			int layerIndex = layer < 0 ? 0 : layer;
			string fullPath = stateName.Contains(".") ? stateName : GetLayerName(layerIndex) + "." + stateName;
			string shortName = stateName.Substring(stateName.LastIndexOf('.') + 1);
			EnterState(layerIndex, StringToHash(shortName), StringToHash(fullPath), normalizedTime);
		}

		public void Play(int stateNameHash)
		{
			Play(stateNameHash, -1, float.NegativeInfinity);
		}

		public void Play(int stateNameHash, int layer)
		{
			Play(stateNameHash, layer, float.NegativeInfinity);
		}

		// A hash of 0 replays the current state; a hash of a known state's short or full name plays that state.
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			int layerIndex = layer < 0 ? 0 : layer;
			LayerState current;
			layerStates.TryGetValue(layerIndex, out current);
			int shortHash = stateNameHash;
			int fullHash = stateNameHash;
			if (stateNameHash == 0 && current != null)
			{
				shortHash = current.shortHash;
				fullHash = current.fullHash;
			}
			else if (current != null && (current.shortHash == stateNameHash || current.fullHash == stateNameHash))
			{
				shortHash = current.shortHash;
				fullHash = current.fullHash;
			}
			else
			{
				string name;
				lock (namesByHash)
				{
					namesByHash.TryGetValue(stateNameHash, out name);
				}
				if (name != null)
				{
					string shortName = name.Substring(name.LastIndexOf('.') + 1);
					shortHash = StringToHash(shortName);
					fullHash = name.Contains(".") ? stateNameHash : StringToHash(GetLayerName(layerIndex) + "." + name);
				}
			}
			EnterState(layerIndex, shortHash, fullHash, normalizedTime);
		}

		// A normalized time of -infinity (the default) starts the state from its beginning.
		void EnterState(int layer, int shortHash, int fullHash, float normalizedTime)
		{
			layerStates[layer] = new LayerState
			{
				shortHash = shortHash,
				fullHash = fullHash,
				startNormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime,
				startTime = Time.time
			};
		}

		// Resets the state machine and parameters, as rebinding does in Unity.
		public void Rebind()
		{
			layerStates.Clear();
			parameterStore.Clear();
			parameterOrder.Clear();
		}

		// Advances every layer's state by deltaTime (scaled by speed).
		public void Update(float deltaTime)
		{
			foreach (LayerState state in layerStates.Values)
			{
				state.extraTime += deltaTime * speed;
			}
		}
	}
}

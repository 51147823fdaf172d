// Stand-in for UnityEngine.Material, MaterialPropertyBlock and Shader: property values are held by
// name id so what src/ sets it can read back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	// The value store shared by Material and MaterialPropertyBlock (serializable so that a cloned material gets its own copy).
	[System.Serializable]
	internal class ShaderPropertyStore
	{
		internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
		internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		internal readonly Dictionary<int, int> ints = new Dictionary<int, int>();
		internal readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
		internal readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

		internal bool IsEmpty
		{
			get
			{
				return colors.Count == 0 && floats.Count == 0 && ints.Count == 0 && vectors.Count == 0 && textures.Count == 0;
			}
		}

		internal bool Has(int id)
		{
			return colors.ContainsKey(id) || floats.ContainsKey(id) || ints.ContainsKey(id) || vectors.ContainsKey(id) || textures.ContainsKey(id);
		}

		internal void Clear()
		{
			colors.Clear();
			floats.Clear();
			ints.Clear();
			vectors.Clear();
			textures.Clear();
		}

		internal void CopyFrom(ShaderPropertyStore other)
		{
			Clear();
			foreach (KeyValuePair<int, Color> pair in other.colors)
			{
				colors[pair.Key] = pair.Value;
			}
			foreach (KeyValuePair<int, float> pair in other.floats)
			{
				floats[pair.Key] = pair.Value;
			}
			foreach (KeyValuePair<int, int> pair in other.ints)
			{
				ints[pair.Key] = pair.Value;
			}
			foreach (KeyValuePair<int, Vector4> pair in other.vectors)
			{
				vectors[pair.Key] = pair.Value;
			}
			foreach (KeyValuePair<int, Texture> pair in other.textures)
			{
				textures[pair.Key] = pair.Value;
			}
		}

		internal static T Get<T>(Dictionary<int, T> store, int id, T fallback)
		{
			T value;
			return store.TryGetValue(id, out value) ? value : fallback;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> shadersByName = new Dictionary<string, Shader>();
		static readonly ShaderPropertyStore globals = new ShaderPropertyStore();

		public static Shader Find(string name)
		{
			Shader shader;
			// Any name gives a shader here, created on first request and reused afterwards; Unity
			// returns null for a shader it cannot find.
			if (!shadersByName.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				shadersByName[name] = shader;
			}
			return shader;
		}

		public static int PropertyToID(string name)
		{
			lock (propertyIds)
			{
				int id;
				if (!propertyIds.TryGetValue(name, out id))
				{
					// Ids are handed out from 1 in the order names are first asked for, so they
					// depend on call order and match none of Unity's ids.
					id = propertyIds.Count + 1;
					propertyIds[name] = id;
				}
				return id;
			}
		}

		public static void SetGlobalFloat(string name, float value)
		{
			SetGlobalFloat(PropertyToID(name), value);
		}

		public static void SetGlobalFloat(int nameID, float value)
		{
			globals.floats[nameID] = value;
		}

	}

	public class Material : Object
	{
		internal readonly ShaderPropertyStore store = new ShaderPropertyStore();
		readonly List<string> keywords = new List<string>();
		int renderQueueField = -1;

		// The renderer this material was instantiated for by Renderer.material (null for shared materials).
		internal Renderer instanceOwner;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			store.CopyFrom(source.store);
			keywords.AddRange(source.keywords);
			renderQueueField = source.renderQueueField;
			enableInstancing = source.enableInstancing;
		}

		public Shader shader { get; set; }
		public bool enableInstancing { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public void EnableKeyword(string keyword)
		{
			if (!keywords.Contains(keyword))
			{
				keywords.Add(keyword);
			}
		}

		public void DisableKeyword(string keyword)
		{
			keywords.Remove(keyword);
		}

		public bool IsKeywordEnabled(string keyword)
		{
			return keywords.Contains(keyword);
		}

		public bool SetPass(int pass)
		{
			// Always returns true and sets up nothing; Unity returns false when the pass should
			// not be rendered.
			return true;
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			store.colors[nameID] = value;
		}

		public Color GetColor(string name)
		{
			return GetColor(Shader.PropertyToID(name));
		}

		public Color GetColor(int nameID)
		{
			return ShaderPropertyStore.Get(store.colors, nameID, new Color(0f, 0f, 0f, 0f));
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			store.floats[nameID] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(Shader.PropertyToID(name));
		}

		public float GetFloat(int nameID)
		{
			return ShaderPropertyStore.Get(store.floats, nameID, 0f);
		}

		public void SetInt(string name, int value)
		{
			SetInt(Shader.PropertyToID(name), value);
		}

		public void SetInt(int nameID, int value)
		{
			store.ints[nameID] = value;
		}

		public int GetInt(string name)
		{
			return GetInt(Shader.PropertyToID(name));
		}

		public int GetInt(int nameID)
		{
			return ShaderPropertyStore.Get(store.ints, nameID, 0);
		}

		public void SetVector(string name, Vector4 value)
		{
			SetVector(Shader.PropertyToID(name), value);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			store.vectors[nameID] = value;
		}

		public void SetTexture(string name, Texture value)
		{
			SetTexture(Shader.PropertyToID(name), value);
		}

		public void SetTexture(int nameID, Texture value)
		{
			store.textures[nameID] = value;
		}

		public Texture GetTexture(string name)
		{
			return GetTexture(Shader.PropertyToID(name));
		}

		public Texture GetTexture(int nameID)
		{
			return ShaderPropertyStore.Get(store.textures, nameID, null);
		}

	}

	public sealed class MaterialPropertyBlock
	{
		internal readonly ShaderPropertyStore store = new ShaderPropertyStore();

		public bool isEmpty
		{
			get { return store.IsEmpty; }
		}

		public void Clear()
		{
			store.Clear();
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			store.colors[nameID] = value;
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			store.floats[nameID] = value;
		}

		public float GetFloat(string name)
		{
			return GetFloat(Shader.PropertyToID(name));
		}

		public float GetFloat(int nameID)
		{
			return ShaderPropertyStore.Get(store.floats, nameID, 0f);
		}

		public void SetInt(string name, int value)
		{
			store.ints[Shader.PropertyToID(name)] = value;
		}

		public void SetVector(string name, Vector4 value)
		{
			SetVector(Shader.PropertyToID(name), value);
		}

		public void SetVector(int nameID, Vector4 value)
		{
			store.vectors[nameID] = value;
		}
	}
}

// Stand-in for UnityEngine.Resources, ResourceRequest and AssetBundle: Resources returns the assets the host
// registered under a path (Host.RegisterAsset); asset bundles exist only as the files they are loaded from.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

		static string Normalize(string path)
		{
			path = (path ?? "").Replace('\\', '/').Trim('/');
			string extension = Path.GetExtension(path);
			// Load("Icons/star.png") finds the asset registered as Icons/star; Unity, whose paths
			// must leave out the extension, returns null for it.
			return extension.Length > 0 ? path.Substring(0, path.Length - extension.Length) : path;
		}

		internal static void Register(string path, Object asset)
		{
			string key = Normalize(path);
			if (string.IsNullOrEmpty(asset.name))
			{
				asset.name = key.Substring(key.LastIndexOf('/') + 1);
			}
			assets.Add(new KeyValuePair<string, Object>(key, asset));
		}

		internal static void Reset()
		{
			assets.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = Normalize(path);
			foreach (KeyValuePair<string, Object> pair in assets)
			{
				if (pair.Key == key && systemTypeInstance.IsInstanceOfType(pair.Value) && pair.Value)
				{
					return pair.Value;
				}
			}
			return null;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string key = Normalize(path);
			List<Object> result = new List<Object>();
			foreach (KeyValuePair<string, Object> pair in assets)
			{
				bool inFolder = key.Length == 0 || pair.Key == key || pair.Key.StartsWith(key + "/", StringComparison.Ordinal);
				if (inFolder && systemTypeInstance.IsInstanceOfType(pair.Value) && pair.Value)
				{
					result.Add(pair.Value);
				}
			}
			return result.ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] found = LoadAll(path, typeof(T));
			T[] result = new T[found.Length];
			for (int i = 0; i < found.Length; i++)
			{
				result[i] = (T)found[i];
			}
			return result;
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest request = new ResourceRequest { assetValue = Load(path, type) };
			request.Complete();
			return request;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object assetValue;

		public Object asset
		{
			get { return assetValue; }
		}
	}

	public class AssetBundle : Object
	{
		string filePath;

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			AssetBundle bundle = new AssetBundle { filePath = path };
			bundle.name = Path.GetFileName(path);
			return bundle;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest { bundle = LoadFromFile(path) };
			request.Complete();
			return request;
		}

		public string[] GetAllScenePaths()
		{
			// Always empty in this stub; Unity returns the paths of the scenes stored in the
			// bundle.
			return new string[0];
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			// The argument is ignored here; in Unity, true also destroys the objects already
			// loaded from the bundle.
			isDestroyed = true;
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle bundle;

		public AssetBundle assetBundle
		{
			get { return bundle; }
		}
	}
}

// Stand-in for Unity Remote Config (namespace Unity.RemoteConfig): ConfigManager, ConfigResponse,
// ConfigOrigin and RuntimeConfig. No remote server is reached: a fetch completes at once from the
// defaults, so every key reads as its default value and the origin is never Remote.
using System;

namespace Unity.RemoteConfig
{
	public enum ConfigOrigin
	{
		Default,
		Cached,
		Remote
	}

	public enum ConfigRequestStatus
	{
		None,
		Failed,
		Success,
		Pending
	}

	public struct ConfigResponse
	{
		public ConfigOrigin requestOrigin;
		public ConfigRequestStatus status;
	}

	public class RuntimeConfig
	{
		public ConfigOrigin origin { get; internal set; }

		// No value has come from the server, so every key has its default.
		public string GetString(string key, string defaultValue = "")
		{
			return defaultValue;
		}
	}

	public static class ConfigManager
	{
		public static event Action<ConfigResponse> FetchCompleted;

		public static RuntimeConfig appConfig { get; } = new RuntimeConfig();

		public static void FetchConfigs<T, T2>(T userAttributes, T2 appAttributes)
		{
			ConfigResponse response = new ConfigResponse { requestOrigin = ConfigOrigin.Default, status = ConfigRequestStatus.Failed };
			appConfig.origin = response.requestOrigin;
			FetchCompleted?.Invoke(response);
		}
	}
}

/*
 * Keeps one live instance that fetches Unity Remote Config settings and answers whether a Steam ID
 * is listed as a developer. Awake starts a fetch, Start subscribes to the fetch-completed event,
 * and OnDestroy unsubscribes only on the kept instance.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using Unity.RemoteConfig;
using UnityEngine;

public partial class RemoteConfigManager : MonoBehaviour
{
	private void Awake()
	{
		// A later copy removes only this component; its OnDestroy returns early because instance
		// points elsewhere.
		if (RemoteConfigManager.initialized)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		RemoteConfigManager.instance = this;
		RemoteConfigManager.initialized = true;
		ConfigManager.FetchConfigs<RemoteConfigManager.userAttributes, RemoteConfigManager.appAttributes>(default(RemoteConfigManager.userAttributes), default(RemoteConfigManager.appAttributes));
	}

	private void Start()
	{
		RemoteConfigManager.network = ComponentManager<Raft_Network>.Value;
		ConfigManager.FetchCompleted += global::RemoteConfigManager.ApplyUserStatus;
	}

	private void OnDestroy()
	{
		if (RemoteConfigManager.instance != this)
		{
			return;
		}
		ConfigManager.FetchCompleted -= global::RemoteConfigManager.ApplyUserStatus;
	}

	public static bool ExternalLocalUserIsDevCheck(CSteamID id)
	{
		// The check reads appConfig as it stands at the time of the call.
		ConfigManager.FetchConfigs<RemoteConfigManager.userAttributes, RemoteConfigManager.appAttributes>(default(RemoteConfigManager.userAttributes), default(RemoteConfigManager.appAttributes));
		return global::RemoteConfigManager.CheckIfUserIsDev(id);
	}

	public static bool CheckIfUserIsDev(CSteamID id)
	{
		bool result = false;
		// An ID counts as a developer when the config has a non-empty string under the ID's text
		// form; matches are added to validDevIds once.
		if (ConfigManager.appConfig.GetString(id.ToString(), "") != string.Empty)
		{
			result = true;
			if (!global::RemoteConfigManager.validDevIds.Contains(id))
			{
				global::RemoteConfigManager.validDevIds.Add(id);
			}
		}
		return result;
	}

	private static void ApplyUserStatus(ConfigResponse response)
	{
		// Responses served from cache or defaults leave the flag unchanged.
		if (response.requestOrigin == ConfigOrigin.Remote)
		{
			global::RemoteConfigManager.hasRecievedCallBack = true;
		}
	}

	public static RemoteConfigManager instance;

	private static Raft_Network network;

	public static List<CSteamID> validDevIds = new List<CSteamID>();

	public static bool hasRecievedCallBack = false;

	private static bool initialized = false;
}

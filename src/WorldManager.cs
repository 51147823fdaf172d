/*
 * Holds the static landmark registry and a day counter that advances when the sky clock wraps past
 * midnight. The DayCounter setter notifies DayCounterChange subscribers. Quitting to the main menu
 * sends a final reset to 0, then drops all subscribers and clears the landmarks. RestoreLandmarks
 * applies received data to registered landmarks with a matching unique index.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public class WorldManager : MonoBehaviour, SceneEventInterface
{
	public static List<Landmark> AllLandmarks = new List<Landmark>();

	public static System.Action<int> DayCounterChange;
	private static int dayCounter;

	private Network_Host network_host;
	private Raft_Network network;
	private float previousTime;

	public static int DayCounter
	{
		get => dayCounter;
		set
		{
			dayCounter = value;
			DayCounterChange?.Invoke(dayCounter);
		}
	}

	private void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
		network_host = ComponentManager<Network_Host>.Value;
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.QuitToMainMenu)
		{
			DayCounter = 0;
			DayCounterChange = null;
			AllLandmarks.Clear();
		}
	}

	private void Update()
	{
		float hours = network_host.skyController.timeOfDay.hour;

		// A day is counted when the previous frame's hour was between 23 and 24 and the current
		// hour is in [0, 1). For example, 23.9 followed by 0.1 adds one day.
		if (previousTime > 23 && previousTime < 24
			&& hours < 1 && hours >= 0)
		{
			DayCounter++;
		}

		previousTime = network_host.skyController.timeOfDay.hour;
	}

	public void RestoreLandmarks(Message_WorldManager_CreateLandmarks msg)
	{
		for (int i = 0; i < msg.rgdLandmarks.Length; i++)
		{
			var rgdLandmark = msg.rgdLandmarks[i];
			var foundLandmark = AllLandmarks.Find(l => l.uniqueLandmarkIndex == rgdLandmark.uniqueLandmarkIndex);

			if (foundLandmark != null)
				rgdLandmark.RestoreLandmark(foundLandmark, Raft_Network.IsHost);
		}
	}
}

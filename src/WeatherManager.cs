/*
 * Picks and runs the active weather and keeps the other players in step. The host counts
 * nextWeatherTimer down in Update and, when it reaches zero, starts a random weather from the pool
 * of the current pool type; OnRegionChanged switches that type as regions change. Every change
 * goes through SetWeather, which stops any running routines and starts StartWeatherCoroutine. That
 * coroutine stops the old weather, stores the new one, sends it to the other players when hosting,
 * raises OnWeatherChanged and waits for the new weather's StartWeather. SetWeatherInstant stays
 * set during that span so the weather and water code can skip transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateWater;
using UnityEngine;
using UnityEngine.AzureSky;

public class WeatherManager : MonoBehaviour, SceneEventInterface {
	public static Action<Weather> OnWeatherChanged;
	public static Action OnWeatherRegionUpdated;
	/// <summary>
	/// Set at the start of each weather change and cleared when its coroutine finishes or when the
	/// main scene starts changing.
	/// </summary>
	public static bool SetWeatherInstant;
	public static bool IsInNoWeatherParticleRegion;

	[SerializeField] private Weather startingWeather;

	[SerializeField] private List<WeatherPool> weatherPools = new List<WeatherPool>();

	[SerializeField] private Weather currentWeather;
	[SerializeField] private bool changingWeather;

	/// <summary>
	/// Seconds until the host picks a new weather; each change sets it to a random duration plus
	/// the longest transition time.
	/// </summary>
	[SerializeField] private float nextWeatherTimer;
	public float WeatherTimer { get => nextWeatherTimer; set => nextWeatherTimer = value; }

	private WeatherPoolType currentPoolType;

	private Raft_Network network;

	private Network_Host hostNetwork;

	private SO_GameModeValue currentGameMode;

	private Coroutine weatherLoopRoutine;
	private Coroutine currentWeatherStartRoutine;

	private void Awake() {
		ComponentManager<WeatherManager>.Value = this;

		RegionManager.OnRegionUpdate += OnRegionChanged;
	}
	void Start() {
		network = ComponentManager<Raft_Network>.Value;
		hostNetwork = ComponentManager<Network_Host>.Value;

		currentGameMode = GameModeValueManager.GetCurrentGameModeValue();

		var controller = ComponentManager<AzureSkyController>.Value;

		// Adds each pooled weather's sky profile to the sky controller's list with a 1 second
		// transition time, skipping profiles already in the list.
		if (weatherPools.ContainsItems()) {
			foreach (var pool in weatherPools) {
				var weatherArray = pool.randomizer.GetAllItems<Weather>();
				if (weatherArray.ContainsItems()) {
					foreach (var weather in weatherArray) {
						if (controller.weatherProfileList.Find(p => p.Profile == weather.so_weather.skyProfile) == null) {
							controller.weatherProfileList.Add(new WeatherProfile { Profile = weather.so_weather.skyProfile, TransitionTime = 1f });
						}
					}
				}
			}
		}

		if (startingWeather != null) {
			// Only the host picks a starting weather here, and only in creative mode or in a new
			// or quick-started game; in every other case no weather is started here.
			if (Raft_Network.IsHost) {
				if (currentGameMode.gameMode == GameMode.Creative) {
					// Creative mode uses the first pooled weather whose name contains Calm.
					SetWeather("Calm", true);
					return;
				}
				if (GameManager.IsInNewGame || GameManager.QuickStartGame)
				{
					SetWeather(startingWeather, true);
					return;
				}
			}
		}
		else {
			Debug.LogError("You must assign a starting weather to WeatherManager", gameObject);
		}
	}

	void OnDestroy() {
		RegionManager.OnRegionUpdate -= OnRegionChanged;
	}

	private void Update() {
		// Clients and creative mode never change the weather on a timer.
		if (!Raft_Network.IsHost || currentGameMode.gameMode == GameMode.Creative) {
			return;
		}

		if (currentWeather != null) {
			nextWeatherTimer -= Time.deltaTime;
			if (nextWeatherTimer <= 0) {
				// StartWeatherCoroutine resets the timer before its first yield, so a successful
				// change fires only once per expiry.
				SetWeather(GetRandomWeather(currentPoolType, true), false);
			}
		}
	}

	private void Button_RandomWeather() {
		if (!Application.isPlaying) {
			return;
		}
		ActivateRandomWeather(currentPoolType);
	}

	private void OnRegionChanged() {
		// The first subregion with a weather component decides the pool type, and any subregion
		// with a no-particle component sets the flag; with no weather component at all, the
		// default pool is used.
		bool hasChangedWeather = false;
		IsInNoWeatherParticleRegion = false;

		if (RegionManager.CurrentSubregions.ContainsItems()) {
			foreach (var subregion in RegionManager.CurrentSubregions) {
				if (!hasChangedWeather) {
					var weatherRegion = subregion.GetSubRegionComponent<SubRegionComponent_Weather>();
					if (weatherRegion != null) {
						ChangePoolType(weatherRegion.weatherPoolType);
						hasChangedWeather = true;
					}
				}

				if (!IsInNoWeatherParticleRegion) {
					if (subregion.GetSubRegionComponent<SubRegionComponent_NoWeatherParticle>() != null) {
						IsInNoWeatherParticleRegion = true;
					}
				}

			}
		}

		if (!hasChangedWeather) {
			ChangePoolType(WeatherPoolType.Default);
		}

		OnWeatherRegionUpdated?.Invoke();
	}

	public void OnSceneEvent(SceneEvent sceneEvent) {
		if (sceneEvent == SceneEvent.ChangingMainSceneStart) {
			// Clears the static subscribers so handlers from the scene being unloaded are not
			// called in the next one.
			OnWeatherChanged = null;
			OnWeatherRegionUpdated = null;

			IsInNoWeatherParticleRegion = false;
			SetWeatherInstant = false;
		}
	}

	public void SetWeather(Weather weather, bool instant=false) {
		if (weather == null) {
			return;
		}

		StopCurrentWeatherRoutine();

		weatherLoopRoutine = StartCoroutine(StartWeatherCoroutine(weather, instant));
	}

	public void SetWeather(string weatherName, bool instant=false) {
		foreach (var pool in weatherPools) {
			var weathers = pool.randomizer.GetAllItems<Weather>();
			if (weathers != null) {
				foreach (var weather in weathers)
				{
					if (weather != null)
					{
						// Matching is by case-insensitive substring, so the first weather in pool
						// order whose name contains the text wins.
						if (weather.name.Contains(weatherName, StringComparison.OrdinalIgnoreCase))
						{
							SetWeather(weather, instant);
							return;
						}
					}
				}
			}
		}
	}

	public void SetWeather(UniqueWeatherType uniqueWeatherType, bool instant=false) {
		foreach (var pool in weatherPools) {
			foreach (var weather in pool.randomizer.GetAllItems<Weather>()) {
				// The first weather of that type across the pools wins; a type found in no pool
				// changes nothing.
				if (weather.so_weather.uniqueWeatherType == uniqueWeatherType) {
					SetWeather(weather, instant);
					return;
				}
			}
		}
	}
	public Weather GetCurrentWeather() {
		return currentWeather;
	}

	public UniqueWeatherType GetCurrentWeatherType() {
		if (currentWeather == null)
			return UniqueWeatherType.Default;

		return currentWeather.so_weather.uniqueWeatherType;
	}

	private void ActivateRandomWeather(WeatherPoolType newType) {
        SetWeather(GetRandomWeather(newType, true), false);
    }

    private IEnumerator StartWeatherCoroutine(Weather newWeather, bool instant=false) {
		if (newWeather == null) {
			yield break;
		}

		SetWeatherInstant = instant;
		changingWeather = true;
		// The timer is set before the first yield, so Update does not start another change while
		// this one is in its transition.
		nextWeatherTimer = newWeather.so_weather.GetRandomDuration + newWeather.so_weather.GreatestTransitionTime;

		if (currentWeather != null) {
			// The old weather's StopWeather finishes before the new weather is stored.
			yield return StartCoroutine(currentWeather.StopWeather());
		}

		currentWeather = newWeather;
        if (Raft_Network.IsHost) {
            // Only the host sends the change, reliably, to the other players, as the weather's
            // unique type index with the instant flag.
            network.RPC(new Message_WeatherManager_SetWeather(Messages.WeatherManager_SetWeather, hostNetwork, newWeather, instant), Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        OnWeatherChanged?.Invoke(newWeather);
        currentWeatherStartRoutine = StartCoroutine(currentWeather.StartWeather());
        // Keeping the start routine in its own field lets StopCurrentWeatherRoutine cancel it
        // separately from the outer coroutine.
        yield return currentWeatherStartRoutine;
        changingWeather = false;
		SetWeatherInstant = false;
    }

	private Weather GetRandomWeather(WeatherPoolType poolType, bool excludeCurrentWeather) {
		if (!Raft_Network.IsHost) {
			return null;
		}

		// Picks again while the pick equals the current weather, up to 100 tries, after which the
		// last pick is kept; a null pick falls back to the starting weather.
		int maxTries = 100;
        Weather randomWeather = null;

        var pool = GetPoolFromType(poolType);
        do {
            randomWeather = pool.randomizer.GetRandomItem<Weather>();
            maxTries--;
        } while (randomWeather == currentWeather && maxTries > 0);

        if (randomWeather == null) {
			randomWeather = startingWeather;
        }

		return randomWeather;
	}

	private WeatherPool GetPoolFromType(WeatherPoolType type) {
		// Returns null when no pool has that type.
		return weatherPools.Find(p => p.poolType == type);
	}

    private void StopCurrentWeatherRoutine() {
		// Stops both the outer change coroutine and the weather's own start routine, so a new
		// change cancels one still in progress.
		if (weatherLoopRoutine != null) {
			StopCoroutine(weatherLoopRoutine);
			weatherLoopRoutine = null;
		}

		if (currentWeatherStartRoutine != null) {
			StopCoroutine(currentWeatherStartRoutine);
			currentWeatherStartRoutine = null;
		}

		changingWeather = false;
	}
	private void ChangePoolType(WeatherPoolType newType) {
		// A new random weather is chosen only when the pool type actually changes.
		if (currentPoolType != newType) {
			currentPoolType = newType;
			ActivateRandomWeather(currentPoolType);
		}
	}
}

/*
 * Tracks the local player's Steam stats and achievements. Initialize hooks the block place and
 * remove events, copies each Steam stat into a static counter, and registers an Achievement object
 * for every AchievementType value from 0 to 104. Gameplay code calls the Add methods or
 * AddEntityKillByType; these raise a counter and push the new total through SetStat, which only
 * marks storeStats. Each Update call checks every achievement that is not yet achieved against the
 * counters and the session-only TempStat values, then commits pending changes with StoreStats.
 * Steam writes are gated on ShouldTrackAchievements and on UserStatsRecieved, which this class
 * only reads.
 */
using System.Collections.Generic;
using UnityEngine;


using Steamworks;

public static class AchievementHandler
{
	#region FIELDS
	// Steam Achievment IDs
	private static Dictionary<AchievementType, Achievement> Achievements;

	// Game local stat numbers loaded from Steam
	private static int Stat_build_foundationCount;
	/// <summary>
	/// Each Stat_ counter mirrors a persistent Steam stat: InitializeStatsAndAchievements fills it,
	/// an Add method increments it and sends the full total, and EvaluateAchievement compares it
	/// with fixed thresholds.
	/// </summary>
	private static int Stat_build_paintCount;
	private static int Stat_build_removeCount;
	private static int Stat_player_sharkKills;
	private static int Stat_player_birdKills;
	private static int Stat_player_hookCount; // Num times hit one time collectible
	private static int Stat_player_deaths;
	private static int Stat_player_stoneBirdKills;
	private static int Stat_player_pufferfishKills;
	private static int Stat_player_boarKills;
	private static int Stat_player_capturedAnimals;
	private static int Stat_player_ratKills;
	private static int Stat_player_bearKills;
	private static int Stat_player_anglerFishKills;
	private static int Stat_player_captures_bee;
	private static int Stat_player_excevations_treasure;
	private static int Stat_player_botKills;
	private static int Stat_player_zipline_distance;
	/// <summary>
	/// Holds the longest single ride, in whole units, rather than a sum; AddPlayerZiplineDistance
	/// replaces it only when a new ride is longer.
	/// </summary>
	private static int Stat_player_zipline_distanceOneGo;
	private static int Stat_player_token_spend_tangaroa;
	public static int Stat_test_2;
	public static int Stat_test_3;
	public static int Stat_test_4;
	public static int Stat_test_5;
	private static int Stat_player_instrumentNotes_played;
	private static int Stat_player_fireworks_launched;

	/// <summary>
	/// The TempStat_ values are never read from or written to Steam and are cleared in OnLeaveGame,
	/// so achievements built on them must be earned within one session.
	/// </summary>
	private static bool TempStat_builtSail;
	private static bool TempStat_builtBigAnchor;
	private static bool TempStat_cookedARecipie;
	private static bool TempStat_allMysteryLootUnlocked;

	// Has the user stats been loaded from steam?
	public static bool UserStatsRecieved;

	// Has the achievements been initialized
	private static bool initialized;

	// Store stats
	private static bool storeStats;

	/// <summary>
	/// Session counts of pipes and beehives. Placement raises them, removal lowers them but never
	/// below zero, and OnLeaveGame resets them to zero.
	/// </summary>
	private static int TempStat_pipesPlaced;
	private static int TempStat_beeHivesPlaced;

	/// <summary>
	/// Read from the current game mode on every access, so switching modes takes effect at once;
	/// most entry points return early while it is false.
	/// </summary>
	public static bool ShouldTrackAchievements
    {
        get { return GameModeValueManager.GetCurrentGameModeValue().achievementVariables.trackAchievments; }
    }
	#endregion


	#region INITIALIZATION



	/// <summary>
	/// The flag makes repeated calls return at once, so the block handlers are added only once;
	/// ResetAchievements clears the flag and removes the handlers, which lets Initialize run again
	/// after a reset.
	/// </summary>
	public static void Initialize()
	{
		if (initialized)
		{
			return;
		}

        initialized = true;

        BlockCreator.PlaceBlockCallStackAlways += OnCreateBlock;
        BlockCreator.RemoveBlockCallStackAlways += OnRemoveBlock;

		InitializeStatsAndAchievements();
	}



	/// <summary>
	/// GetStat copies the value Steam holds for each named stat into the matching field; the enum
	/// name is used as the Steam key, so renaming a StatType member changes which stat is read.
	/// Return values are ignored, so a failed read is not reported.
	/// </summary>
	private static void InitializeStatsAndAchievements()
	{
		// Number of foundations placed by player
		SteamUserStats.GetStat(StatType.stat_build_foundationCount.ToString(), out Stat_build_foundationCount);

		// Number of times player has painted
		SteamUserStats.GetStat(StatType.stat_build_paintCount.ToString(), out Stat_build_paintCount);

		// Number of times player has removed a build block
		SteamUserStats.GetStat(StatType.stat_build_removeCount.ToString(), out Stat_build_removeCount);

		// Number of bird attacks by player
		SteamUserStats.GetStat(StatType.stat_player_birdKills.ToString(), out Stat_player_birdKills);

		// Number of shark attack kills by player
		SteamUserStats.GetStat(StatType.stat_player_sharkKills.ToString(), out Stat_player_sharkKills);

		// Number of deaths by player
		SteamUserStats.GetStat(StatType.stat_player_deaths.ToString(), out Stat_player_deaths);

		// Number of times player has hooked a one time hook object (hook with left click)
		SteamUserStats.GetStat(StatType.stat_player_hookCount.ToString(), out Stat_player_hookCount);

		// Number of times player has killed a pufferfish
		SteamUserStats.GetStat(StatType.stat_player_pufferKills.ToString(), out Stat_player_pufferfishKills);

		// Number of times player has shot down a stonebird
		SteamUserStats.GetStat(StatType.stat_player_stoneBirdKills.ToString(), out Stat_player_stoneBirdKills);

		// Number of times player has killed a boar
		SteamUserStats.GetStat(StatType.stat_player_boarKills.ToString(), out Stat_player_boarKills);

		// Number of times player has captured an animal
		SteamUserStats.GetStat(StatType.stat_player_capturedAnimals.ToString(), out Stat_player_capturedAnimals);

		// Number of times player has killed a rat
		SteamUserStats.GetStat(StatType.stat_player_ratKills.ToString(), out Stat_player_ratKills);

		// Number of times player has killed a bear
		SteamUserStats.GetStat(StatType.stat_player_bearKills.ToString(), out Stat_player_bearKills);
		
		// Number of times player has killed an anglerfish
		SteamUserStats.GetStat(StatType.stat_player_anglerFishKills.ToString(), out Stat_player_anglerFishKills);
		
		// Number of times player has captured/hook bee
		SteamUserStats.GetStat(StatType.stat_player_captures_bee.ToString(), out Stat_player_captures_bee);
		
		// Number of times player has claimed treasure from excevations
		SteamUserStats.GetStat(StatType.stat_player_excevations_treasure.ToString(), out Stat_player_excevations_treasure);
		
		// Number of times player has killed a kraab or cutter
		SteamUserStats.GetStat(StatType.stat_player_botKills.ToString(), out Stat_player_botKills);

		// Distance the player has traveled on the zipline
		SteamUserStats.GetStat(StatType.stat_player_zipline_distance.ToString(), out Stat_player_zipline_distance);

		// Longest ziplineride in one go for the player
		SteamUserStats.GetStat(StatType.stat_player_zipline_distanceOneGo.ToString(), out Stat_player_zipline_distanceOneGo);

		// Dirscounting Tokens Player Has Spent
		SteamUserStats.GetStat(StatType.stat_player_token_spend_tangaroa.ToString(), out Stat_player_token_spend_tangaroa);

		// Instrument notes the player has played
		SteamUserStats.GetStat(StatType.stat_player_instrumentNotes_played.ToString(), out Stat_player_instrumentNotes_played);

		// Fireworks the player has launched
		SteamUserStats.GetStat(StatType.stat_player_fireworks_launched.ToString(), out Stat_player_fireworks_launched);

		// Test stats
		SteamUserStats.GetStat(StatType.stat_test_2.ToString(), out Stat_test_2);

		SteamUserStats.GetStat(StatType.stat_test_3.ToString(), out Stat_test_3);

		SteamUserStats.GetStat(StatType.stat_test_4.ToString(), out Stat_test_4);

		SteamUserStats.GetStat(StatType.stat_test_5.ToString(), out Stat_test_5);



		// A new dictionary replaces any earlier one, so a second Initialize after
		// ResetAchievements gets new Achievement objects. UnlockAchievement(type) and HasUnlocked
		// read this dictionary, so they need Initialize to have run first.
		Achievements = new Dictionary<AchievementType, Achievement>();

		// Add all achievements
		for (int i = 0; i < 105; i++)
		{
			// Each integer from 0 to 104 is cast to AchievementType and added, even one that no
			// enum member names. Distinct integers give distinct keys, so the Dictionary.Add
			// inside AddAchievement cannot meet a duplicate here.
			AddAchievement((AchievementType)i);
		}
	}


	/// <summary>
	/// Removing the handler before adding it keeps exactly one subscription however many games are
	/// joined, because removing a handler that is not attached does nothing.
	/// </summary>
	public static void OnJoinGame()
    {
		
		WorldManager.DayCounterChange -= OnDayCountChange;
		WorldManager.DayCounterChange += OnDayCountChange;
	}
    #endregion

    #region OnNewGame

    /// <summary>
    /// Clears only session state; the persistent Stat_ counters and the achieved flags are left as
    /// they are. ResetAchievements also calls this.
    /// </summary>
    public static void OnLeaveGame()
	{
		TempStat_builtSail = false;
		TempStat_builtBigAnchor = false;
		TempStat_pipesPlaced = 0;
		TempStat_beeHivesPlaced = 0;
		TempStat_cookedARecipie = false;
		TempStat_allMysteryLootUnlocked = false;
		// Clearing the set means painting collection starts over with each session.
		uniquePaintingIndexes.Clear();
	}
	#endregion



	#region UPDATE




	/// <summary>
	/// Does nothing before Initialize. After that, each call first evaluates achievements and then
	/// flushes stats, so an unlock found in this call is uploaded in the same call.
	/// </summary>
	public static void Update()
	{
		if (!initialized)
		{
			return;
		}
		
		// Evaluate all achievements if game is initialized
        if (ShouldTrackAchievements && Achievements != null)
        {
			// The loop is safe to run while unlocking, because UnlockAchievement(Achievement)
			// changes only the achieved field and never adds or removes dictionary entries.
			foreach (var achievement in Achievements.Values)
			{
				EvaluateAchievement(achievement);
			}
		}
		


		// Store Steam user stats
		if (storeStats)
		{
			// StoreStats returns true on success, which clears the flag; a false result keeps it
			// set so the next Update tries again. Many SetStat calls made between two Updates
			// therefore lead to one upload.
			storeStats = !SteamUserStats.StoreStats();
		}
	}

	/// <summary>
	/// Writes only to Steam's local stat cache; the upload waits for Update. When the call is
	/// refused, the caller's counter has already grown, and the next accepted call sends that whole
	/// total. For example, paint count 5 refused and then 6 accepted makes Steam receive 6.
	/// </summary>
	public static void SetStat(StatType type, int value)
	{
		if (!UserStatsRecieved)
		{
			return;
		}

        if (!ShouldTrackAchievements)
        {
            return;
        }

        SteamUserStats.SetStat(type.ToString(), value);
		storeStats = true;
	}

	/// <Summary>
	/// Overload to accept float
	/// </Summary>
	public static void SetStat(StatType type, float value)
	{
		if (!UserStatsRecieved)
		{
			return;
		}

        if (!ShouldTrackAchievements)
        {
            return;
        }

        // Same gates and deferred upload as the int overload; only a float argument selects this
        // one.
        SteamUserStats.SetStat(type.ToString(), value);
		storeStats = true;
	}



	/// <summary>
	/// Returns true for any registered type, even one already achieved, and false when stats have
	/// not been received, tracking is off, or the type is not registered. The HasUnlocked check
	/// stops SetAchievement from being sent again for an achievement already held.
	/// </summary>
	public static bool UnlockAchievement(AchievementType type)
	{
		if (!UserStatsRecieved)
		{
			return false;
		}

        if (!ShouldTrackAchievements)
        {
            return false;
        }

		if (Achievements.ContainsKey(type))
		{
			var achievementToUnlock = Achievements[type];
			if(!HasUnlocked(achievementToUnlock.type))
            {
				UnlockAchievement(achievementToUnlock);
            }
				
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Reports an unregistered type as unlocked, so callers never try to unlock it.
	/// </summary>
	public static bool HasUnlocked(AchievementType type)
	{
		// If no achievement was found, return true, couldnt find it, so we wont try to unlock it again
		return !Achievements.ContainsKey(type) || Achievements[type].achieved;
	}



	

	/// <Summary>
	/// Resets all steam stats and achievements
	/// </Summary>
	public static void ResetAchievements()
	{
		// Order matters: clearing initialized makes Update stop evaluating; removing the handlers
		// lets Initialize add them again without doubling them. ResetAllStats(true) clears the
		// stats and achievements on Steam. The static counters are not zeroed here and are
		// refilled only when Initialize runs again after RequestCurrentStats.
		initialized = false;

        BlockCreator.PlaceBlockCallStackAlways -= OnCreateBlock;
        BlockCreator.RemoveBlockCallStackAlways -= OnRemoveBlock;
		OnLeaveGame();
		SteamUserStats.ResetAllStats(true);
		SteamUserStats.RequestCurrentStats();
	}


	// Add animal captured
	public static void AddCapturedAnimal(int count = 1)
	{
        if (!ShouldTrackAchievements)
        {
            return;
        }

        // The count is added as given, with no range check, and the total rather than the
        // increment goes to Steam. The other Add methods follow the same pattern.
        Stat_player_capturedAnimals += count;
		SetStat(StatType.stat_player_capturedAnimals, Stat_player_capturedAnimals);
	}

	public static void AddPlayerTokenSpendTangaroa(int count = 1)
    {
        if (!ShouldTrackAchievements)
        {
            return;
        }

        Stat_player_token_spend_tangaroa += count;
		SetStat(StatType.stat_player_token_spend_tangaroa, Stat_player_token_spend_tangaroa);
	}

	/// <summary>
	/// The cast truncates each ride before it is added, so three rides of 0.9 add nothing. The
	/// record check compares the raw float, so a 50.7 ride against a record of 50 passes, stores
	/// (int)50.7 = 50, and sends 50 again.
	/// </summary>
	public static void AddPlayerZiplineDistance(float distance)
    {
        if (!ShouldTrackAchievements)
        {
            return;
        }

        Stat_player_zipline_distance += (int)distance;
		SetStat(StatType.stat_player_zipline_distance, Stat_player_zipline_distance);

		if (distance > Stat_player_zipline_distanceOneGo)
        {
			Stat_player_zipline_distanceOneGo = (int)distance;
			SetStat(StatType.stat_player_zipline_distanceOneGo, Stat_player_zipline_distanceOneGo);
		}
	}

	// Add player death
	public static void AddPlayeDeath(int count = 1)
	{
        if (!ShouldTrackAchievements)
        {
            return;
        }

        Stat_player_deaths += count;
		SetStat(StatType.stat_player_deaths, Stat_player_deaths);
	}



	// Add build remove count
	public static void AddBuildRemoveCount(int count = 1)
	{
        if (!ShouldTrackAchievements)
        {
            return;
        }

        Stat_build_removeCount += count;
		SetStat(StatType.stat_build_removeCount, Stat_build_removeCount);
	}



	// Add build paint count
	public static void AddBuildPaintCount(int count = 1)
	{
        if (!ShouldTrackAchievements)
        {
            return;
        }

        Stat_build_paintCount += count;
		SetStat(StatType.stat_build_paintCount, Stat_build_paintCount);
	}

	// Add one hit hook object
	public static void AddPlayerHookCount(int count = 1)
	{
        if (!ShouldTrackAchievements)
        {
            return;
        }

        Stat_player_hookCount += count;
		SetStat(StatType.stat_player_hookCount, Stat_player_hookCount);
	}


	// Add excevations
	public static void AddPlayerExcevationsTreasure(int count = 1)
    {
        if (!ShouldTrackAchievements)
        {
            return;
        }

        Stat_player_excevations_treasure += count;
        SetStat(StatType.stat_player_excevations_treasure, Stat_player_excevations_treasure);
    }

	// Add bird hits
	public static void AddPlayerBirdKills(int count = 1)
	{
        if (!ShouldTrackAchievements)
        {
            return;
        }

        Stat_player_birdKills += count;
		SetStat(StatType.stat_player_birdKills, Stat_player_birdKills);
	}


	/// <Summary>
	/// Self triggered instrument playing, not generic
	/// </Summary>
	public static void AddPlayerInstrumentNotesPlayed(int count = 1)
    {
        if (!ShouldTrackAchievements)
        {
            return;
        }

        Stat_player_instrumentNotes_played += count;
        SetStat(StatType.stat_player_instrumentNotes_played, Stat_player_instrumentNotes_played);
    }

	/// <Summary>
	/// Self triggered fireworks, not generic
	/// </Summary>
	public static void AddPlayerFireworksLaunched(int count = 1)
	{
        if (!ShouldTrackAchievements)
        {
            return;
        }

        Stat_player_fireworks_launched += count;
		SetStat(StatType.stat_player_fireworks_launched, Stat_player_fireworks_launched);
	}


	// Add kills
	public static void AddEntityKillByType(AI_NetworkBehaviourType type)
    {
        // There is no ShouldTrackAchievements check here, so counters rise in any mode; SetStat
        // and UnlockAchievement(type) still hold back the Steam writes. Types without a case, None
        // included, change nothing.
        switch (type)
        {
			case AI_NetworkBehaviourType.None:
			{
				break;
			}

			case AI_NetworkBehaviourType.AnglerFish:
			{
				Stat_player_anglerFishKills += 1;
				SetStat(StatType.stat_player_anglerFishKills, Stat_player_anglerFishKills);

				break;
			}

			// All three bear types share one kill counter, and only MamaBear also unlocks its own
			// achievement.
			case AI_NetworkBehaviourType.Bear:
			case AI_NetworkBehaviourType.PolarBear:
			case AI_NetworkBehaviourType.MamaBear:
			{
				Stat_player_bearKills += 1;
				SetStat(StatType.stat_player_bearKills, Stat_player_bearKills);

				if (type == AI_NetworkBehaviourType.MamaBear)
				{
					UnlockAchievement(AchievementType.ach_mamaBearKill);
				}

				break;
			}
			// A bee swarm adds to the bee capture stat, not to a kill stat.
			case AI_NetworkBehaviourType.BugSwarm_Bee:
			{
				Stat_player_captures_bee += 1;
				SetStat(StatType.stat_player_captures_bee, Stat_player_captures_bee);
				break;
			}
			case AI_NetworkBehaviourType.StoneBird:
			case AI_NetworkBehaviourType.StoneBird_Caravan:
			{
				Stat_player_stoneBirdKills += 1;
				SetStat(StatType.stat_player_stoneBirdKills, Stat_player_stoneBirdKills);

				break;
			}

			case AI_NetworkBehaviourType.Boar:
			{
				Stat_player_boarKills += 1;
				SetStat(StatType.stat_player_boarKills, Stat_player_boarKills);

				break;
			}
			case AI_NetworkBehaviourType.Rat:
			case AI_NetworkBehaviourType.Rat_Tangaroa:
			{
				Stat_player_ratKills += 1;
				SetStat(StatType.stat_player_ratKills, Stat_player_ratKills);

				break;
			}

			// Varuna counts toward the shark kill stat and also unlocks its boss achievement
			// directly.
			case AI_NetworkBehaviourType.Boss_Varuna:
			{
				Stat_player_sharkKills += 1;
				SetStat(StatType.stat_player_sharkKills, Stat_player_sharkKills);

				UnlockAchievement(AchievementType.ach_varunaBossKill);

				break;
			}

			case AI_NetworkBehaviourType.Shark:
			{

				Stat_player_sharkKills += 1;
				SetStat(StatType.stat_player_sharkKills, Stat_player_sharkKills);

				break;
			}
			case AI_NetworkBehaviourType.ButlerBot:
			{
				Stat_player_botKills += 1;
				SetStat(StatType.stat_player_botKills, Stat_player_botKills);

				break;
			}
			
			
			case AI_NetworkBehaviourType.PufferFish:
			{
				Stat_player_pufferfishKills += 1;
				SetStat(StatType.stat_player_pufferKills, Stat_player_pufferfishKills);

				break;
			}
		}
	}

	/// <summary>
	/// Dictionary.Add throws if the key is already present, so each type can be registered only
	/// once per dictionary.
	/// </summary>
	private static void AddAchievement(AchievementType type)
	{
		Achievements.Add(type, new Achievement(type));
	}
	#endregion



	#region EVALUATE ACHIVEMENTS


	
	/// <summary>
	/// Each case unlocks once its counter is at or above the threshold; for example, 25 deaths
	/// unlock ach_cemetary and 24 do not. Types with no case here are unlocked only by direct
	/// UnlockAchievement(type) calls. Most cases call the private overload, which skips the
	/// UserStatsRecieved check.
	/// </summary>
	private static void EvaluateAchievement(Achievement ach)
	{
        if (!ShouldTrackAchievements)
        {
            return;
        }

        if (ach == null)
		{
			return;
		}

		if (ach.achieved)
		{
			return;
		}

		switch (ach.type)
		{
			case AchievementType.ach_sailor:
			{
				// Both flags must be true together, which needs a sail and a big anchor placed in
				// the same session.
				if (!TempStat_builtSail || !TempStat_builtBigAnchor)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_farmer:
			{
				// A null list counts as not reached; the rule is at least 20 entries in
				// PlantManager.allCropplots.
				if (PlantManager.allCropplots == null || PlantManager.allCropplots.Count < 20)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_hoarder:
			{
				if (StorageManager.allStorages == null || StorageManager.allStorages.Count < 20)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			// This case has no condition, so evaluation never unlocks it.
			case AchievementType.ach_diveDeep:
			{
				break;
			}
			case AchievementType.ach_cemetary:
			{
				if (Stat_player_deaths < 25)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_build_reorganizer:
			{
				if (Stat_build_removeCount < 100)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_cookedRecipe:
			{
				if (!TempStat_cookedARecipie)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// Builder
			case AchievementType.ach_build_foundation_10:
			{
				if (Stat_build_foundationCount < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_build_foundation_100:
			{
				if (Stat_build_foundationCount < 100)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_build_foundation_1000:
			{
				if (Stat_build_foundationCount < 1000)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// Shark Killer
			case AchievementType.ach_sharkKiller_1:
			{
				if (Stat_player_sharkKills < 1)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_sharkKiller_10:
			{
				if (Stat_player_sharkKills < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_sharkKiller_50:
			{
				if (Stat_player_sharkKills < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// Gatherer
			case AchievementType.ach_gatherer_100:
			{
				if (Stat_player_hookCount < 100)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_gatherer_500:
			{
				if (Stat_player_hookCount < 500)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_gatherer_5000:
			{
				if (Stat_player_hookCount < 5000)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// bird Killer
			case AchievementType.ach_birdKiller_1:
			{
				if (Stat_player_birdKills < 1)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_birdKiller_10:
			{
				if (Stat_player_birdKills < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_birdKiller_50:
			{
				if (Stat_player_birdKills < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// pufferfish Killer
			case AchievementType.ach_pufferKiller_1:
			{
				if (Stat_player_pufferfishKills < 1)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_pufferKiller_10:
			{
				if (Stat_player_pufferfishKills < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_pufferKiller_50:
			{
				if (Stat_player_pufferfishKills < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// Stonebird Killer
			case AchievementType.ach_stoneBirdKiller_1:
			{
				if (Stat_player_stoneBirdKills < 1)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_stoneBirdKiller_10:
			{
				if (Stat_player_stoneBirdKills < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_stoneBirdKiller_50:
			{
				if (Stat_player_stoneBirdKills < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// Boar Killer
			case AchievementType.ach_boarKiller_1:
			{
				if (Stat_player_boarKills < 1)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_boarKiller_10:
			{
				if (Stat_player_boarKills < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_boarKiller_50:
			{
				if (Stat_player_boarKills < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// [ Painter Builder ]
			case AchievementType.ach_build_painter_50:
			{
				if (Stat_build_paintCount < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_build_painter_200:
			{
				if (Stat_build_paintCount < 200)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			case AchievementType.ach_build_painter_1000:
			{
				if (Stat_build_paintCount < 1000)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// Conservator // Capture animals
			case AchievementType.ach_captureAnimal_1:
			{
				if (Stat_player_capturedAnimals < 1)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_captureAnimal_10:
			{
				if (Stat_player_capturedAnimals < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_captureAnimal_50:
			{
				if (Stat_player_capturedAnimals < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			
			// Rat Killer
			case AchievementType.ach_ratKiller_1:
			{
				if (Stat_player_ratKills < 1)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_ratKiller_10:
			{
				if (Stat_player_ratKills < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_ratKiller_50:
			{
				if (Stat_player_ratKills < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			
			// Bear Killer
			case AchievementType.ach_bearKiller_1:
			{
				if (Stat_player_bearKills < 1)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_bearKiller_10:
			{
				if (Stat_player_bearKills < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_bearKiller_50:
			{
				if (Stat_player_bearKills < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// Anglerfish Killer
			case AchievementType.ach_anglerFishKiller_1:
			{
				if (Stat_player_anglerFishKills < 1)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_anglerFishKiller_10:
			{
				if (Stat_player_anglerFishKills < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_anglerFishKiller_50:
			{
				if (Stat_player_anglerFishKills < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// Bot Killer
			case AchievementType.ach_botKiller_1:
			{
				if (Stat_player_botKills < 1)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_botKiller_10:
			{
				if (Stat_player_botKills < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_botKiller_20:
			{
				if (Stat_player_botKills < 20)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// Zipline // 100, 500, 1500 & 50
			case AchievementType.ach_zip_100m:
			{
				if (Stat_player_zipline_distance < 100)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_zip_500m:
			{
				if (Stat_player_zipline_distance < 500)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_zip_1500m:
			{
				if (Stat_player_zipline_distance < 1500)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			// Uses the single-ride record, so a ride of at least 50 is needed, not a total of 50.
			case AchievementType.ach_zip_OneGo:
			{
				if (Stat_player_zipline_distanceOneGo < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			// Excevator // 1, 20 & 50
			case AchievementType.ach_excevator_1:
			{
				if (Stat_player_excevations_treasure < 1)
				{
					break;
				}
				// These cases pass the type instead of the object, so they go through the public
				// overload with its UserStatsRecieved and tracking gates and a dictionary lookup.
				UnlockAchievement(AchievementType.ach_excevator_1);
				break;
			}
			case AchievementType.ach_excevator_20:
			{
				if (Stat_player_excevations_treasure < 20)
				{
					break;
				}
				UnlockAchievement(AchievementType.ach_excevator_20);
				break;
			}
			case AchievementType.ach_excevator_50:
			{
				if (Stat_player_excevations_treasure < 50)
				{
					break;
				}
				UnlockAchievement(AchievementType.ach_excevator_50);
				break;
			}

			// The session pipe count is net of removals: placing 31 pipes and removing 2 leaves
			// 29, which does not unlock.
			case AchievementType.ach_pipes_30:
			{
				if (TempStat_pipesPlaced < 30)
				{
					break;
				}
				UnlockAchievement(AchievementType.ach_pipes_30);
				break;
			}

			case AchievementType.ach_beekeeper_10:
			{
				if (TempStat_beeHivesPlaced < 10)
				{
					break;
				}
				UnlockAchievement(AchievementType.ach_beekeeper_10);
				break;
			}
			
			// Bee /1 /10 /25
			case AchievementType.ach_beeCaptures_1:
			{
				if (Stat_player_captures_bee < 1)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_beeCaptures_10:
			{
				if (Stat_player_captures_bee < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_beeCaptures_25:
			{
				if (Stat_player_captures_bee < 25)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}

			
			// Instruments
			case AchievementType.ach_instrument_notes_1:
			{
				if (Stat_player_instrumentNotes_played < 1)
				{
					break;
				}
				
				UnlockAchievement(ach);
				break;
			}

			// Spend_Token_Tangaroa // 10, 20, 30
			case AchievementType.ach_token_tangaroa_10:
			{
				if (Stat_player_token_spend_tangaroa < 10)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_token_tangaroa_20:
			{
				if (Stat_player_token_spend_tangaroa < 20)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			case AchievementType.ach_token_tangaroa_30:
			{
				if (Stat_player_token_spend_tangaroa < 30)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
			
			// Fireworks // 50
			case AchievementType.ach_fireworks_50:
			{
				if (Stat_player_fireworks_launched < 50)
				{
					break;
				}
				UnlockAchievement(ach);
				break;
			}
		}
	}
	#endregion








	#region ALLNOTES & PAINTINGS


	/// <summary>
	/// The switch runs only when noteBookUI reports every note of the type unlocked; noteBookUI is
	/// dereferenced, so it must not be null. The listed raft, boat and test landmarks, and any
	/// other type, unlock nothing.
	/// </summary>
	public static void EvalueateNoteBookAchievement(ChunkPointType type, NoteBookUI noteBookUI)
    {
		if(noteBookUI.IsAllNotesUnlockedOfType(type))
        {
            switch (type)
            {
				case ChunkPointType.Landmark_RadioTower:
                {
					UnlockAchievement(AchievementType.ach_allNotes_RadioTower);
					break;
                }
				case ChunkPointType.Landmark_Vasagatan:
				{
					UnlockAchievement(AchievementType.ach_allNotes_Vasagatan);
					break;
				}
				case ChunkPointType.Landmark_Balboa:
				{
					UnlockAchievement(AchievementType.ach_allNotes_Balboa);
					break;
				}
				case ChunkPointType.Landmark_CaravanIsland:
				{
					UnlockAchievement(AchievementType.ach_allNotes_Caravan);
					break;
				}
				case ChunkPointType.Landmark_Tangaroa:
				{
					UnlockAchievement(AchievementType.ach_allNotes_Tangaroa);
					break;
				}
				case ChunkPointType.Landmark_Temperance:
				{
					UnlockAchievement(AchievementType.ach_allNotes_Temperance);
					break;
				}
				case ChunkPointType.Landmark_VarunaPoint:
				{
					UnlockAchievement(AchievementType.ach_allNotes_Varuna);
					break;
				}
				case ChunkPointType.Landmark_FloatingRaft:
				case ChunkPointType.Landmark_Boat:
				case ChunkPointType.Landmark_Test:
				default:
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Used as a set of distinct painting indexes placed by the local player this session; the
	/// Contains checks keep entries unique.
	/// </summary>
	static List<int> uniquePaintingIndexes = new List<int>();
    #endregion ALLNOTES & PAINTINGS


    #region ACHIVEMENT UNLOCKING

    /// <summary>
    /// Marks the object achieved before calling Steam, so later evaluations skip it. SetAchievement
    /// writes Steam's local cache, and storeStats makes the next Update upload it. This overload
    /// has no UserStatsRecieved or tracking gate.
    /// </summary>
    private static void UnlockAchievement(Achievement ach)
	{
		if (ach == null)
		{
			return;
		}
		ach.achieved = true;
		SteamUserStats.SetAchievement(ach.type.ToString());
		storeStats = true;
	}

    #endregion ACHIVEMENT UNLOCKING

    #region ON PLACING

    /// <summary>
    /// Handler for BlockCreator.PlaceBlockCallStackAlways; only the local player's placements
    /// count, and the replicating flag is passed on so some blocks are counted only once.
    /// </summary>
    private static void OnCreateBlock(Block block, Network_Player player, bool replicating, int hotSlotIndex)
	{
		if (block == null || player == null)
		{
			return;
		}

		if (!player.IsLocalPlayer)
		{
			return;
		}

        if (!ShouldTrackAchievements)
        {
            return;
        }

        CheckAchievementForBuiltUniqueBlockIndex(block.buildableItem.UniqueIndex, replicating);
	}

	/// <summary>
	/// Handler for BlockCreator.RemoveBlockCallStackAlways; one removal can carry several blocks,
	/// so each one is checked, and entries that are null or have no buildableItem are skipped.
	/// </summary>
	public static void OnRemoveBlock(List<Block> blocks, Network_Player playerRemovingBlock)
	{
		if (blocks == null || playerRemovingBlock == null)
		{
			return;
		}

		// Make sure if its is a local player
		if (playerRemovingBlock == null || !playerRemovingBlock.IsLocalPlayer)
		{
			return;
		}

        if (!ShouldTrackAchievements)
        {
            return;
        }

        for (int i = 0; i < blocks.Count; i++)
		{
			Block block = blocks[i];

			if (block == null || block.buildableItem == null)
			{
				continue;
			}

			CheckAchievementForRemovedUniqueBlockIndex(block.buildableItem.UniqueIndex);
		}
	}

	///<summary>
	/// Call this from blockcreator.cs to evaluate achievements, becasue we wont need rpcs, it should run once after sucessfull actions, not for all vars that might call it
	///</summary>
	public static void CheckAchievementForBuiltUniqueBlockIndex(int uniqueIndex, bool replicating)
	{
		// Foundations, the cooking stand and the purifier are ignored while replicating; the sail,
		// anchor, paintings, pipes and beehive are recorded either way.
		switch (uniqueIndex)
		{
			// Foundation, any
			case 2:
			case 189:
			case 382:
			case 383:
			case 387:
			{
				if (replicating)
				{
					break;
				}
				// One foundation placed with replicating false adds 1 and sends the total; once it
				// reaches 10, the next Update unlocks ach_build_foundation_10.
				Stat_build_foundationCount += 1;
				SetStat(StatType.stat_build_foundationCount, Stat_build_foundationCount);
				break;
			}

			// Cooking stand
			case 43:
			{
				if (replicating)
				{
					break;
				}
				UnlockAchievement(AchievementType.ach_build_cookingstandOne);
				break;
			}

			// Purifier
			case 91:
            {
				if(replicating)
				{
					break;
				}
				UnlockAchievement(AchievementType.ach_build_purifierOne);
				break;
			}


			// Sail and big anchor
			case 126:
			{
				// These only set flags; ach_sailor is unlocked later in EvaluateAchievement once
				// both flags are true.
				TempStat_builtSail = true;
				break;
			}
			case 6:
			{
				TempStat_builtBigAnchor = true;
				break;
			}

			// Paintings
			case 331:
			case 332:
			case 333:
			case 334:
			case 335:
			case 336:
			case 337:
			case 338:
            {
				// A painting index already in the set is ignored, so one painting placed twice
				// counts once; the eighth distinct index among the eight listed unlocks the
				// achievement.
				if(uniquePaintingIndexes.Contains(uniqueIndex))
                {
					break;
                }
				uniquePaintingIndexes.Add(uniqueIndex);
				if (uniquePaintingIndexes.Count >= 8)
                {
					UnlockAchievement(AchievementType.ach_allRBPaintings);
				}
                break;
            }

			// Pipe long and short
			case 277:
			case 341:
			{
				// Both pipe indexes add to one shared counter that ach_pipes_30 checks.
				TempStat_pipesPlaced++;
				break;
			}

			// Beehive
			case 290:
			{
				TempStat_beeHivesPlaced++;
				break;
			}
		}
	}

	public static void CheckAchievementForRemovedUniqueBlockIndex(int uniqueIndex)
	{
		// Only session state is reversed: the foundation count and achievements already unlocked
		// stay as they are.
		switch (uniqueIndex)
		{
			case 126:
			{
				TempStat_builtSail = false;
				break;
			}
			case 6:
			{
				TempStat_builtBigAnchor = false;
				break;
			}

			// Paintings
			case 331:
			case 332:
			case 333:
			case 334:
			case 335:
			case 336:
			case 337:
			case 338:
			{
				// Removing a painting takes its index out of the set, so placing it again counts
				// again.
				if(uniquePaintingIndexes.Contains(uniqueIndex))
                {
					uniquePaintingIndexes.Remove(uniqueIndex);
				}
				break;

			}

			// Pipes
			case 277:
			case 341:
                {
					// The clamp keeps the count at zero or above; removing a pipe while the count
					// is 0 leaves 0, not -1.
					TempStat_pipesPlaced = Mathf.Clamp(TempStat_pipesPlaced - 1, 0, int.MaxValue);
					break;
                }

			case 290:
			{
				TempStat_beeHivesPlaced = Mathf.Clamp(TempStat_beeHivesPlaced - 1, 0, int.MaxValue);
				break;
			}
		}
	}

	/// <summary>
	/// Sets only the sail and big anchor flags for restored blocks; other indexes are ignored.
	/// </summary>
	public static void CheckAchievementForOnRestoreBlockIndex(int uniqueIndex)
    {
        switch (uniqueIndex)
        {
			case 126:
			{
				TempStat_builtSail = true;
				break;
			}
			case 6:
			{
				TempStat_builtBigAnchor = true;
				break;
			}
        }
	}
	#endregion

	#region MYSTERY PACKAGE CLAIMED
	/// <Summary>
	/// Simplified version so can be called from everywhere
	/// </Summary>
	public static void CheckMysterPackageAchievement(List<Item_Base> items)
    {
		// Unlocks when HasUnlockedAllItems returns true for the given list.
		if(HasUnlockedAllItems(items))
        {
			UnlockAchievement(AchievementType.ach_allMysteryLootUnlocked);
		}
    }


	/// <summary>
	/// A null list gives false, and an empty list gives true. The first item that
	/// SO_MysteryPackageLoot.IsPossibleYieldItem accepts gives false; for example, [a, b] with only
	/// b accepted returns false when b is reached.
	/// </summary>
	private static bool HasUnlockedAllItems(List<Item_Base> items)
    {
		if (items == null)
        {
			return false;
		}
        foreach (var item in items)
        {
			if (SO_MysteryPackageLoot.IsPossibleYieldItem(item))
            {

				return false;
            } 
        }

		return true;
    }
	#endregion // MYSTERY PACKAGE CLAIMED

	/// <summary>
	/// The thresholds are cumulative, so day 30 unlocks the day, week and month achievements in one
	/// call. Later calls are harmless because UnlockAchievement(type) skips achievements already
	/// held. OnJoinGame attaches this handler, and OnLeaveGame does not detach it.
	/// </summary>
	private static void OnDayCountChange(int dayCount)
    {
        if (!ShouldTrackAchievements)
        {
            return;
        }

        if (dayCount >= 1)
		{
			UnlockAchievement(AchievementType.ach_survivor_day);
		}
		if (dayCount >= 7)
		{
			UnlockAchievement(AchievementType.ach_survivor_week);
		}
		if (dayCount >= 30)
		{
			UnlockAchievement(AchievementType.ach_survivor_month);
		}
		if (dayCount >= 365)
		{
			UnlockAchievement(AchievementType.ach_survivor_year);
		}
	}
}

/*
 * Keeps one process-wide set of current game mode values, loaded once from the assets in the
 * Resources folder GameModeSO. InitializeGameModes loads them and makes the second loaded asset
 * the default. SelectCurrentGameMode records the requested mode on GameManager and switches to the
 * asset whose gameMode matches it. GetCurrentGameModeValue reselects from GameManager.GameMode
 * when nothing is current. The tame and entity lookups read the current asset directly, so one of
 * the other methods must have run first.
 */
using UnityEngine;

public static class GameModeValueManager
{
	private static SO_GameModeValue currentDifficulty;
    /// <summary>
    /// Guards the load so the Resources scan runs at most once; nothing in this class resets it.
    /// </summary>
    private static bool isSetup = false;

    public static bool IsPlayerInvurnerable
	{
		get
		{
			// True when the current asset's alwaysHealthy flag is set or the god mode cheat is on,
			// and false when no current asset comes back.
			return GetCurrentGameModeValue() != null && (GetCurrentGameModeValue().playerSpecificVariables.alwaysHealthy || Cheat.UseGodMode);
		}
	}



    [SerializeField] private static SO_GameModeValue creative;
    [SerializeField] private static SO_GameModeValue peaceful;
    [SerializeField] private static SO_GameModeValue normal;
    [SerializeField] private static SO_GameModeValue hard;

    private static SO_GameModeValue[] gameModeValues;


    public static void InitializeGameModes()
    {
        if (isSetup) return;
        isSetup = true;

        gameModeValues = Resources.LoadAll<SO_GameModeValue>("GameModeSO");

        // The default is the asset at index 1, so the folder needs at least two assets or this
        // line throws.
        currentDifficulty = gameModeValues[1];
    }


    public static void SelectCurrentGameMode(GameMode p_wantedGameMode)
    {
        // The manager's mode is updated even when no asset matches, so the two can then disagree.
        GameManager.GameMode = p_wantedGameMode;

        if (!isSetup) InitializeGameModes();

        if (currentDifficulty.gameMode != p_wantedGameMode)
        {
            // If several assets share the mode, the last one wins; if none match, the previous
            // asset stays current.
            for (int i = 0; i < gameModeValues.Length; i++)
            {
                if(gameModeValues[i].gameMode == p_wantedGameMode)
                {
                    currentDifficulty = gameModeValues[i];
                }
            }
        }

    }

    public static SO_GameModeValue GetCurrentGameModeValue()
    {
        // Selecting by GameManager's mode also triggers the one-time load when it has not happened
        // yet.
        if(currentDifficulty == null)
        {
            SelectCurrentGameMode(GameManager.GameMode);

            if (currentDifficulty == null)
            {
                Debug.LogError("seems like the current game mode was null, after recheck falling back to default procedure");
                currentDifficulty = gameModeValues[1];
            }
        }


        return currentDifficulty;
    }


    /// <summary>
    /// Llama, Goat and Chicken are tame in every mode, and types without a case are never tame. The
    /// rest follow the current asset, with Bear, PolarBear and MamaBear all reading the same bear
    /// entry.
    /// </summary>
    public static bool IsCreatureTameInCurrentGameMode(AI_NetworkBehaviourType type)
    {
        switch (type)
        {
            case AI_NetworkBehaviourType.StoneBird:
                return currentDifficulty.stonebirdVariables.isTame;
            case AI_NetworkBehaviourType.PufferFish:
                return currentDifficulty.pufferfishVariables.isTame;
            case AI_NetworkBehaviourType.Llama:
                return true;
            case AI_NetworkBehaviourType.Goat:
                return true;
            case AI_NetworkBehaviourType.Chicken:
                return true;
            case AI_NetworkBehaviourType.Boar:
                return currentDifficulty.boarVariables.isTame;
            case AI_NetworkBehaviourType.Rat:
                return currentDifficulty.ratVariables.isTame;
            case AI_NetworkBehaviourType.Shark:
                return currentDifficulty.sharkVariables.isTame;
            case AI_NetworkBehaviourType.Bear:
            case AI_NetworkBehaviourType.PolarBear:
                return currentDifficulty.bearVariables.isTame;
            case AI_NetworkBehaviourType.MamaBear:
                return currentDifficulty.bearVariables.isTame;
            case AI_NetworkBehaviourType.ButlerBot:
                return currentDifficulty.butlerBotVariables.isTame;

            default:
                return false;
        }
    }

    /// <summary>
    /// Several types share one entry; for example, StoneBird_Caravan uses stonebirdVariables and
    /// Rat_Tangaroa uses ratVariables. Unlisted types give null, which callers must handle.
    /// </summary>
    public static EntityVariables GetDifficultyEntityVariableFromAINetworkBehaviourType(AI_NetworkBehaviourType type)
    {
        switch (type)
        {
            case AI_NetworkBehaviourType.StoneBird_Caravan:
            case AI_NetworkBehaviourType.StoneBird:
                return currentDifficulty.stonebirdVariables;
            case AI_NetworkBehaviourType.PolarBear:
            case AI_NetworkBehaviourType.MamaBear:
            case AI_NetworkBehaviourType.Bear:
                return currentDifficulty.bearVariables;
            case AI_NetworkBehaviourType.PufferFish:
                return currentDifficulty.pufferfishVariables;
            case AI_NetworkBehaviourType.Boar:
                return currentDifficulty.boarVariables;
            case AI_NetworkBehaviourType.Rat:
            case AI_NetworkBehaviourType.Rat_Tangaroa:
                return currentDifficulty.ratVariables;
            case AI_NetworkBehaviourType.Shark:
                return currentDifficulty.sharkVariables;
            case AI_NetworkBehaviourType.Pig:
                return currentDifficulty.pigVariables;
            case AI_NetworkBehaviourType.ButlerBot:
                return currentDifficulty.butlerBotVariables;
            case AI_NetworkBehaviourType.AnglerFish:
                return currentDifficulty.anglerFishVariables;
            case AI_NetworkBehaviourType.Hyena:
                return currentDifficulty.hyenaVariables;
            case AI_NetworkBehaviourType.Boss_Varuna:
                return currentDifficulty.varunaBossVariables;
            case AI_NetworkBehaviourType.HyenaBoss:
                return currentDifficulty.utopiaBossVariables;

            default:
                return null;
        }
    }
}

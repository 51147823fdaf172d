/*
 * The settings of one game mode (creative, peaceful, normal, hard, ...), a ScriptableObject asset
 * loaded by GameModeValueManager from Resources "GameModeSO". Each group holds the values one
 * part of the game reads; the creature groups share EntityVariables.
 */
using System;
using UnityEngine;

/// <summary>
/// CreateAssetMenu adds an entry to Unity's Create menu, so each mode is its own asset made there.
/// The field initializers below are the values a new asset starts with.
/// </summary>
[CreateAssetMenu(fileName = "GameModeValue", menuName = "GameModeValue")]
public class SO_GameModeValue : ScriptableObject
{
	/// <summary>
	/// Stored in the asset itself. It does not follow the asset's file name.
	/// </summary>
	public GameMode gameMode;

	public PlayerSpecificVariables playerSpecificVariables = new PlayerSpecificVariables();
	public ToolVariables toolVariables = new ToolVariables();
	public NourishmentVariables nourishmentVariables = new NourishmentVariables();
	public SpecialEffectsVariables specialEffectsVariables = new SpecialEffectsVariables();
	public LandmarkVariables landmarkVariables = new LandmarkVariables();
	public AchievementVariables achievementVariables = new AchievementVariables();
	public RaftSpecificVariables raftSpecificVariables = new RaftSpecificVariables();
	public EnviromentalVariables enviromentalVariables = new EnviromentalVariables();
	public ItemSpecificVariables itemSpecificVariables = new ItemSpecificVariables();
	public DomesticVariables domesticVariables = new DomesticVariables();

	/// <summary>
	/// Each field gets its own instance, so fields of the same class, such as pufferfishVariables
	/// and stonebirdVariables, never share values.
	/// </summary>
	public SharkVariables sharkVariables = new SharkVariables();
	public SeagullVariables seagullVariables = new SeagullVariables();
	public SpawningEntityVariables pufferfishVariables = new SpawningEntityVariables();
	public SpawningEntityVariables stonebirdVariables = new SpawningEntityVariables();
	public EntityVariables boarVariables = new EntityVariables();
	public EntityVariables bearVariables = new EntityVariables();
	public EntityVariables ratVariables = new EntityVariables();
	public EntityVariables pigVariables = new EntityVariables();
	public EntityVariables hyenaVariables = new EntityVariables();
	public EntityVariables anglerFishVariables = new EntityVariables();
	public EntityVariables butlerBotVariables = new EntityVariables();
	public EntityVariables varunaBossVariables = new EntityVariables();
	public EntityVariables utopiaBossVariables = new EntityVariables();

	/// <summary>
	/// Serializable lets Unity store these nested fields inside the asset and show them in the
	/// inspector. Each nested group below needs this too.
	/// </summary>
	[Serializable]
	public class ToolVariables
	{
		public bool areToolsIndestructible;
		public float toolDurabilityLossMultiplier = 1f;
		public float removeSpeedMultiplier = 1f;
	}

	[Serializable]
	public class NourishmentVariables
	{
		public float thirstDecrementRateMultiplier = 1f;
	}

	[Serializable]
	public class SpecialEffectsVariables
	{
		public float damageOverTimeMultiplier = 1f;
		public float damageAreaMultiplier = 1f;
	}

	[Serializable]
	public class LandmarkVariables
	{
		public float explosiveThrowerDamageMultiplier = 1f;
		public float explosiveThrowerIntervallMultiplier = 1f;
	}

	[Serializable]
	public class AchievementVariables
	{
		public bool trackAchievments = true;
	}

	[Serializable]
	public class RaftSpecificVariables
	{
		/// <summary>
		/// Anchoring is off by default, while buoyancy and prewarming of floating items are on. A
		/// mode has to set these explicitly to differ.
		/// </summary>
		public bool isRaftAlwaysAnchored;
		public bool usesBuoyancy = true;
		public bool prewarmFloatingItems = true;
	}

	[Serializable]
	public class EnviromentalVariables
	{
		public bool spawnObjects = true;
	}

	[Serializable]
	public class ItemSpecificVariables
	{
		public float sharkBaitHealthMultiplier = 1f;
	}

	[Serializable]
	public class DomesticVariables
	{
		/// <summary>
		/// Like the multipliers in the other groups, these start at 1f.
		/// </summary>
		public float startHunger = 1f;
		public float hungerGain = 1f;
		public float starveTime = 1f;
	}

	/// <summary>
	/// Adds a spawn switch to the shared creature values. Pufferfish and stonebird use it directly,
	/// and SeagullVariables builds on it, so seagulls have shouldSpawn as well as attacksCrops.
	/// </summary>
	[Serializable]
	public class SpawningEntityVariables : EntityVariables
	{
		public bool shouldSpawn = true;
	}

	/// <summary>
	/// Sharks get the shared creature values plus two rate multipliers, both starting at 1f.
	/// </summary>
	[Serializable]
	public class SharkVariables : EntityVariables
	{
		public float attackRateMultiplier = 1f;
		public float spawnRateMultiplier = 1f;
	}

	[Serializable]
	public class SeagullVariables : SpawningEntityVariables
	{
		public bool attacksCrops = true;
	}
}

/*
 * Stores spawner settings for player-count ranges and returns the entry that fits a given player
 * count.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "ObjectSpawner", menuName = "Raft/Miscellaneous/ObjectSpawner", order = 1)]
public class SO_ObjectSpawner : ScriptableObject
{
	public ObjectSpawnerAssetSettings GetSettings(int playerCount)
	{
		// Non-fallback entries are matched in array order, so with ranges 1–2 and 2–4 two players
		// get the first.
		ObjectSpawnerAssetSettings objectSpawnerAssetSettings = this.settings.FirstOrDefault(s => !s.fallback && s.PlayerCountWithinRange(playerCount));
		if (objectSpawnerAssetSettings == null)
		{
			// The fallback's own range is ignored. The result is null when there is no fallback
			// either.
			objectSpawnerAssetSettings = this.settings.FirstOrDefault(s => s.fallback);
		}
		return objectSpawnerAssetSettings;
	}

	[SerializeField]
	private ObjectSpawnerAssetSettings[] settings;
}

using Steamworks;

public class Achievement
{
	public AchievementType type;

	public bool achieved;

	public Achievement(AchievementType type)
	{
		this.type = type;
		// Read the unlocked state from Steam so HasUnlocked holds across sessions.
		SteamUserStats.GetAchievement(type.ToString(), out achieved);
	}
}

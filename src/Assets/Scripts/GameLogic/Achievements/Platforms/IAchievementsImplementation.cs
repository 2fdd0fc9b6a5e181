/// <summary>
/// Achievements of a platform (Steam, Google Play, Game Center).
/// </summary>
public interface IAchievementsImplementation
{
	void ShowAchievements();
	void UnlockAchievement(string _achievementID);
}

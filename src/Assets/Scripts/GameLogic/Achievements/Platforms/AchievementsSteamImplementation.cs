/*
 * PC_STEAM implementation of IAchievementsImplementation, which unlocks achievements through
 * Steamworks SteamUserStats. ShowAchievements does nothing on this platform.
 */
using UnityEngine;
using Steamworks;

/// <summary>
/// Achievements STEAM implementation.
/// </summary>
public class AchievementsSteamImplementation : IAchievementsImplementation 
{
	#region Constructors
	/////////////////////////////////////////////////////////////////////////////
	public AchievementsSteamImplementation()
	{
	}
	#endregion

	#region Override Methods
	/////////////////////////////////////////////////////////////////////////////
	#region IAchievementsImplementation
	/// <summary>
	/// Shows the achievements.
	/// </summary>
	public void ShowAchievements()
	{

	}


	/// <summary>
	/// Unlocks the achievement.
	/// </summary>
	/// <param name="_achievementID">_achievement identifier.</param>
	public void UnlockAchievement(string _achievementID)
	{
		if (_achievementID != null)
		{
			Debug.Log("<b>[AchievementsSTEAM] Unlocking Achievement</b> " + _achievementID);

			// SetAchievement reports success as a bool. A false result is only logged, with no
			// retry, and the caller gets no signal.
			bool bSucceed = SteamUserStats.SetAchievement(_achievementID);
			if (bSucceed)
			{
				Debug.Log("<b>[AchievementsSTEAM] Success!</b>");
			}
			else{
				Debug.LogError("[AchievementsSTEAM] ERROR!");
			}
		}
		else
		{
			// A null ID is logged and Steam is never called.
			Debug.LogError("<b>[AchievementsSTEAM] ERROR! Achievement is NULL!");
		}
	}
	#endregion
	#endregion


}

/*
 * Android implementation of IAchievementsImplementation, which forwards achievement display and
 * unlock requests to Google Play Games through the Prime31 PlayGameServices plugin.
 */
using UnityEngine;

/// <summary>
/// Achievements google play implementation.
/// </summary>
public class AchievementsGooglePlayImplementation : IAchievementsImplementation 
{
	#region Constructors
	/////////////////////////////////////////////////////////////////////////////

	public AchievementsGooglePlayImplementation()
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
		Prime31.PlayGameServices.showAchievements();
	}

	/// <summary>
	/// Unlocks the achievement.
	/// </summary>
	/// <param name="_achievementID">_achievement identifier.</param>
	public void UnlockAchievement(string _achievementID)
	{
		// A null ID is only logged as an error, and nothing is sent to Google Play.
		if (_achievementID != null)
		{
			Debug.Log("<b>[AchievementsGooglePlay] Unlocking Achievement</b> " + _achievementID);
			// The second argument is passed as true on every unlock.
			Prime31.PlayGameServices.unlockAchievement(_achievementID, true);
		}
		else
		{
			Debug.LogError("<b>[AchievementsGooglePlay] ERROR! Achievement is NULL!");
		}
	}
	#endregion
	#endregion


}

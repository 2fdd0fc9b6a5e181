/*
 * Game Center version of the achievements interface that makes no platform calls. Showing
 * achievements does nothing. Unlocking only writes the given identifier to the Unity log, or
 * writes an error entry when the identifier is null.
 */
using UnityEngine;

public class AchievementsGameCenterImplementation : IAchievementsImplementation 
{
	#region Constructors
	/////////////////////////////////////////////////////////////////////////////


	public AchievementsGameCenterImplementation()
	{
		
	}
		
	#endregion
	#region Override Methods
	/////////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////////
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
		// Only null reaches the error branch. An empty string passes this check and is logged as a
		// normal unlock.
		if (_achievementID != null)
		{
			Debug.Log("<b>[AchievementsGameCenter] Unlocking Achievement</b> " + _achievementID);
		}else
		{
			Debug.LogError("<b>[AchievementsGameCenter] ERROR! Achievement is NULL!");
		}
	}
	#endregion






	#endregion
}

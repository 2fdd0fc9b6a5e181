/*
 * Sets up a character selection button once. Its first Update finds the player selection menu and
 * reads whether Character is unlocked from saved data. It then gives each child Image named
 * "Avatar" either that character's sprite or the locked sprite. Clicks later pass the button's
 * GameObject to the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CharacterSkin : MonoBehaviour
{
	#region Properties
    public SBJB2TECharacters Character { get; set; }
	public bool IsUnlocked { get; private set; }
	public bool IsLoaded { get { return m_bFirstRun == false; } }
	#endregion

	#region Variables
	private PlayerSelectionMenu m_playerSelectionMenu = null;
	private bool m_bFirstRun = true;
	#endregion

	#region Functions
	public void Update()
	{
		// m_bFirstRun is cleared at the end whatever happened, so if GlobalManager or its saved
		// data is not ready on that frame, IsUnlocked stays false and the locked sprite remains.
		if (m_bFirstRun)
		{
			if (MenusManager.Instance.playerSelectionMenu != null)
			{
				m_playerSelectionMenu = MenusManager.Instance.playerSelectionMenu.GetComponent<PlayerSelectionMenu>();
			}

			if (GlobalManager.isLoaded && GlobalManager.Instance.SavedGameData != null)
			{
				IsUnlocked = GlobalManager.Instance.SavedGameData.IsCharacterUnlocked(Character);
			}
			
			Image[] images = gameObject.GetComponentsInChildren<Image>();
			for (int i = 0; i < images.Length; ++i)
			{
				if (images[i] != null && images[i].gameObject != null && images[i].name.Equals("Avatar"))
				{
					// TOTAL_CHARACTERS is not a playable entry, so it always gets the locked
					// sprite.
					if (IsUnlocked && !Character.Equals(SBJB2TECharacters.TOTAL_CHARACTERS))
					{
						string characterString = SBJB2TEUtils.CharacterEnumToString(Character);
						images[i].sprite = ResourcesManager.Instance.GetSprite("character_" + characterString);
					}
					else
					{
						images[i].sprite = ResourcesManager.Instance.GetSprite("character_unlock");
					}
				}
			}
			
			m_bFirstRun = false;
		}
	}
	
	public void OnSelectedCharacter()
	{
		Debug.Log("Selected Button: " + this.gameObject);
		// m_playerSelectionMenu is only filled during the first Update, so a click before then, or
		// with no menu found, has no menu to call.
		m_playerSelectionMenu.OnSelectCharacter(this.gameObject);
	}
	#endregion
}

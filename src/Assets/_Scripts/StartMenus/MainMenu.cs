/*
 * Drives the main menu's button groups and keyboard or controller focus. Awake gathers Buttons
 * from the main, modes and social groups. A delayed coroutine makes one group current and focuses
 * its first entry. Up and down events move focus through the current group with wrap-around,
 * skipping non-interactable buttons, and pointer-enter focuses the hovered object. Focusing colors
 * the label, selects the button and places two star markers beside it. Update gates the social and
 * leaderboard buttons on the user ID, dims disabled buttons and shows the user name. Callbacks
 * switch groups, set MenusManager's match type and request the next menu; OnDisable removes the
 * listeners added in OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main Menu specific script.
/// </summary>
public class MainMenu : MonoBehaviour
{
	[Header("GO References")]
	public GameObject mainGroupButtons;
	public GameObject modesGroupButtons;
	public GameObject socialGroupButtons;

	public GameObject acceptButton;
	public GameObject cancelButton;
	public GameObject leaderboardsWindow;
	public GameObject startGameButton;
	public GameObject socialButton;
	public GameObject multiplayerDisabledOnEventsButton;

	[Header("Focus")]
	public GameObject starLeft;
	public GameObject starRight;
	/// <summary>
	/// Added to the focused button's world y when the stars are moved vertically.
	/// </summary>
	public float starOffsetY;
	/// <summary>
	/// Gap between the outermost child bounds of the focused button and each star.
	/// </summary>
	public float starMarginX;
	public Color FocusedColor;

	[Header("User")]
	public GameObject userGO;

	/// <summary>
	/// Filled once in Awake in hierarchy order, and that order is the up/down navigation order.
	/// </summary>
	private List<Button> mainButtons;
	private List<Button> modesButtons;
	private List<Button> socialButtons;
	/// <summary>
	/// The group navigation works on; null until a DelayedToggleButtons run assigns it, and cleared
	/// again in OnDisable.
	/// </summary>
	private Button[] currentButtons;
	private Button focusedButton;

	private Text m_userNameText;

	#region UnityMethods
	/// <summary>
	/// Sets initial references.
	/// </summary>
	private void Awake ()
	{
		InitButtons();

		if ( userGO )
		{
			// The child named "UserName" supplies the label that Update rewrites every frame.
			GameObject userNameGO = userGO.transform.FindChild("UserName").gameObject;
			if ( userNameGO )
			{
				m_userNameText = userNameGO.GetComponent<Text>();
			}
		}
		if ( m_userNameText == null )
		{
			Debug.LogError( "[MainMenu] Error initializing UserName text component." );
		}
	}

	/// <summary>
	/// Adds event listeners.
	/// </summary>
	private void OnEnable () 
	{
		SBJB2TEEventsManager.AddListener( GameEvent.PressedUp, OnPressedUp );
		SBJB2TEEventsManager.AddListener( GameEvent.PressedDown, OnPressedDown );
		SBJB2TEEventsManager.AddListener( GameEvent.PressedButtonB, OnPressedB );
		SBJB2TEEventsManager.AddListener( GameEvent.PointerEnter, OnPointerEnter );

        // In event mode the social button is replaced by the disabled-on-events placeholder;
        // outside event mode only the placeholder is hidden; if GlobalManager is not loaded,
        // neither changes.
        if (GlobalManager.isLoaded && GlobalManager.Instance.EventModeEnabled)
        {
            socialButton.SetActive(false);
            multiplayerDisabledOnEventsButton.SetActive(true);
        }
        else
        if (GlobalManager.isLoaded && !GlobalManager.Instance.EventModeEnabled)
        {
            multiplayerDisabledOnEventsButton.SetActive(false);
        }
    }

	/// <summary>
	/// Removes event listeners and clears references.
	/// </summary>
	void OnDisable () 
	{
		SBJB2TEEventsManager.RemoveListener( GameEvent.PressedUp, OnPressedUp );
		SBJB2TEEventsManager.RemoveListener( GameEvent.PressedDown, OnPressedDown );
		SBJB2TEEventsManager.RemoveListener( GameEvent.PressedButtonB, OnPressedB );
		SBJB2TEEventsManager.RemoveListener( GameEvent.PointerEnter, OnPointerEnter );
		
		// Dropping the group and restoring the focused label to white leaves no stale focus; a
		// group must be toggled in again before up/down does anything.
		currentButtons = null;
		
		if ( focusedButton != null )
		{
			focusedButton.GetComponentInChildren<Text>(true).color = Color.white;
			focusedButton = null;
		}
	}

	/// <summary>
	/// Updates visibility of objects.
	/// </summary>
	private void Update ()
	{
        // In the editor or a beta build, C adds a confetti component; the GetComponent check means
        // only the first press adds one.
        if ( GlobalManager.Instance.IsEditorOrVersionBeta )
        {
			if ( Input.GetKeyDown( KeyCode.C ) )
			{
				Confetti cnf = this.gameObject.GetComponent< Confetti >();
				if ( cnf == null )
				{
					cnf = this.gameObject.AddComponent< Confetti >();
					cnf.InitializeConfetti( 500, this.gameObject );
				}
			}
		}

        if ( this.acceptButton != null )
        {
            bool controllerAvailable = InputManager.isLoaded && InputManager.Instance.IsAvailable(SBJB2TEInputs.CONTROLLER); 
            // The accept prompt shows only while a controller is available and the leaderboards
            // window is closed.
            acceptButton.SetActive( controllerAvailable && !leaderboardsWindow.activeSelf );
        }

		starLeft.SetActive( focusedButton != null );
		starRight.SetActive( focusedButton != null );

		// Runs every frame so that buttons react when MyID changes.
		UpdateInteractuableButtons();

		if (userGO.activeSelf && GlobalManager.isLoaded )
		{
			m_userNameText.text = GlobalManager.Instance.MyUserName;
		}
	}

	bool OnPressedB( GameEvent gameEvent, params object[] param )
	{
		// B acts as the menu's cancel.
		ButtonCancel();
		return false; // Not consume this event since it will only be processed if a pop window isn't open
	}
	
	bool OnPressedA( GameEvent gameEvent, params object[] param )
	{
		return false; // Not consume this event since it will only be processed if a pop window isn't open
	}
	
	/// <summary>
	/// Focus is matched by GameObject name, not reference. With three buttons and index 1 focused,
	/// GetNextButtonIndex(1) gives 2 if that one is interactable. Without a match, the first button
	/// is focused.
	/// </summary>
	bool OnPressedDown( GameEvent gameEvent, params object[] param )
	{
		Button newButton = null;
		
		if ( currentButtons != null && currentButtons.Length >= 1 )
		{
			if ( focusedButton != null )
			{
				for ( int i = 0; i<currentButtons.Length; i++ )
				{
					if ( currentButtons[i] != null && currentButtons[i].gameObject.name.Equals( focusedButton.gameObject.name ))
					{
						newButton = currentButtons[GetNextButtonIndex(i)];
						break;
					}
				}
			}
			if ( newButton == null )
			{
				newButton = currentButtons[0];
			}
			if ( newButton != null )
			{
				RefreshFocusedButton( newButton.gameObject );
			}
		}

		return false; // Not consume this event since it will only be processed if a pop window isn't open
	}
	
	/// <summary>
	/// Mirrors OnPressedDown, stepping backwards and falling back to the last button.
	/// </summary>
	bool OnPressedUp( GameEvent gameEvent, params object[] param )
	{
		Button newButton = null;
		
		if ( currentButtons != null && currentButtons.Length >= 1 )
		{
			if ( focusedButton != null )
			{
				for ( int i = 0; i<currentButtons.Length; i++ )
				{
					if ( currentButtons[i] != null && currentButtons[i].gameObject.name.Equals( focusedButton.gameObject.name ))
					{
						newButton = currentButtons[GetPreviousButtonIndex(i)];
						break;
					}
				}
			}
			if ( newButton == null )
			{
				newButton = currentButtons[currentButtons.Length - 1];
			}
			if ( newButton != null )
			{
				RefreshFocusedButton( newButton.gameObject );
			}
		}
				
		return false; // Not consume this event since it will only be processed if a pop window isn't open
	}
	
	bool OnPointerEnter( GameEvent gameEvent, params object[] param )
	{
		// The event's first argument is cast to the GameObject under the pointer.
		RefreshFocusedButton(((GameObject)param[0]));
		return false;
	}

	private void RefreshFocusedButton( GameObject _nextFocusedGO )
	{
		if (!_nextFocusedGO)
		{
			Debug.LogError( "Next focused button is null" );
			return;
		}

		// A disabled Button is refused before the sound plays, so focus stays where it was.
		if (_nextFocusedGO.GetComponent<Button>() != null && !_nextFocusedGO.GetComponent<Button>().interactable)
		{
			Debug.Log( "Next focused button isn't interactable" );
			return;
		}

		if ( MenusManager.isLoaded )
		{
			// The select sound plays through MenusManager's source only when that manager is
			// loaded.
			SoundManager.Instance.PlaySound( MenusManager.Instance.MenusSoundSource, ResourcesManager.Instance.GetAudio("SFX_Select") );
		}

		// On the SBJB2TE_GAMERS_PC_WIN target, the method ends after the sound: focus, label color
		// and stars are left as they were. InitButtons shows button backgrounds there instead.
		if ( !PlatformUtils.IsBuildTarget( SBJB2TESupportedPlatforms.SBJB2TE_GAMERS_PC_WIN ) ) 
		{
			if ( focusedButton != null )
			{
				focusedButton.GetComponentInChildren<Text>().color = Color.white;
			}
		
			focusedButton = _nextFocusedGO.GetComponent<Button>();
			focusedButton.Select();
		
			focusedButton.GetComponentInChildren<Text>().color = FocusedColor;

            // The stars first move in world space to the button's height plus starOffsetY, keeping
            // their own x and z.
            float height = focusedButton.transform.position.y;
            starLeft.transform.position = new Vector3( starLeft.transform.position.x, height + starOffsetY,  starLeft.transform.position.z );
            starRight.transform.position = new Vector3( starRight.transform.position.x, height + starOffsetY, starRight.transform.position.z );

			Transform child = null;
			float leftPos = float.MaxValue;
			float rightPos = float.MinValue;
			// Finds the horizontal extent of all the button's children in the button's local
			// space. For example, children spanning -80..60 and -40..100 give leftPos -80 and
			// rightPos 100; with starMarginX 20, the stars land at x -100 and 120.
			for ( int i = 0; i < focusedButton.transform.childCount; i++ )
			{
				child = focusedButton.transform.GetChild(i);
				Bounds b = RectTransformUtility.CalculateRelativeRectTransformBounds(child.parent, child);
				if ( b.min.x < leftPos )
				{
					leftPos = b.min.x;
				}
				
				if ( b.max.x > rightPos )
				{
					rightPos = b.max.x;
				}
			}
			// Only x is set here; y keeps the value that the world-space move above produced.
			starLeft.GetComponent<RectTransform>().anchoredPosition = new Vector2( leftPos - starMarginX, starLeft.GetComponent<RectTransform>().anchoredPosition.y );
			starRight.GetComponent<RectTransform>().anchoredPosition = new Vector2( rightPos + starMarginX, starRight.GetComponent<RectTransform>().anchoredPosition.y );
		}

    }

#endregion
    
#region Callbacks
    public void GoToRootMenu()
	{
		// At the root, the cancel button is visible only on the PC_WINDOWS target.
		cancelButton.SetActive( PlatformUtils.IsBuildTarget( SBJB2TESupportedPlatforms.PC_WINDOWS ) );
		modesGroupButtons.SetActive( false );
        socialGroupButtons.SetActive(false);
        mainGroupButtons.SetActive( true );
		ToggleButtons( mainButtons.ToArray() );
		leaderboardsWindow.SetActive( false );

        // Returning to the root clears any match type chosen in a submenu.
        MenusManager.Instance.MatchTypeSelection = SBJB2TEMatchType.UNKNOWN;
    }

	/// <summary>
	/// On press cancel button, returns to previous menu.
	/// </summary>
	public void ButtonCancel()
	{
		// The root group is recognized by its first button matching the first main button. At the
		// root, cancel opens the exit popup, whose answer reaches ButtonExit; elsewhere it returns
		// to the root.
		if ( currentButtons != null && currentButtons.Length > 0 && currentButtons[0] == mainButtons.ToArray()[0]  )
		{
            GlobalManager.Instance.ShowPopupWindow( "ASK_RETURN_TO_MENU_MESSAGE", ButtonExit, true, true, false );
		}
		else
		{
            GoToRootMenu();
		}
	}

    /// <summary>
    /// On press start game button, show modes buttons
    /// </summary>
    public void ButtonStartGame()
    {
        // In event mode, start skips the modes group and goes straight to single player.
        if (GlobalManager.isLoaded && GlobalManager.Instance.EventModeEnabled)
        {
            ButttonSinglePlayer();
        }
        else
        {
            cancelButton.SetActive(true);
            mainGroupButtons.SetActive(false);
            modesGroupButtons.SetActive(true);

            ToggleButtons(modesButtons.ToArray());
        }
    }

    /// <summary>
    /// On press social button, show social buttons
    /// </summary>
    public void ButtonSocial()
    {
        cancelButton.SetActive(true);
        mainGroupButtons.SetActive(false);
        socialGroupButtons.SetActive( true );

		MenusManager.Instance.StartGSConnectionChecking();

        ToggleButtons(socialButtons.ToArray());
    }

	/// <summary>
	/// Sets single player mode and goes to character selection scene while playing select sound.
	/// </summary>
	public void ButttonSinglePlayer()
	{
        SoundManager.Instance.PlaySound(MenusManager.Instance.MenusSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button"));
        MenusManager.Instance.MatchTypeSelection = SBJB2TEMatchType.SINGLE_PLAYER;

        if (GlobalManager.isLoaded)
        {

			// When clean progress is requested and the save already has single-player data, that
			// data is initialized again before the check below picks the destination.
			if ( GlobalManager.Instance.SinglePlayerCleanProgress && GlobalManager.Instance.SavedGameData != null && GlobalManager.Instance.SavedGameData.IsSinglePlayerInitialized() )
			{
				GlobalManager.Instance.SavedGameData.InitializeSinglePlayer();
			}

			// An initialized single-player save resumes on the map with its saved character;
			// otherwise character selection opens. If GlobalManager is not loaded, only the match
			// type is set.
			if ( GlobalManager.Instance.SavedGameData != null && GlobalManager.Instance.SavedGameData.IsSinglePlayerInitialized() )
			{
				GlobalManager.Instance.MyUserCharacter = GlobalManager.Instance.SavedGameData.MySinglePlayerCharacter;
				MenusManager.Instance.SetMenu(SBJB2TEMenus.SINGLE_PLAYER_MAP, 0.05f);
			}
			else
			{
				MenusManager.Instance.SetMenu(SBJB2TEMenus.CHARACTER_SELECTION, 0.05f);
			}		
        }
	}

	/// <summary>
	/// Sets WORLD_CHAMPIONSHIP mode and goes to character selection scene while playing select sound.
	/// </summary>
	public void ButtonWorldChampionShip()
	{
		SoundManager.Instance.PlaySound( MenusManager.Instance.MenusSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button") );
		MenusManager.Instance.MatchTypeSelection = SBJB2TEMatchType.WORLD_CHAMPIONSHIP;
		MenusManager.Instance.SetMenu(SBJB2TEMenus.CHARACTER_SELECTION, 0.05f);
	}

	/// <summary>
	/// Sets VS_UNRANKED mode and goes to character selection scene while playing select sound.
	/// </summary>
	public void ButtonVsUnranked()
	{
		SoundManager.Instance.PlaySound( MenusManager.Instance.MenusSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button") );
		MenusManager.Instance.MatchTypeSelection = SBJB2TEMatchType.VS_UNRANKED;
		MenusManager.Instance.SetMenu(SBJB2TEMenus.CHARACTER_SELECTION, 0.05f);
	}

	/// <summary>
	/// Sets SIMPLY_BLACKJACK mode and goes to character selection scene while playing select sound.
	/// </summary>
	public void ButtonSimplyBlackjack()
	{
		SoundManager.Instance.PlaySound( MenusManager.Instance.MenusSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button") );
		MenusManager.Instance.MatchTypeSelection = SBJB2TEMatchType.SIMPLY_BLACKJACK;
		MenusManager.Instance.SetMenu(SBJB2TEMenus.CHARACTER_SELECTION, 0.05f);
	}
	
    /// <summary>
    /// On press options button, goes to options while playing select sound.
    /// </summary>
	public void ButtonOptions()
	{
		SoundManager.Instance.PlaySound( MenusManager.Instance.MenusSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button") );
		MenusManager.Instance.SetMenu(SBJB2TEMenus.OPTIONS, 0.05f);
	}

	/// <summary>
	/// On press credits button, goes to credit scene while playing select sound.
	/// </summary>
	public void ButtonCredits()
	{
		SoundManager.Instance.PlaySound( MenusManager.Instance.MenusSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button") );
		MenusManager.Instance.SetMenu(SBJB2TEMenus.CREDITS, 0.05f);
	}

	/// <summary>
	/// On press exit button, generates a new popup that asks confirm exit.
	/// </summary>
    /// <param name="_answer">Answer from the popup.</param>
	public void ButtonExit( PopupWindowAnswer _answer  )
	{
		// Accept quits; any other answer closes the popup, using the key that ButtonCancel opened
		// it with.
		if ( _answer.Equals(PopupWindowAnswer.ACCEPT))
		{
			Application.Quit();
		}
		else
		{
			GlobalManager.Instance.ClosePopupWindow( "ASK_RETURN_TO_MENU_MESSAGE" );
		}
	}

	#endregion

	/// <summary>
	/// Only direct children that carry a Button themselves and are active at this moment are
	/// collected, so a child activated later never joins navigation.
	/// </summary>
	void InitButtons()
	{
		GameObject go = null;
		//Use the same assignment model for the separate submenus
		mainButtons = new List<Button>();
		for ( int i = 0; i < mainGroupButtons.transform.childCount; i++ )
		{
			go = mainGroupButtons.transform.GetChild(i).gameObject;
			if ( IsSupportedButton (go) && go.activeSelf )
			{
				mainButtons.Add ( go.GetComponentInChildren<Button>() );
			}
		}
		modesButtons = new List<Button>();
		for ( int i = 0; i < modesGroupButtons.transform.childCount; i++ )
		{
			go = modesGroupButtons.transform.GetChild(i).gameObject;
			
			if ( IsSupportedButton (go) && go.activeSelf )
			{
				modesButtons.Add ( go.GetComponentInChildren<Button>() );
			}
		}
		socialButtons = new List<Button>();
		for ( int i = 0; i < socialGroupButtons.transform.childCount; i++ )
		{
			go = socialGroupButtons.transform.GetChild(i).gameObject;
			
			if ( IsSupportedButton (go) && go.activeSelf )
			{
				socialButtons.Add ( go.GetComponentInChildren<Button>() );
			}
		}

		// On the SBJB2TE_GAMERS_PC_WIN target, every group's button backgrounds are enabled;
		// otherwise only the main group gets explicit wrap-around navigation.
		if ( PlatformUtils.IsBuildTarget( SBJB2TESupportedPlatforms.SBJB2TE_GAMERS_PC_WIN ) )
		{
			ActivateMobileBackground ( mainButtons.ToArray() );
			ActivateMobileBackground ( modesButtons.ToArray() );
			ActivateMobileBackground ( socialButtons.ToArray() );
		}
		else
		{
			FixButtonsNavigation(mainButtons.ToArray() );
		}

        // On Steam, the first social button named Button_Achievement is destroyed and dropped from
        // the list, so navigation never reaches it.
        if (SBJB2TEPlatformRunning.PC_STEAM.Equals(GlobalManager.Instance.PlatformRunning))
        {

			for ( int i = 0; i < socialButtons.Count; i++ )
			{
				if ( socialButtons[i] != null && socialButtons[i].name.Equals( "Button_Achievement" ) )
				{
					Object.Destroy(socialButtons[i].gameObject);
		            socialButtons.RemoveAt( i );
					break;
				}
			}
        }
    }

	/// <summary>
	/// Wires each button's up and down targets to its neighbours with wrap-around. With three
	/// buttons, index 0 goes up to 2 and down to 1, and index 2 goes down to 0.
	/// </summary>
	void FixButtonsNavigation( Button[] buttons )
	{
		for ( int i = 0; i < buttons.Length; i++ )
		{
			if (buttons[i] != null && buttons[i].GetComponent<Button>() != null)
			{
				Navigation nav = buttons[i].GetComponent<Button>().navigation;
				nav.selectOnUp = i - 1 < 0 ? buttons[buttons.Length - 1] : buttons[i - 1];
				nav.selectOnDown = i + 1 == buttons.Length ? buttons[0] : buttons[i + 1];
				// Navigation is a struct, so the edited copy must be assigned back for the change
				// to take effect.
				buttons[i].GetComponent<Button>().navigation = nav;
			}
		}
	}

    /// <summary>
    /// Checks if game object has a button component.
    /// </summary>
    /// <param name="_gameObject">Object parent to check for a button component..</param>
    /// <returns>Returns true if it has a button component.</returns>
	public bool IsSupportedButton( GameObject _gameObject )
	{
		// Only the object itself is checked, not its children.
		if (_gameObject.GetComponent<Button>() == null)
		{
			return false;
		}

        return true;
    }

	private void ActivateMobileBackground( Button[] _buttons )
	{
		for ( int i = 0; i < _buttons.Length; i++ )
		{
			if (_buttons[i] != null && _buttons[i].GetComponent<Image>() != null)
			{
				_buttons[i].GetComponent<Image>().enabled = true;
			}
		}
	}


	private void ToggleButtons( Button[] _nextButtons )
	{
		// The switch happens after 0.01 seconds, so right after this call currentButtons still
		// holds the previous group.
		StartCoroutine( DelayedToggleButtons( _nextButtons, 0.01f ) );
	}

	private IEnumerator DelayedToggleButtons( Button[] _nextButtons, float _fDelay )
	{
		if ( _fDelay > 0 )
		{
			yield return new WaitForSeconds(_fDelay);
		}

		// The old label is reset before the swap. If the new first button is not interactable,
		// RefreshFocusedButton refuses it and focusedButton stays null.
		if ( focusedButton != null )
		{
			focusedButton.GetComponentInChildren<Text>(true).color = Color.white;
			focusedButton = null;
		}
		currentButtons = _nextButtons;
		
		if ( currentButtons.Length >= 1 && currentButtons[0] != null )
		{
			RefreshFocusedButton ( currentButtons[0].gameObject );
		}
	}

	/// <summary>
	/// Only Button_Social and Button_LeaderBoards have their interactable flag driven here, enabled
	/// when MyID is non-empty. Every current button then has the first Image and Text in its
	/// hierarchy set to alpha 1 when interactable or 0.5 when not, but only if that component is
	/// active and enabled.
	/// </summary>
	private void UpdateInteractuableButtons()
	{
		if ( currentButtons != null )
		{
			Image background = null;
			Text text = null;
			foreach( Button bt in currentButtons )
			{
				if ( bt != null )
				{
					if ( GlobalManager.isLoaded )
					{
						switch( bt.name )
						{
						case "Button_Social":
							bt.interactable = !string.IsNullOrEmpty( GlobalManager.Instance.MyID ); 
							break;
						case "Button_LeaderBoards":
							bt.interactable = !string.IsNullOrEmpty(GlobalManager.Instance.MyID ); 
							break;
						default:
							break;
						}
					}

					background = bt.GetComponentInChildren<Image>();
					text = bt.GetComponentInChildren<Text>();
					
					if ( background != null && background.gameObject.activeSelf && background.enabled )
					{
						background.color = new Color( background.color.r, background.color.g, background.color.b, bt.interactable ? 1.0f : 0.5f );
					}
					
					if (  text != null && text.gameObject.activeSelf && text.enabled  )
					{
						text.color = new Color( text.color.r, text.color.g, text.color.b, bt.interactable ? 1.0f : 0.5f );
					}
				}
			}
		}
	}

	private int GetNextButtonIndex( int _currentIndex )
	{
		return GetButtonIndex( _currentIndex, true );
	}
	
	private int GetPreviousButtonIndex( int _currentIndex )
	{
		return GetButtonIndex( _currentIndex, false );
	}

	/// <summary>
	/// Steps one slot at a time with wrap-around until it finds a non-null interactable button or
	/// comes back to the start. Forward from 3 of 4: 3+1 equals 4, so index becomes -1, then 0.
	/// Backward from 0: -1 is below 0, so index becomes 4, then 3. If no other button qualifies,
	/// the start index is returned.
	/// </summary>
	private int GetButtonIndex( int _currentIndex, bool forward )
	{
		int index = _currentIndex;

		do
		{
			if ( forward )
			{
				index = index + 1 == currentButtons.Length ? -1 : index;
				index++;
			}
			else
			{
				index = index - 1 < 0 ? currentButtons.Length : index;
				index--;
			}

			if ( currentButtons[index] != null && currentButtons[index].interactable )
			{
				break;
			}
		}
		while( index != _currentIndex );

		return index;
	}

	public void OnClickShowLeaderboardsButton()
	{
		// While the window is open, Update hides the accept button.
		leaderboardsWindow.SetActive( true );
	}

    public void OnClickShowAchievementsButton()
    {
        // Achievements open only when the network manager is loaded and holds an achievements
        // object.
        if (GamersNetworkManager.isLoaded && GamersNetworkManager.Instance.CurrentAchievements != null )
        {
            GamersNetworkManager.Instance.CurrentAchievements.ShowAchievements();
        }
    }
}

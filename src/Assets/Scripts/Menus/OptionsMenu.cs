/*
 * Runs the options screen, where the player changes language, music and effects volume, screen
 * resolution and full-screen mode, or resets saved progress. Input comes from directional, A/B and
 * pointer-enter game events. Each time the menu is enabled it subscribes to those events and
 * copies the current settings into the m_old fields and the on-screen controls. Changes go to
 * GlobalManager settings straight away as a live preview and mark the menu dirty. Leaving with B
 * either returns to the main menu at once or, when dirty, asks whether to save the changes or
 * restore the copy. Focus is one child of GroupButtons, and its name decides what left and right
 * do.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

public class OptionsMenu : MonoBehaviour
{
	//Group_Language
	//Group_MusicVolume
	//Group_FXVolume
	//Group_Resolution
	//Group_FullScreen

	public GameObject GroupButtons;
    /// <summary>
    /// Hint images turned on or off by Update according to which option has focus and whether a
    /// controller is available.
    /// </summary>
    public GameObject AcceptImageGO;
    public GameObject LeftRightImageGO;

    /// <summary>
    /// Child Text names looked up inside each option group: the control label takes the focus
    /// colour, and the left and right arrows are shown only on the focused group and pulse when
    /// pressed.
    /// </summary>
    public string ControlTextGOName = "Text_Control";
	public string LeftTextGOName = "Text_Left";
	public string RightTextGOName = "Text_Right";

	[Header("Controls")]
	public Image FlagImage;
	public Slider MusicVolumeSlider;
    public Slider FXVolumeSlider;
    public Text ResolutionText;
    public Toggle FullScreenToggle;

	[Header("Focus")]
	public GameObject leftStar;
    public GameObject rightStar;

	/// <summary>
	/// Set by every language, volume, resolution and full-screen change, and cleared only by
	/// BackupCurrentValues, so BackMainMenu asks for confirmation only after something was changed.
	/// </summary>
	private bool m_isDirty = false;
	/// <summary>
	/// Snapshot of the settings taken each time the menu is enabled; DismissChanges writes these
	/// back when the player declines to save.
	/// </summary>
	private string m_oldLanguageName;
	private string m_oldLanguageCode;
	private float m_oldMusicVolume;
	private float m_oldFXVolume;
	private UnityEngine.Resolution m_oldResolution = new UnityEngine.Resolution();
	private bool m_oldFullScreen;

	/// <summary>
	/// Positions in GlobalManager's language list and in supportedResolutions that the left and
	/// right presses step through.
	/// </summary>
	private int m_currentLanguageIndex;
	private int m_currentResolutionIndex;

	private GameObject focusedOption = null;
	/// <summary>
	/// Captured once in Awake, so every index in this class refers to this one array even if the
	/// display changes later.
	/// </summary>
	private Resolution[] supportedResolutions;

    void Awake()
	{
		supportedResolutions = Screen.resolutions;

		InitButtons();
	}

    /// <summary>
    /// Removes option groups that do not apply to the build platform, matched by substring of the
    /// child name. On WebGL the resolution, full-screen and reset-progress groups are removed. On
    /// standalone, any name containing "Reset" is removed. Unity's Destroy takes effect at the end
    /// of the frame, so childCount does not change inside this loop.
    /// </summary>
    private void InitButtons()
    {
        Transform child = null;

        for (int i = 0; i < GroupButtons.transform.childCount; ++i)
        {
            child = GroupButtons.transform.GetChild(i);
            if (child == null)
                continue;
            if (PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.WEBGL))
            {
                if (child.name.Contains("Resolution") || child.name.Contains("FullScreen") || child.name.Contains("ResetProgress"))
                    Destroy(child.gameObject);
            }
            else if (PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.STANDALONE))
            {
                if (child.name.Contains("Reset"))
                    Destroy(child.gameObject);
			}
        }
    }

    /// <summary>
    /// The listeners added here are removed in OnDisable, so input reaches this menu only while it
    /// is active.
    /// </summary>
    private void OnEnable()
	{
		SBJB2TEEventsManager.AddListener(GameEvent.PressedLeft, OnPressedLeft);
		SBJB2TEEventsManager.AddListener(GameEvent.PressedRight, OnPressedRight);
		SBJB2TEEventsManager.AddListener(GameEvent.PressedUp, OnPressedUp);
		SBJB2TEEventsManager.AddListener(GameEvent.PressedDown, OnPressedDown);
		SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonB, OnPressedB);
		SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonA, OnPressedA);
		SBJB2TEEventsManager.AddListener(GameEvent.PointerEnter, OnPointerEnter);

		BackupCurrentValues();
	}

	/// <summary>
	/// Reads the live settings and shows them in the controls, so each visit starts from the
	/// settings currently in force.
	/// </summary>
	private void BackupCurrentValues()
	{
		m_oldLanguageName = I2.Loc.LocalizationManager.CurrentLanguage;
		m_oldLanguageCode = I2.Loc.LocalizationManager.CurrentLanguageCode;
		m_oldMusicVolume = GlobalManager.Instance.Settings.MusicVolume;
		m_oldFXVolume = GlobalManager.Instance.Settings.FXVolume;
		m_oldResolution = GlobalManager.Instance.Settings.ScreenResolution;
		m_oldFullScreen = GlobalManager.Instance.Settings.Fullscreen;

		// If the current language is not found in the list, the index keeps its earlier value,
		// which is 0 on the first visit. OnChangedLanguage then applies that entry.
		for (int i = 0; i < GlobalManager.Instance.SupportedLanguages.Length; i++)
		{
			if (m_oldLanguageName.Equals(GlobalManager.Instance.SupportedLanguages[i].Key))
			{
				m_currentLanguageIndex = i;
				break;
			}
		}
		OnChangedLanguage();

		// Stored volumes are fractions of the slider range. For example, 0.5 with a maxValue of 10
		// puts the slider at 5.
		MusicVolumeSlider.value = m_oldMusicVolume * MusicVolumeSlider.maxValue;
		FXVolumeSlider.value = m_oldFXVolume * FXVolumeSlider.maxValue;

		for (int i = 0; i < supportedResolutions.Length; i++)
		{
			Debug.Log("Resolution - " + i + " - " + supportedResolutions[i]);

			// With no exact match, the resolution index keeps its previous value.
			if (m_oldResolution.Equals(supportedResolutions[i]))
			{
				m_currentResolutionIndex = i;
				break;
			}
		}
		RefreshDisplayedResolution();

		FullScreenToggle.isOn = m_oldFullScreen;

		// Cleared last so that the assignments above do not leave the menu marked dirty.
		m_isDirty = false;
	}

	private void OnDisable()
	{
		SBJB2TEEventsManager.RemoveListener(GameEvent.PressedLeft, OnPressedLeft);
		SBJB2TEEventsManager.RemoveListener(GameEvent.PressedRight, OnPressedRight);
		SBJB2TEEventsManager.RemoveListener(GameEvent.PressedUp, OnPressedUp);
		SBJB2TEEventsManager.RemoveListener(GameEvent.PressedDown, OnPressedDown);
		SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonB, OnPressedB);
		SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonA, OnPressedA);
		SBJB2TEEventsManager.RemoveListener(GameEvent.PointerEnter, OnPointerEnter);

		// Turns the focused label back to white and drops focus, so the next visit starts with
		// nothing focused.
		if (focusedOption != null)
        {
			Text[] texts = focusedOption.transform.GetComponentsInChildren<Text>(false);
			if (texts.Length >= 1)
            {
				texts[0].color = Color.white;
            }
			focusedOption = null;
		}
	}

	/// <summary>
	/// On non-WebGL builds with an option focused, shows the left and right arrow texts only inside
	/// the focused group. It also chooses which hint images fit the focused option's name.
	/// </summary>
	private void Update()
	{
		bool isWebBuild = PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.WEBGL);
        if (focusedOption != null && !isWebBuild)
        {
            bool isControllerEnabled = InputManager.isLoaded && InputManager.Instance.IsAvailable(SBJB2TEInputs.CONTROLLER);

            //left and right arrows
            Transform child = null;
            // Only groups with activeSelf set are visited, so arrows inside hidden groups keep
            // their current state.
            for (int i = 0; i < GroupButtons.transform.childCount; ++i)
            {
                child = GroupButtons.transform.GetChild(i);
                if (child != null)
                {
                    if (child.gameObject.activeSelf)
                    {
                        Transform child2 = null;
                        for (int j = 0; j < child.childCount; ++j)
                        {
                            child2 = child.GetChild(j);
                            if (child2 != null)
                            {
                                if ((child2.name.Equals(LeftTextGOName)) || (child2.name.Equals(RightTextGOName)))
                                {
                                    child2.gameObject.SetActive(child.name.Equals(focusedOption.name));
                                }
                            }
                        }
                    }
                }
            }

            switch (focusedOption.name)
            {
                case "Group_Language":
                    AcceptImageGO.SetActive(false);
                    AcceptImageGO.GetComponentInChildren<FixButtonIconRenderer>(true).ManualHide();
                    LeftRightImageGO.SetActive(isControllerEnabled);
                    break;
                case "Group_MusicVolume":
                    AcceptImageGO.SetActive(false);
                    AcceptImageGO.GetComponentInChildren<FixButtonIconRenderer>(true).ManualHide();
                    LeftRightImageGO.SetActive(isControllerEnabled);
                    break;
                case "Group_FXVolume":
                    AcceptImageGO.SetActive(false);
                    AcceptImageGO.GetComponentInChildren<FixButtonIconRenderer>(true).ManualHide();
                    LeftRightImageGO.SetActive(isControllerEnabled);
                    break;
                case "Group_Resolution":
                    AcceptImageGO.SetActive(false);
                    AcceptImageGO.GetComponentInChildren<FixButtonIconRenderer>(true).ManualHide();
                    LeftRightImageGO.SetActive(isControllerEnabled);
                    break;
                case "Group_FullScreen":
                    // Full screen is toggled with the accept button, so this is the one option
                    // that shows the accept hint rather than the left/right hint.
                    AcceptImageGO.SetActive(isControllerEnabled);
                    if (isControllerEnabled)
                        AcceptImageGO.GetComponentInChildren<FixButtonIconRenderer>(true).ManualShow();
                    else
                        AcceptImageGO.GetComponentInChildren<FixButtonIconRenderer>(true).ManualHide();
                    break;
                case "Group_ResetProgress":
                    AcceptImageGO.SetActive(false);
                    AcceptImageGO.GetComponentInChildren<FixButtonIconRenderer>(true).ManualHide();
                    LeftRightImageGO.SetActive(false);
                    break;
                default:
                    AcceptImageGO.SetActive(false);
                    AcceptImageGO.GetComponentInChildren<FixButtonIconRenderer>(true).ManualHide();
                    LeftRightImageGO.SetActive(false);
                    break;
            }
            leftStar.SetActive(focusedOption != null);
            rightStar.SetActive(focusedOption != null);
        }
        else
        {
            AcceptImageGO.SetActive(false);
            LeftRightImageGO.SetActive(false);
            leftStar.SetActive(false);
            rightStar.SetActive(false);
        }
        AcceptImageGO.SetActive(false);
        LeftRightImageGO.SetActive(false);
        leftStar.SetActive(false);
        rightStar.SetActive(false);
    }


    /// <summary>
    /// The pointer-enter event carries the hovered GameObject as its first parameter. That object
    /// becomes the focused option.
    /// </summary>
    private bool OnPointerEnter (GameEvent gameEvent, object[] param)
	{
		RefreshFocusedObject((GameObject)param[0]);
		return false;
	}

	/// <summary>
	/// Only the reset-progress group acts on A. The other options react to left and right instead.
	/// </summary>
	private bool OnPressedA(GameEvent gameEvent, object[] param)
	{
		if(focusedOption != null)
		{
			switch(focusedOption.name)
			{
				case "Group_ResetProgress":
					OnFinishedResetProgressInteraction();
				break;
				default:
				break;
			}
		}
		return false;
	}

	/// <summary>
	/// With nothing focused, the first child gets focus. Otherwise the focused group is found by
	/// name and focus moves to the next active child.
	/// </summary>
	private bool OnPressedDown(GameEvent gameEvent, object[] param)
	{
		GameObject child = null;
		if(focusedOption != null)
		{	
			for(int i = 0; i < GroupButtons.transform.childCount; ++i)
			{
				child = GroupButtons.transform.GetChild(i).gameObject;
				if(child.name.Equals(focusedOption.name))
				{
					RefreshFocusedObject(GroupButtons.transform.GetChild(GetNextFocusedIndex(i)).gameObject);
					break;
				}
			}
		}
		else
		{
			RefreshFocusedObject(GroupButtons.transform.GetChild(0).gameObject);
		}
		return false;
	}

	/// <summary>
	/// Mirrors OnPressedDown. With nothing focused, it starts from the last child and then moves to
	/// the previous active child.
	/// </summary>
	private bool OnPressedUp(GameEvent gameEvent, object[] param)
	{
		GameObject child = null;
		if(focusedOption != null)
		{	
			for(int i = 0; i < GroupButtons.transform.childCount; ++i)
			{
				child = GroupButtons.transform.GetChild(i).gameObject;
				if(child.name.Equals(focusedOption.name))
				{
					RefreshFocusedObject(GroupButtons.transform.GetChild(GetPreviousFocusedIndex(i)).gameObject);
					break;
				}
			}
		}
		else
		{
			RefreshFocusedObject(GroupButtons.transform.GetChild(GroupButtons.transform.childCount - 1).gameObject);
		}
		return false;
	}

	private int GetNextFocusedIndex(int _currentIndex)
	{
		return GetFocusedIndex(_currentIndex, true);
	}

	private int GetPreviousFocusedIndex(int _currentIndex)
	{
		return GetFocusedIndex(_currentIndex, false);
	}

	/// <summary>
	/// Steps through GroupButtons with wrap-around until it reaches an active child. For example,
	/// with 5 children, moving forward from 4 gives 0, and moving back from 0 gives 4. If no other
	/// child is active, the loop stops back at _currentIndex and returns it.
	/// </summary>
	private int GetFocusedIndex(int _currentIndex, bool forward)
	{
		int index = _currentIndex;
		do
		{
			if (forward)
			{
				index = index + 1 == GroupButtons.transform.childCount ? -1 : index;
				index++;
			}
			else
			{
				index = index - 1 < 0 ? GroupButtons.transform.childCount : index;
				index--;
			}

			if (GroupButtons.transform.GetChild(index) != null)
			{
				if (GroupButtons.transform.GetChild(index).gameObject.activeSelf)
				{
					break;
				}
			}

		} while (index != _currentIndex);

		return index;
	}

	/// <summary>
	/// Left and right act on the focused option by its GameObject name, so renaming a group in the
	/// scene silently disables its controls. focusedOption is assigned only on non-WebGL builds, so
	/// on WebGL these presses change nothing and start no animation.
	/// </summary>
	public void PressLeft()
	{
		if (focusedOption != null)
		{
			switch (focusedOption.name)
			{
				case "Group_Language":
					{
						SetToPreviousLanguage();
					}
					break;

				case "Group_MusicVolume":
					{
						DecreaseMusicVolume();
					}
					break;

				case "Group_FXVolume":
					{
						DecreaseFXVolume();
					}
					break;

				case "Group_Resolution":
					{
						SetToPreviousResolution();
					}
					break;

				case "Group_FullScreen":
					{
						ToggleFullScreen();
					}
					break;

				default:
					break;
			}
		}
		TryScheduleBeatAnimation(LeftTextGOName);
	}

	public void PressRight()
	{
		if (focusedOption != null)
		{
			switch (focusedOption.name)
			{
				case "Group_Language":
					{
						SetToNextLanguage();
					}
					break;

				case "Group_MusicVolume":
					{
						IncreaseMusicVolume();
					}
					break;

				case "Group_FXVolume":
					{
						IncreaseFXVolume();
					}
					break;

				case "Group_Resolution":
					{
						SetToNextResolution();
					}
					break;

				case "Group_FullScreen":
					{
						ToggleFullScreen();
					}
					break;

				default:
					break;

			}
		}
		TryScheduleBeatAnimation(RightTextGOName);
	}

	private bool OnPressedLeft(GameEvent gameEvent, object[] param)
	{
		PressLeft();
		return false;
	}

	private bool OnPressedRight(GameEvent gameEvent, object[] param)
	{
		PressRight();
		return false;
	}

	/// <summary>
	/// B is ignored while any popup is open, so it cannot reopen the confirmation popup on top of
	/// itself.
	/// </summary>
	private bool OnPressedB(GameEvent gameEvent, object[] param)
	{
		if (GlobalManager.isLoaded && !GlobalManager.Instance.IsPopupOpened())
		{
			BackMainMenu();
		}
		return false;
	}


	private int GetNextOptionIndex(int _currentIndex)
	{
		return GetOptionIndex(_currentIndex, true);
	}

	private int GetPreviousOptionIndex(int _currentIndex)
	{
		return GetOptionIndex(_currentIndex, false);
	}

	/// <summary>
	/// Uses the same wrap-around search as GetFocusedIndex and skips inactive children.
	/// </summary>
	private int GetOptionIndex(int _currentIndex, bool forward)
	{
		int index = _currentIndex;

		Transform option = null;
		do
		{
			if (forward)
			{
				index = index + 1 == GroupButtons.transform.childCount ? -1 : index;
				index++;
			}
			else
			{
				index = index - 1 < 0 ? GroupButtons.transform.childCount : index;
				index--;
			}

			option = GroupButtons.transform.GetChild(index);
			if (option != null && option.gameObject != null)
			{
				if (option.gameObject.activeSelf)
				{
					break;
				}
			}
		} while (index != _currentIndex);

		return index;
	}

	//Language
	public void SetToNextLanguage()
	{
		m_isDirty = true;

		m_currentLanguageIndex++;
		if (m_currentLanguageIndex >= GlobalManager.Instance.SupportedLanguages.Length)
		{
			m_currentLanguageIndex = 0;
		}
		OnChangedLanguage();
	}

	public void SetToPreviousLanguage()
	{
		m_isDirty = true;

		m_currentLanguageIndex--;
		if (m_currentLanguageIndex < 0)
		{
			m_currentLanguageIndex = GlobalManager.Instance.SupportedLanguages.Length - 1;
		}
		OnChangedLanguage();
	}

	/// <summary>
	/// Applies the language at once for preview and sets the flag sprite. Both Chinese variants
	/// share one flag, and a name not listed here leaves the previous sprite in place. Nothing is
	/// saved until ApplyChanges.
	/// </summary>
	private void OnChangedLanguage()
	{
		string languageName = GlobalManager.Instance.SupportedLanguages[m_currentLanguageIndex].Key;
		string languageCode = GlobalManager.Instance.SupportedLanguages[m_currentLanguageIndex].Value;

		switch (languageName)
		{
			case "English":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_usa_big");
				break;
			case "Spanish":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_spain_big");
				break;
			case "French":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_france_big");
				break;
			case "German":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_germany_big");
				break;
			case "Japanese":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_japan_big");
				break;
			case "Korean":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_korea_big");
				break;
			case "Chinese (Traditional)":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_china_big");
				break;
			case "Chinese (Simplified)":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_china_big");
				break;
			case "Italian":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_italy_big");
				break;
			case "Portuguese":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_brazil_big");
				break;
			case "Russian":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_russia_big");
				break;
			case "Turkish":
				FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_turkey_big");
				break;
		}


		GlobalManager.Instance.Settings.SetCurrentLanguageAndCodeName(languageName, languageCode);

		Debug.Log("<b>[OptionsMenu] OnLanguageChange. New language: " + languageName + " with code " + languageCode + "</b>");
	}

	//Volume
	public void IncreaseMusicVolume()
	{
		// The slider moves one unit per press and stays inside minValue and maxValue. With a
		// maxValue of 10, this gives ten steps between silent and full volume.
		if (MusicVolumeSlider.value < MusicVolumeSlider.maxValue)
		{
			MusicVolumeSlider.value += 1;
		}
	}

	public void DecreaseMusicVolume()
	{
		if (MusicVolumeSlider.value > MusicVolumeSlider.minValue)
		{
			MusicVolumeSlider.value -= 1;
		}
	}


	public void IncreaseFXVolume()
	{
        if (FXVolumeSlider.value < FXVolumeSlider.maxValue)
        {
            FXVolumeSlider.value += 1;
        }
    }

    public void DecreaseFXVolume()
    {
        if (FXVolumeSlider.value > FXVolumeSlider.minValue)
        {
            FXVolumeSlider.value -= 1;
        }
    }

    /// <summary>
    /// Turns the slider position back into a fraction, for example 7 / 10 = 0.7. The preview event
    /// is sent only when MenusManager has a sound source.
    /// </summary>
    public void OnChangedMusicVolume()
	{
		m_isDirty = true;

		float newVolume = MusicVolumeSlider.value / MusicVolumeSlider.maxValue;
		if (GlobalManager.isLoaded)
		{
			GlobalManager.Instance.Settings.SetMusicVolume(newVolume);
			if (MenusManager.isLoaded && MenusManager.Instance.MenusSoundSource != null)
			{
				SBJB2TEEventsManager.Send(GameEvent.MusicVolumeChange, newVolume);
			}
		}
        if (EventSystem.current != null)
        {
            // Clearing the selection keeps later directional input from moving the slider a second
            // time through Unity's own UI navigation.
            EventSystem.current.SetSelectedGameObject(null); //Remove focus
        }
    }

    public void OnChangedSoundFXVolume()
    {
        m_isDirty = true;

        float newVolume = FXVolumeSlider.value / FXVolumeSlider.maxValue;
        if (GlobalManager.isLoaded)
        {
            GlobalManager.Instance.Settings.SetFXVolume(newVolume);
            if (MenusManager.isLoaded && MenusManager.Instance.MenusSoundSource != null)
            {
                SBJB2TEEventsManager.Send(GameEvent.FXVolumeChange, newVolume);
            }
        }
        if (EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(null); //Remove focus
        }
    }

    //Resolution & FullScreen
    public void SetToNextResolution()
	{
		m_isDirty = true;

		m_currentResolutionIndex++;
		if (m_currentResolutionIndex >= supportedResolutions.Length)
		{
			m_currentResolutionIndex = supportedResolutions.Length - 1;
		}
		RefreshDisplayedResolution();
		OnChangedResolutionOrFullScreen();
	}

	public void SetToPreviousResolution()
	{
		m_isDirty = true;

		m_currentResolutionIndex--;
		if (m_currentResolutionIndex < 0)
		{
			m_currentResolutionIndex = 0;
		}
		RefreshDisplayedResolution();
		OnChangedResolutionOrFullScreen();
	}

	/// <summary>
	/// Both left and right flip the toggle, so either direction switches full screen on or off.
	/// </summary>
	public void ToggleFullScreen()
	{
		FullScreenToggle.isOn = !FullScreenToggle.isOn;
		OnFinishedFullScreenInteraction();
	}

	/// <summary>
	/// Strips the spaces from the resolution's text, so a string such as "1920 x 1080" is shown as
	/// "1920x1080".
	/// </summary>
	private void RefreshDisplayedResolution()
	{
		string newResolution = supportedResolutions[m_currentResolutionIndex].ToString();

		//Remove spaces
		newResolution = newResolution.Replace(" ", string.Empty);

		ResolutionText.text = newResolution;
	}


	public void OnFinishedFullScreenInteraction()
	{
		m_isDirty = true;
		OnChangedResolutionOrFullScreen();
	}

	public void OnChangedResolutionOrFullScreen()
	{
        // The range check covers an empty supportedResolutions array, where index 0 would be out
        // of range.
        if (supportedResolutions != null && m_currentResolutionIndex >= 0 && m_currentResolutionIndex < supportedResolutions.Length)
        { 
		    Debug.Log("Set resolution and fullscreen: " + supportedResolutions[m_currentResolutionIndex].ToString() + ":" + FullScreenToggle.isOn);
		    if(GlobalManager.isLoaded)
		    {
			    GlobalManager.Instance.Settings.SetResolution(supportedResolutions[m_currentResolutionIndex], FullScreenToggle.isOn);
		    }
        }
	}


	//Reset Progress
	public void OnFinishedResetProgressInteraction()
	{
		GlobalManager.Instance.ShowPopupWindow("ASK_RESET_PROGRESS", OnResetProgressPopUp, true, true);
	}

	/// <summary>
	/// On accept, it deletes every PlayerPrefs key and saves the settings again. It then resets
	/// achievements and single-player save data and reloads the first scene in SceneManager's list
	/// of loaded scenes.
	/// </summary>
	private void OnResetProgressPopUp(PopupWindowAnswer _answer)
	{
		if (_answer == PopupWindowAnswer.ACCEPT)
		{
			PlayerPrefs.DeleteAll();
			GlobalManager.Instance.Settings.Save();
			GlobalManager.Instance.SavedGameData.AchievementsProgress.ResetPersistentData();
			GlobalManager.Instance.SavedGameData.InitializeSinglePlayer();
			GlobalManager.Instance.SavedGameData.Save();

			GlobalManager.Instance.ClosePopupWindow();

			SceneManager.LoadScene(SceneManager.GetSceneAt(0).name);
		}
		else
		{
			GlobalManager.Instance.ClosePopupWindow();
		}
	}


	/// <summary>
	/// When nothing has changed it returns straight to the main menu. Otherwise it asks first and
	/// lets OnMenuButtonPopup decide whether to save or revert.
	/// </summary>
	public void BackMainMenu()
	{
		if (m_isDirty)
		{
			GlobalManager.Instance.ShowPopupWindow("ASK_RETURN_TO_OPTIONS_MESSAGE", OnMenuButtonPopup, true, true);
		}
		else
		{
			MenusManager.Instance.SetMenu(SBJB2TEMenus.MAIN_MENU, 0.05f);
		}
	}
	
	private void OnMenuButtonPopup(PopupWindowAnswer _answer)
	{
        GlobalManager.Instance.ClosePopupWindow("ASK_RETURN_TO_OPTIONS_MESSAGE");
        if (_answer == PopupWindowAnswer.ACCEPT)
		{
			ApplyChanges();
		}
		else
		{
			DismissChanges();
		}
		GlobalManager.Instance.ClosePopupWindow();

		MenusManager.Instance.SetMenu(SBJB2TEMenus.MAIN_MENU, 0.05f);
	}

	public void ApplyChanges()
	{
		GlobalManager.Instance.Settings.Save();
	}

	/// <summary>
	/// Restores the snapshot from BackupCurrentValues and sends the volume events so the preview
	/// audio follows. The resolution is restored only if the old one is still in
	/// supportedResolutions. If it is missing, the previewed resolution remains.
	/// </summary>
	public void DismissChanges()
	{
		GlobalManager.Instance.Settings.SetCurrentLanguageAndCodeName(m_oldLanguageName, m_oldLanguageCode);

		GlobalManager.Instance.Settings.SetMusicVolume(m_oldMusicVolume);
		SBJB2TEEventsManager.Send(GameEvent.MusicVolumeChange, m_oldMusicVolume); //Set preview volume

		GlobalManager.Instance.Settings.SetFXVolume(m_oldFXVolume);
		SBJB2TEEventsManager.Send(GameEvent.FXVolumeChange, m_oldFXVolume); //Set preview volume

		for (int i = 0; i < supportedResolutions.Length; i++)
		{
			if (m_oldResolution.Equals(supportedResolutions[i]))
			{
				m_currentResolutionIndex = i;
				GlobalManager.Instance.Settings.SetResolution(supportedResolutions[i], m_oldFullScreen);
			}
		}
	}

	/// <summary>
	/// Plays the select sound, then, except on WebGL, moves focus. This resets the old label's
	/// colour and stops its arrow tweens, colours the new label, and places the stars beside it.
	/// </summary>
	private void RefreshFocusedObject(GameObject _nextFocusedGO)
	{
		if (_nextFocusedGO == null)
		{
			Debug.LogError("Next focused button is null");
		}
		else
		{
			if (MenusManager.isLoaded)
			{
				SoundManager.Instance.PlaySound(MenusManager.Instance.MenusSoundSource, ResourcesManager.Instance.GetAudio("SFX_Select"));
			}

			if (!PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.WEBGL))
			{

				Text[] texts = null;
				if (focusedOption != null)
                {
					texts = focusedOption.transform.GetComponentsInChildren<Text>(false);
					foreach(Text t in texts)
					{
						if (t.name.Equals(ControlTextGOName))
						{
							t.color = Color.white;
						}
						else if (t.name.Equals(LeftTextGOName) || t.name.Equals(RightTextGOName))
						{
							DOTween.Kill(t.transform);
                        }
					}
				}

				focusedOption = _nextFocusedGO;
				MainMenu mainmenu = MenusManager.Instance.mainMenu.GetComponent<MainMenu>();
				texts = focusedOption.transform.GetComponentsInChildren<Text>(false);
				foreach (Text t in texts)
				{
					if (t.name.Equals(ControlTextGOName))
					{
						t.color = mainmenu.FocusedColor;
					}
				}

				//Set yPos for all stars to be the option chosen
				float optionYPos = focusedOption.transform.position.y;
				leftStar.transform.position = new Vector3(leftStar.transform.position.x, optionYPos, leftStar.transform.position.z);
				rightStar.transform.position = new Vector3(rightStar.transform.position.x, optionYPos, rightStar.transform.position.z);

				//Set xpos for stars
				Transform child = null;
				// Finds the horizontal extent of all children of the option, measured in the
				// option's own space. The stars are then set starMarginX outside the left and
				// right edges.
				float xPosMin = float.MaxValue;
				float xPosMax = float.MinValue;

				//x
				for (int i=0; i<focusedOption.transform.childCount; ++i)
				{
					child = focusedOption.transform.GetChild(i);
					Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(child.parent, child);
					if (bounds.min.x < xPosMin)
					{
						xPosMin = bounds.min.x;
					}
					if (bounds.max.x > xPosMax)
					{
						xPosMax = bounds.max.x;
					}
				}

				leftStar.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPosMin - mainmenu.starMarginX, leftStar.GetComponent<RectTransform>().anchoredPosition.y);
				rightStar.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPosMax + mainmenu.starMarginX, rightStar.GetComponent<RectTransform>().anchoredPosition.y);
			}
		}
	}

	/// <summary>
	/// Pulses the named arrow to 1.5× scale and back, 0.2 s each way, 0.4 s in total. It is skipped
	/// while that arrow is already tweening, so repeated presses do not stack scale changes.
	/// </summary>
	private void TryScheduleBeatAnimation(string _target)
    {
		Text[] texts = null;
		if (focusedOption != null)
		{
			texts = focusedOption.transform.GetComponentsInChildren<Text>(false);
			foreach (Text t in texts)
			{
				if (t.name.Equals(_target) && !DOTween.IsTweening(t.transform))
				{
					var sequence = DOTween.Sequence();
					sequence.Append(t.transform.DOScale(1.5f, 0.2f));
					sequence.Append(t.transform.DOScale(1.0f, 0.2f));
					sequence.SetEase(Ease.InOutSine);
				}
			}
		}
	}
}

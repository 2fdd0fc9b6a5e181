/*
 * Shown after a single player match: on enable it writes the localized win or lose text and shows
 * either the next opponent's name or the all-defeated object. In event mode it also counts one
 * more match played. Continuing, by A without a popup or by the button, loads the event ending
 * scene once the match limit is reached; otherwise it wraps up a finished campaign with the
 * credits, or goes back to the map.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Dialog after a single player match: the result, then the next opponent, or the ending when all are beaten.
/// In event mode, the ending of the event when its matches are played.
/// </summary>
public class SinglePlayerDialogMenu : MonoBehaviour
{
    public Text ResultText;
    public GameObject NextOpponentGO;
    public GameObject AllDefeatedGO;

    void OnEnable()
    {
        SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonA, OnPressedA);

        SBJB2TEResultState eResult = GlobalManager.Instance.MyPlayerMatchState;
        // Any result other than WINNER shows the losing text.
        ResultText.text = I2.Loc.LocalizationManager.GetTermTranslation(eResult == SBJB2TEResultState.WINNER ? "SINGLE_PLAYER_YOU_WIN" : "SINGLE_PLAYER_YOU_LOSE");

        SBJB2TECharacters eOpponent = GlobalManager.Instance.SavedGameData.GetNextSinglePlayerOpponent();
        // GetNextSinglePlayerOpponent answers TOTAL_CHARACTERS when no opponent is left.
        bool bAllDefeated = eOpponent == SBJB2TECharacters.TOTAL_CHARACTERS;
        AllDefeatedGO.SetActive(bAllDefeated);
        NextOpponentGO.SetActive(!bAllDefeated);
        if (!bAllDefeated)
        {
            SBJB2TELocalizationParamsManager.Instance.SetLocalParameterValue(NextOpponentGO, "SINGLE_PLAYER_NEXT_OPPONENT", "OPPONENT", GlobalManager.Instance.GetCharacterInfo(eOpponent).Name);
        }

        if (GlobalManager.Instance.EventModeEnabled)
        {
            GlobalManager.Instance.EventMatchesPlayed++;
        }

        Debug.Log("<b>[SinglePlayerDialogMenu]</b> " + ResultText.text + (bAllDefeated ? " - all opponents defeated" : " - next opponent: " + eOpponent));
    }

    void OnDisable()
    {
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonA, OnPressedA);
    }

    private bool OnPressedA(GameEvent gameEvent, object[] param)
    {
        if (!GlobalManager.Instance.IsPopupOpened())
        {
            OnContinueButton();
        }
        return false;
    }

    public void OnContinueButton()
    {
        // With EventMatchesLimit 3, the third showing raises the count to 3. Continue then resets
        // it to 0 and loads EventModeEnding, skipping the campaign steps below.
        if (GlobalManager.Instance.EventModeEnabled && GlobalManager.Instance.EventMatchesPlayed >= GlobalManager.Instance.EventMatchesLimit)
        {
            GlobalManager.Instance.EventMatchesPlayed = 0;
            SceneManager.LoadScene("EventModeEnding");
            return;
        }

        SavedGame savedGame = GlobalManager.Instance.SavedGameData;
        if (savedGame.GetNextSinglePlayerOpponent() == SBJB2TECharacters.TOTAL_CHARACTERS)
        {
            // The ending: the campaign is completed with this character and starts again next time
            savedGame.AchievementsProgress.CheckEnding(GlobalManager.Instance.MyUserCharacter);
            // The reset comes after CheckEnding and is saved at once, so the stored campaign
            // starts over.
            savedGame.ResetProgress();
            savedGame.Save();
            MenusManager.Instance.SetMenu(SBJB2TEMenus.CREDITS, 0.05f);
        }
        else
        {
            MenusManager.Instance.SetMenu(SBJB2TEMenus.SINGLE_PLAYER_MAP, 0.05f);
        }
    }
}

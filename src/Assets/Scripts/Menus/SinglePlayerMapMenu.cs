/*
 * Shows the campaign's next opponent from the saved game, with name, portrait and big flag looked
 * up by resource name. A or the play button starts the match, B returns to the main menu, and A
 * and B are ignored while a popup is open.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single player map: shows the next opponent of the campaign and enters the match against him.
/// </summary>
public class SinglePlayerMapMenu : MonoBehaviour
{
    public Text OpponentNameText;
    public Image OpponentImage;
    public Image OpponentFlagImage;

    void OnEnable()
    {
        SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonA, OnPressedA);
        SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonB, OnPressedB);

        SBJB2TECharacters eOpponent = GlobalManager.Instance.SavedGameData.GetNextSinglePlayerOpponent();
        CharacterInfo opponentInfo = GlobalManager.Instance.GetCharacterInfo(eOpponent);
        // When GetCharacterInfo gives null, the name, portrait and flag keep whatever they showed
        // before.
        if (opponentInfo != null)
        {
            SBJB2TELocalizationParamsManager.Instance.SetLocalParameterValue(OpponentNameText.gameObject, "SINGLE_PLAYER_NEXT_OPPONENT", "OPPONENT", opponentInfo.Name);
            // Sprites are found by name: KeyName "k" gives "character_k", and a country string c
            // gives "flag_c_big".
            OpponentImage.sprite = ResourcesManager.Instance.GetSprite("character_" + opponentInfo.KeyName);
            OpponentFlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_" + SBJB2TEUtils.CountryEnumToString(opponentInfo.Country) + "_big");
            Debug.Log("<b>[SinglePlayerMapMenu]</b> Next opponent: " + opponentInfo.Name);
        }
    }

    void OnDisable()
    {
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonA, OnPressedA);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonB, OnPressedB);
    }

    private bool OnPressedA(GameEvent gameEvent, object[] param)
    {
        if (!GlobalManager.Instance.IsPopupOpened())
        {
            OnPlayButton();
        }
        return false;
    }

    private bool OnPressedB(GameEvent gameEvent, object[] param)
    {
        if (!GlobalManager.Instance.IsPopupOpened())
        {
            MenusManager.Instance.SetMenu(SBJB2TEMenus.MAIN_MENU, 0.05f);
        }
        return false;
    }

    /// <summary>
    /// Only the A handler checks for a popup; a direct call plays the confirm sound and joins the
    /// match regardless.
    /// </summary>
    public void OnPlayButton()
    {
        SoundManager.Instance.PlaySound(MenusManager.Instance.MenusSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button"));
        GlobalManager.Instance.JoinSingleMatch();
    }
}

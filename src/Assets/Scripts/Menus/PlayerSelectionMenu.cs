/*
 * Drives character selection by pad: while enabled, direction presses become Unity UI move events
 * on the selected button, and B returns to the main menu. OnSelectCharacter, given a character's
 * object, stores an unlocked character in GlobalManager and opens the next menu that
 * MenusManager.MatchTypeSelection calls for. For single player, it first builds and saves fresh
 * campaign progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Character selection: sets the player's character and goes on to the menu of the chosen mode.
/// </summary>
public class PlayerSelectionMenu : MonoBehaviour
{
    void OnEnable()
    {
        SBJB2TEEventsManager.AddListener(GameEvent.PressedUp, OnPressedDirection);
        SBJB2TEEventsManager.AddListener(GameEvent.PressedDown, OnPressedDirection);
        SBJB2TEEventsManager.AddListener(GameEvent.PressedLeft, OnPressedDirection);
        SBJB2TEEventsManager.AddListener(GameEvent.PressedRight, OnPressedDirection);
        SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonB, OnPressedB);

        CharacterSkin firstCharacter = GetComponentInChildren<CharacterSkin>();
        if (firstCharacter != null)
        {
            // Selecting the first character gives the move events below a current selection to
            // start from.
            firstCharacter.GetComponent<Button>().Select();
        }
    }

    void OnDisable()
    {
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedUp, OnPressedDirection);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedDown, OnPressedDirection);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedLeft, OnPressedDirection);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedRight, OnPressedDirection);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonB, OnPressedB);
    }

    private bool OnPressedDirection(GameEvent gameEvent, object[] param)
    {
        AxisEventData eventData = new AxisEventData(EventSystem.current);
        eventData.moveDir = gameEvent == GameEvent.PressedUp ? MoveDirection.Up
                          : gameEvent == GameEvent.PressedDown ? MoveDirection.Down
                          : gameEvent == GameEvent.PressedLeft ? MoveDirection.Left : MoveDirection.Right;
        // The move event goes to whatever EventSystem has selected, so the buttons' own navigation
        // settings decide which character is selected next.
        ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, eventData, ExecuteEvents.moveHandler);
        return false;
    }

    private bool OnPressedB(GameEvent gameEvent, object[] param)
    {
        // B does nothing unless GlobalManager.isLoaded is true and no popup is open; isLoaded is
        // read before Instance is used.
        if (GlobalManager.isLoaded && !GlobalManager.Instance.IsPopupOpened())
        {
            MenusManager.Instance.SetMenu(SBJB2TEMenus.MAIN_MENU, 0.05f);
        }
        return false;
    }

    public void OnSelectCharacter(GameObject _characterGO)
    {
        CharacterSkin characterSkin = _characterGO.GetComponent<CharacterSkin>();
        // A missing or locked CharacterSkin stops here, with no sound, no stored character and no
        // menu change.
        if (characterSkin == null || !characterSkin.IsUnlocked)
        {
            Debug.Log("<b>[PlayerSelectionMenu]</b> Character is locked: " + _characterGO.name);
            return;
        }

        SoundManager.Instance.PlaySound(MenusManager.Instance.MenusSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button"));
        GlobalManager.Instance.SetMyCharacter(characterSkin.Character);
        Debug.Log("<b>[PlayerSelectionMenu]</b> Character selected: " + characterSkin.Character);

        // Match types not listed below keep the new character but leave this menu open.
        switch (MenusManager.Instance.MatchTypeSelection)
        {
            case SBJB2TEMatchType.SINGLE_PLAYER:
                SavedGame savedGame = GlobalManager.Instance.SavedGameData;
                savedGame.InitializeSinglePlayerProgress(characterSkin.Character);

                // SinglePlayerTestEnding completes the current opponent once per entry of
                // SinglePlayerProgress, as if the whole campaign were won, and then opens the
                // post-match dialog instead of the map.
                if (GlobalManager.Instance.SinglePlayerTestEnding)
                {
                    for (int i = 0; i < savedGame.SinglePlayerProgress.Count; i++)
                    {
                        savedGame.OnCurrentOpponentCompleted();
                    }
                }

                // Saved before switching menus, so the stored progress matches whichever menu
                // opens.
                savedGame.Save();
                MenusManager.Instance.SetMenu(GlobalManager.Instance.SinglePlayerTestEnding ? SBJB2TEMenus.DIALOG_SINGLE_PLAYER : SBJB2TEMenus.SINGLE_PLAYER_MAP, 0.05f);
                break;

            case SBJB2TEMatchType.WORLD_CHAMPIONSHIP:
            case SBJB2TEMatchType.VS_UNRANKED:
                MenusManager.Instance.SetMenu(SBJB2TEMenus.ONLINE, 0.05f);
                break;

            case SBJB2TEMatchType.SIMPLY_BLACKJACK:
                MenusManager.Instance.SetMenu(SBJB2TEMenus.MAP_SELECTION, 0.05f);
                break;
        }
    }
}

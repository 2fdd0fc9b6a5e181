/*
 * Scrolls the credits text from ScrollStartPosY to ScrollEndPosY at constant speed. When a pass
 * ends, it restarts from the start if PlayInLoop is set, else it returns to the main menu. The B
 * listener and the tween live only while the component is enabled.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Credits: the text scrolls up, again and again when PlayInLoop, else once and back to the main menu.
/// </summary>
public class CreditsMenu : MonoBehaviour
{
    public RectTransform CreditsText;
    public float ScrollDuration = 20f;
    public float ScrollStartPosY = -600f;
    public float ScrollEndPosY = 600f;
    public bool PlayInLoop = true;

    void OnEnable()
    {
        SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonB, OnPressedB);
        Scroll();
    }

    void OnDisable()
    {
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonB, OnPressedB);
        // Killing the tween without completing it keeps OnScrollEnd from firing later, so a
        // disabled menu neither restarts nor switches menus.
        CreditsText.DOKill();
    }

    private void Scroll()
    {
        CreditsText.anchoredPosition = new Vector2(CreditsText.anchoredPosition.x, ScrollStartPosY);
        // With the defaults the text moves 1200 units in 20 seconds, 60 a second.
        CreditsText.DOAnchorPos(new Vector2(CreditsText.anchoredPosition.x, ScrollEndPosY), ScrollDuration).SetEase(Ease.Linear).OnComplete(OnScrollEnd);
    }

    private void OnScrollEnd()
    {
        Debug.Log("<b>[CreditsMenu]</b> Credits ended" + (PlayInLoop ? ", again" : string.Empty));

        if (PlayInLoop)
        {
            Scroll();
        }
        else
        {
            BackToMainMenu();
        }
    }

    private bool OnPressedB(GameEvent gameEvent, object[] param)
    {
        BackToMainMenu();
        return false;
    }

    public void BackToMainMenu()
    {
        MenusManager.Instance.SetMenu(SBJB2TEMenus.MAIN_MENU, 0.05f);
    }
}

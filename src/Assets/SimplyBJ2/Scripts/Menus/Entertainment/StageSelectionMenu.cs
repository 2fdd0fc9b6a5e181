/*
 * Drives a country (stage) selection menu. stageGO and countries are parallel arrays sharing one
 * index, and a null Thumbnail marks a locked stage, shown with a lock sprite. The current index
 * lives in m_iNumberPosition. Every change of selection, whether from Start, a click or a
 * directional event, goes through LookForDateStage, which updates the info panel, selects the
 * stage's Button and moves the selector onto it. Input listeners and the selector flicker
 * coroutine live only between OnEnable and OnDisable, and Accept stores the chosen country and
 * joins once GlobalManager is loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StageSelectionMenu : MonoBehaviour
{
    #region Structures

    /// <summary>
    /// One entry per stage; a null Thumbnail means locked, so LookForDateStage leaves the info
    /// panel unchanged for it.
    /// </summary>
    [System.Serializable]
    public class StageSelectionPair
    {
        public SBJB2TECountry   Country;
        public Sprite           Thumbnail;
    }

    #endregion

    #region Private Properties

    /// <summary>
    /// Current visibility of the selector, toggled by FlickerSelector.
    /// </summary>
    private bool    active                  = false;
    private int     m_iNumberPosition       = 0;
    /// <summary>
    /// Result slot of LookPositionInArrayGameObject; it keeps its previous value when no match is
    /// found.
    /// </summary>
    private int     m_iNumberNext           = 0;

    #endregion

    #region Public Properties

    public GameObject   selectorGO;
    public Image        mapImage;

    private GameObject  objectSelection;

    public Text         textPlaceGO;
    public Image        imageFlagGO;

    /// <summary>
    /// OnEnable indexes countries with every index of stageGO, so countries must be at least as
    /// long.
    /// </summary>
    public Image[]              stageGO;
    public StageSelectionPair[] countries;

    #endregion

    #region Monobehavior Methodes

    void Start()
    {
        // Picks the first unlocked stage; if there is none, the position stays 0. On first
        // activation Unity runs OnEnable before Start, so this overrides OnEnable's initial
        // selection.
        for (int i = 0; i < countries.Length; i++)
        {
            if(countries[i].Thumbnail != null)
            {
                m_iNumberPosition = i;
                objectSelection = stageGO[i].gameObject;
                break;
            }
        }

        LookForDateStage(m_iNumberPosition);
    }

    void OnEnable()
    {
        for (int i = 0; i < stageGO.Length; i++)
        {
            // A locked stage gets the lock sprite; an unlocked one gets a flag sprite whose name
            // is built from its country string.
            if (countries[i].Thumbnail == null)
            {
                stageGO[i].sprite = ResourcesManager.Instance.GetSprite("character_unlock");
            }
            else
            {
                string name = "flag_" + SBJB2TEUtils.CountryEnumToString(countries[i].Country) + "_big";
                stageGO[i].sprite = ResourcesManager.Instance.GetSprite(name);
            }
        }

        // On re-enable, this restores the stage that was highlighted before.
        LookForDateStage(m_iNumberPosition);
        // The coroutine is started by name so that StopCoroutine(string) in OnDisable can stop it;
        // 3.0 becomes timeActive.
        StartCoroutine("FlickerSelector", 3.0f);

        SBJB2TEEventsManager.AddListener(GameEvent.PressedLeft, OnPressedLeft, false);
        SBJB2TEEventsManager.AddListener(GameEvent.PressedRight, OnPressedRight, false);
        SBJB2TEEventsManager.AddListener(GameEvent.PressedUp, OnPressedUp, false);
        SBJB2TEEventsManager.AddListener(GameEvent.PressedDown, OnPressedDown, false);
        SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonB, OnPressedB, false);
    }

    void OnDisable()
    {
        // Removing the listeners here keeps a hidden menu from reacting to input.
        StopCoroutine("FlickerSelector");

        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedLeft, OnPressedLeft);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedRight, OnPressedRight);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedUp, OnPressedUp);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedDown, OnPressedDown);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonB, OnPressedB);
    }

    #endregion

    /// <summary>
    /// Button B acts like Cancel and returns to character selection.
    /// </summary>
    private bool OnPressedB(GameEvent gameEvent, object[] param)
    {
        ButtonCancel();

        return false;
    }

    public void ButtonCancel()
    {
        MenusManager.Instance.SetMenu(SBJB2TEMenus.CHARACTER_SELECTION, 0.05f);
    }

    public void ButtonAccept()
    {
        // The SELECT entry counts as no choice, so Accept does nothing for it.
        if (countries[m_iNumberPosition].Country != SBJB2TECountry.SELECT)
        {
            GlobalManager.Instance.SetMyLocation(countries[m_iNumberPosition].Country);

            // The location is always stored, but joining happens only once GlobalManager reports
            // it is loaded.
            if(GlobalManager.isLoaded)
                GlobalManager.Instance.JoinSimplyBJ();
        }
    }

    /// <summary>
    /// Scans in array order; after passing the stage under the selector (within 0.1 units), it
    /// picks the first later stage in the same column (equal x). If there is none, it wraps to the
    /// first stage in that column, which is the current one when it is alone in its column.
    /// </summary>
    private bool OnPressedDown(GameEvent gameEvent, object[] param)
    {
        bool find = false;
        bool endSelection = false;

        for (int i = 0; i < stageGO.Length; i++)
        {
            if (Vector3.Distance(selectorGO.transform.position, stageGO[i].transform.position) <= 0.1f)
            {
                endSelection = true;
            }
            else if (endSelection)
            {
                if (Mathf.Approximately(selectorGO.transform.position.x, stageGO[i].transform.position.x))
                {
                    LookForDateStage(i);
                    find = true;
                    break;
                }
            }
        }

        if (!find)
        {
            for (int i = 0; i < stageGO.Length; i++)
            {
                if (Mathf.Approximately(selectorGO.transform.position.x, stageGO[i].transform.position.x))
                {
                    LookForDateStage(i);
                    break;
                }
            }

        }


        return false;
    }

    /// <summary>
    /// Mirror of OnPressedDown, scanning from the end of the array so it moves to earlier indices
    /// in the same column and wraps to the last one.
    /// </summary>
    private bool OnPressedUp(GameEvent gameEvent, object[] param)
    {
        bool find = false;
        bool endSelection = false;

        for (int i = stageGO.Length - 1; i >= 0; i--)
        {
            if (Vector3.Distance(selectorGO.transform.position, stageGO[i].transform.position) <= 0.1f)
            {
                endSelection = true;
            }
            else if (endSelection)
            {
                if (Mathf.Approximately(selectorGO.transform.position.x, stageGO[i].transform.position.x))
                {
                    LookForDateStage(i);
                    find = true;
                    break;
                }
            }
        }

        if (!find)
        {
            for (int i = stageGO.Length - 1; i >= 0; i--)
            {

                if (Mathf.Approximately(selectorGO.transform.position.x, stageGO[i].transform.position.x))
                {
                    LookForDateStage(i);
                    break;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Moves to the nearest lower index in the same row (equal y) as the selector; if there is
    /// none, it wraps to the highest index in that row.
    /// </summary>
    private bool OnPressedRight(GameEvent gameEvent, object[] param)
    {
        bool find = false;

        for (int i = m_iNumberPosition - 1; i >= 0; i--)
        {
            if (Mathf.Approximately(selectorGO.transform.position.y, stageGO[i].transform.position.y))
            {
                LookForDateStage(i);
                find = true;
                break;
            }
        }

        if (!find)
        {
            for (int i = stageGO.Length - 1; i >= 0; i--)
            {
                if (Mathf.Approximately(selectorGO.transform.position.y, stageGO[i].transform.position.y))
                {
                    LookForDateStage(i);
                    break;
                }
            }

        }


        return false;
    }

    /// <summary>
    /// Moves to the nearest higher index in the same row; if there is none, it wraps to the lowest
    /// index in that row.
    /// </summary>
    private bool OnPressedLeft(GameEvent gameEvent, object[] param)
    {
        bool find = false;

        for (int i = m_iNumberPosition + 1; i < stageGO.Length; i++)
        {
            if (Mathf.Approximately(selectorGO.transform.position.y, stageGO[i].transform.position.y))
            {
                LookForDateStage(i);
                find = true;
                break;
            }
        }

        if (!find)
        {
            for (int i = 0; i < stageGO.Length; i++)
            {
                if (Mathf.Approximately(selectorGO.transform.position.y, stageGO[i].transform.position.y))
                {
                    LookForDateStage(i);
                    break;
                }
            }
        }

        return false;
    }

    void Update()
    {
    }

    /// <summary>
    /// Locked stages are still selected and the selector still moves to them, but the sound, map,
    /// name and flag keep showing the previous unlocked stage.
    /// </summary>
    private void LookForDateStage(int _numberPosition)
    {
        m_iNumberPosition = _numberPosition;

        if (countries[_numberPosition].Thumbnail != null)
        {
            SoundManager.Instance.PlaySound(MenusManager.Instance.MenusSoundSource, ResourcesManager.Instance.GetAudio("SFX_Select_Character"), false, false);

            mapImage.sprite = countries[m_iNumberPosition].Thumbnail;

            textPlaceGO.text = SBJB2TEUtils.GetCountryNameTranslated(countries[m_iNumberPosition].Country).ToUpper();
            // Reuses the flag sprite that OnEnable assigned to the stage image.
            imageFlagGO.sprite = stageGO[m_iNumberPosition].sprite;
        }



        objectSelection = stageGO[m_iNumberPosition].gameObject;
        // Requires a Button component on every stage image.
        objectSelection.GetComponent<Button>().Select();
        selectorGO.transform.position = stageGO[m_iNumberPosition].gameObject.transform.position;

        // Forces the selector visible right after a move; the flicker coroutine keeps toggling
        // from its own state.
        selectorGO.SetActive(true);
    }

    /// <summary>
    /// If the object is not among the stages, m_iNumberNext stays unchanged, so
    /// ButtonSelectionStage reselects that earlier index.
    /// </summary>
    private void LookPositionInArrayGameObject(GameObject _gameObject)
    {
        for (int i = 0; i < stageGO.Length; i++)
        {
            if (_gameObject == stageGO[i].gameObject)
            {
                m_iNumberNext = i;
                break;
            }
        }
    }


    public void ButtonSelectionStage(GameObject buttonClick)
    {
        LookPositionInArrayGameObject(buttonClick);
        LookForDateStage(m_iNumberNext);
    }

    IEnumerator FlickerSelector(float timeActive)
    {
        // timeActive is not changed inside the loop, so with the 3.0 passed from OnEnable it runs
        // until OnDisable stops it. The selector stays shown 0.5 s and hidden 0.2 s per cycle.
        while (timeActive < 10.0f)
        {
            if (active)
            {
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                yield return new WaitForSeconds(0.2f);
            }

            active = !active;
            selectorGO.SetActive(active);
        }
    }
}

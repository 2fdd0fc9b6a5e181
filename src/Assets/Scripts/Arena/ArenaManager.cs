/*
 * Runs the blackjack table scene for the current match. A single ArenaManager subscribes to match
 * and pad events in Start, builds the stage on the first Update that sees a match, and then each
 * frame refreshes the local player's bet panel and action buttons, runs the turn and server-poll
 * timers, and settles the round once the dealer's cards are shown. Input comes either from UI
 * button callbacks or from pad events sent through SBJB2TEEventsManager, and both paths end in
 * calls on GlobalManager.Instance.CurrentMatch. The pending bet lives in m_iYourBet and is drawn
 * as stacks of coin clones under AnimatedCoinReferences. Per-round flags are cleared when the
 * dealer phase starts and set by the settling and overlay handlers.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Scene singleton: Awake registers only the first instance, so a second ArenaManager never
/// replaces Instance and never gets a sound source of its own.
/// </summary>
public class ArenaManager : MonoBehaviour
{
    // Variables Seteadas Ingame
    public GameObject MainCanvas;
    /// <summary>
    /// IsReady needs every entry here to be assigned and active in the scene.
    /// </summary>
    public GameObject[] PlayerCanvas = null;
    /// <summary>
    /// Must carry a DealerCanvasController, which OnNewMatchState uses to turn the dealer's second
    /// card face up.
    /// </summary>
    public GameObject DealerCanvas = null;
    /// <summary>
    /// Betting panel; whether it is active decides if the X, B and Y pad buttons act on the bet or
    /// on the in-hand actions.
    /// </summary>
    public GameObject YourBetGO;
    /// <summary>
    /// Shows m_iYourBet when it is above zero, otherwise the localized YOUR_BET term (see
    /// UpdateCurrentPlayer).
    /// </summary>
    public Text YourBetText;
    public GameObject StandButtonGO;
    public GameObject HitButtonGO;
    public GameObject DoubleButtonGO;
    public GameObject SplitButtonGO;
    public Sprite FaceDownCardSprite;
    /// <summary>
    /// Accept, Reset and All-In buttons of the bet panel; ShowHideYourBet sets their visibility,
    /// alpha and interactability, and FixYourBetButtonsFocus links their pad navigation.
    /// </summary>
    public GameObject AcceptBetGO;
    public GameObject ResetBetGO;
    public GameObject AllInGO;
    /// <summary>
    /// Chip buttons: ShowHideYourBet shows each one only while the coins left after the current bet
    /// cover its face value.
    /// </summary>
    public GameObject Coin50;
    public GameObject Coin100;
    public GameObject Coin200;
    public GameObject Coin500;
    public GameObject Coin1000;
    /// <summary>
    /// Card faces per suit, indexed by card type minus one in GetCardSprite, so each array needs
    /// all 13 slots filled in the inspector.
    /// </summary>
    public Sprite[] ClubCardSprites = new Sprite[13];
    public Sprite[] HeartCardSprites = new Sprite[13];
    public Sprite[] DiamondCardSprites = new Sprite[13];
    public Sprite[] SpadesCardSprites = new Sprite[13];
    public Sprite AlbaniaFlag;
    public Sprite AustraliaFlag;
    public Sprite ChinaFlag;
    public Sprite ColombiaFlag;
    public Sprite FranceFlag;
    public Sprite GermanyFlag;
    public Sprite JapanFlag;
    public Sprite SouthAfricaFlag;
    public Sprite SpainFlag;
    public Sprite UsaFlag;
    public GameObject DeckReference;
    /// <summary>
    /// Prefabs for the flying and stacked coins, indexed by SBJB2TECoinType ordinal, which is also
    /// the slot order that SBJB2TEUtils.SplitValueInCoinTypes returns.
    /// </summary>
    public GameObject[] AnimatedCoins;
    /// <summary>
    /// Parent per coin type under which RefreshCoinsInYourBet stacks its clones; same indexing as
    /// AnimatedCoins.
    /// </summary>
    public GameObject[] AnimatedCoinReferences;
    /// <summary>
    /// Count label per coin type, shown in place of a tall stack when a type has more than six
    /// coins.
    /// </summary>
    public Text[] AnimatedCoinTexts;
    /// <summary>
    /// The insurance and split overlays take over the A and B pad buttons while active (see
    /// OnPressedA and OnPressedB).
    /// </summary>
    public GameObject InsuranceOverlayGO;
    public GameObject SplitOverlayGO;
    /// <summary>
    /// Its child objects named "Veil" and "Text" are looked up in FirstUpdate and passed to every
    /// TweenManager notification animation.
    /// </summary>
    public GameObject OverlayNotificationGO;
    /// <summary>
    /// Stays null until FirstUpdate runs, so notification animations passed this reference before
    /// the first frame get null.
    /// </summary>
    private GameObject m_OverlayNotificationVeilGO;
    private GameObject m_OverlayNotificationLblGO;
    /// <summary>
    /// Its sprite is loaded per match location in SetupStage.
    /// </summary>
    public Image ArenaTable;
    public Image ArenaTableDetail;
    /// <summary>
    /// Not ticked by itself: Update calls AnimatedLayer.Update each frame, and SetupStage resets it
    /// and fills its timings and sprites.
    /// </summary>
    public AnimatedLayer AnimatedLayer;
    // UI References
    public GameObject UIMenuButtons;
    /// <summary>
    /// Whether the chat window is active feeds IsChatWindowOpened, which blocks every gameplay
    /// button handler.
    /// </summary>
    public GameObject UIChatWindow;
    public GameObject ChatButton;
    public GameObject TauntButton;
    /// <summary>
    /// Lateral "rounds left" banner that OnNewRound plays or stops near the end of the match.
    /// </summary>
    public GameObject RoundLeftDisplay;
    public GameObject LeaderboardsWindow;
    /// <summary>
    /// Opened when the local player loses in SIMPLY_BLACKJACK mode; while active, pad A is ignored.
    /// </summary>
    public GameObject SpinWheelWindow;
    /// <summary>
    /// Grace period in seconds after the chat closes, set to 1 by SetChatWindowSafeTimer and
    /// counted down in Update; while above zero IsChatWindowOpened stays true.
    /// </summary>
    private float m_fChatWindowCloseSafeTime;
    // Whatsup Text
    public Text WhatsupText;
    // Player Active
    private int m_iYourBet = 0;
    // Update Timer ( Updates Server Round )
    private float m_fUpdateTimer = 0;
    /// <summary>
    /// Off until the first NewMatchState event arrives, so online polling in
    /// SendServerUpdateMatchNotification only starts after the server has reported a state.
    /// </summary>
    private bool m_bDoUpdateTimer = false;
    /// <summary>
    /// Length of a turn in seconds, and the upper bound of the clamp in UpdateMatchState.
    /// </summary>
    public static readonly float PLAYER_TURN_TIME = 18f;
    /// <summary>
    /// Counts down during betting and playing, is clamped to 0..PLAYER_TURN_TIME, and is reset to
    /// the full time on each new state or turn.
    /// </summary>
    private float m_fCurrentPlayerTurnTimer = PLAYER_TURN_TIME;
    private Sequence m_currentWarmUpSequence = null; // To kill sequence when necessary

    // Sounds
    private SoundSource m_ArenaManagerSoundSource;

    /// <summary>
    /// Delay in seconds between the end-of-match animation and showing the leaderboards or leaving
    /// the match.
    /// </summary>
    private const float WAIT_FOR_MATCH_RESULT_TIME = 1.5f;
    /// <summary>
    /// Base interval for online polling; SendServerUpdateMatchNotification adds 0 to 2 random
    /// seconds on every check.
    /// </summary>
    private const float FORCE_UPDATE_TIME = 15;
    /// <summary>
    /// Seconds a taunt stays locked after use; while the cooldown runs, Update greys out the taunt
    /// button.
    /// </summary>
    private const float TAUNT_COOLDOWN_TIME = 10;

    // Property Methods
    public bool IsGameLogicRunning
    {
        // Set true at the end of FirstUpdate; while false, Update hides the bet panel and action
        // buttons and runs no turn logic, and the bet buttons stay non-interactable.
        get;
        set;
    } = false;
    public bool IsChatWindowOpened
    {
        // True while the chat is open and for the grace period after it closes, so the key press
        // that closes the chat does not also trigger a game action.
        get { return UIChatWindow.activeSelf || m_fChatWindowCloseSafeTime > 0; }
    }
    /// <summary>
    /// Read-only view of the turn countdown, for display by other components.
    /// </summary>
    public float CurrentPlayerTurnTimer
    {
        get { return m_fCurrentPlayerTurnTimer; }
    }

    /// <summary>
    /// Makes CheckWinPushLose settle each dealer phase only once; OnNewMatchState clears it when
    /// SHOWING_DEALER_CARDS begins.
    /// </summary>
    private bool WasCheckedResultRound = false;
    /// <summary>
    /// Makes UpdateMatchFinishedState hand out World Championship results only once;
    /// WaitForMatchResult clears it again.
    /// </summary>
    private bool WasCheckedResultMatch = false;
    /// <summary>
    /// Set when the player declines the split overlay, so ShowHideButtons stops offering it until
    /// the next dealer phase clears the flag.
    /// </summary>
    private bool WasSplitRejected = false;
    /// <summary>
    /// Set when the player declines insurance, so the insurance overlay is not shown again in the
    /// same round.
    /// </summary>
    private bool WasInsuranceRejected = false;
    /// <summary>
    /// Requests that the first visible chip button take pad focus the next time the bet panel is
    /// shown; it is consumed there and set again by bet resets and new states.
    /// </summary>
    private bool m_bSelectFirstBetCoin = true;

    /// <summary>
    /// True only when every player canvas exists and is active and FirstUpdate has finished.
    /// </summary>
    public bool IsReady
    {
        get
        {
            if (PlayerCanvas == null)
                return false;

            for (int i = 0; i < PlayerCanvas.Length; i++)
            {
                if (PlayerCanvas[i] == null || PlayerCanvas[i].activeSelf == false)
                    return false;
            }

            // m_bFirstRun becomes false at the end of FirstUpdate, so the table only reports ready
            // after the stage is built and the bet reset.
            return !m_bFirstRun;
        }
    }

    /// <summary>
    /// Chip buttons from highest to lowest value; IncreaseYourBet walks this order to move focus to
    /// the largest chip still visible.
    /// </summary>
    private GameObject[] m_DisplayedBetCoins;
    /// <summary>
    /// Tells Update to run FirstUpdate instead of the normal frame logic; cleared once FirstUpdate
    /// completes.
    /// </summary>
    private bool m_bFirstRun = true;
    /// <summary>
    /// Remaining taunt lockout in seconds, decremented in Update and checked by OnTauntButton.
    /// </summary>
    private float m_fTauntCooldown = 0;
    /// <summary>
    /// Value a bet returns to on reset; when the bet equals it, the Reset button is hidden because
    /// resetting would change nothing.
    /// </summary>
    public int MinimumBet = 50;

    public SoundSource SoundSource
    {
        get { return m_ArenaManagerSoundSource; }
    }


    /// <summary>
    /// Debug keys are read only in UpdateDebug, which runs in the editor or beta builds; setting a
    /// key to KeyCode.None turns that shortcut off.
    /// </summary>
    [Tooltip("Key to test overlay notification")] public KeyCode DebugOverlayNotificationKeyCode;
    [Header("Debug")]
    [Tooltip("Key to exit from current match")] public KeyCode DebugMatchExitKeyCode = KeyCode.Escape;
    [Tooltip("Key to open leaderboards window")] public KeyCode DebugLeaderboardsKeyCode;
    [Tooltip("Key to send server update notification")] public KeyCode DebugSendServerUpdateNotificationKeyCode = KeyCode.N;
    [Tooltip("[OFFLINE] Key to lost match")] public KeyCode DebugOfflineMatchLostKeyCode = KeyCode.L;
    [Tooltip("[OFFLINE] Key to win match")] public KeyCode DebugOfflineMatchWinKeyCode = KeyCode.W;

    // Singleton
    private static ArenaManager instance = null;
    /// <summary>
    /// Null until the first ArenaManager's Awake runs.
    /// </summary>
    public static ArenaManager Instance => instance;
    /// <summary>
    /// Set true at the end of Start and false in OnDestroy, so other components can check it before
    /// using Instance.
    /// </summary>
    public static bool isLoaded = false;

    /// <summary>
    /// Returns the sprite of particular card
    /// </summary>
    public Sprite GetCardSprite(SBJB2TECardSuit _suit, SBJB2TECardType _type)
    {
        // Card type values map to array slots by subtracting one: a type valued 1 uses slot 0 and
        // a type valued 13 uses slot 12, so only values 1 to 13 fit the 13-slot arrays.
        if (SBJB2TECardSuit.HEART == _suit) { return HeartCardSprites[(int)_type - 1]; }

        if (SBJB2TECardSuit.CLUB == _suit) { return ClubCardSprites[(int)_type - 1]; }

        if (SBJB2TECardSuit.DIAMOND == _suit) { return DiamondCardSprites[(int)_type - 1]; }

        if (SBJB2TECardSuit.SPADES == _suit) { return SpadesCardSprites[(int)_type - 1]; }

        // Reached only for a suit outside the four checked above; the caller gets null and an
        // error in the log.
        Debug.LogError("<b>[ArenaManager]</b> Card sprite not found! Suite=" + _suit.ToString() + " Type=" + _type.ToString());
        return null;
    }

    /// <summary>
    /// Only the first instance creates the UI sound source and claims the singleton; a duplicate
    /// leaves both untouched.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            m_ArenaManagerSoundSource = SoundManager.Instance.CreateSoundSource("[ArenaManagerSounds]", SoundLayer.UI);
            instance = this;
        }
    }

    /// <summary>
    /// Game and pad listeners are added only when a match already exists, but the coin order and
    /// the isLoaded flag are set up in every case.
    /// </summary>
    void Start() 
    {
        if(GlobalManager.Instance.CurrentMatch != null)
        {
            SBJB2TEEventsManager.AddListener(GameEvent.NewRound, OnNewRound, false);
            SBJB2TEEventsManager.AddListener(GameEvent.EndMatch, OnEndMatch, false);
            SBJB2TEEventsManager.AddListener(GameEvent.NewMatchState, OnNewMatchState, false);
            SBJB2TEEventsManager.AddListener(GameEvent.NextPlayerTurn, OnNextPlayerTurn, false);

            SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonA, OnPressedA, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonB, OnPressedB, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonX, OnPressedX, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonY, OnPressedY, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonL, OnPressedButtonL, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonR, OnPressedButtonR, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedStart, OnPressedStart, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedUp, OnPressedUp, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedUpRight, OnPressedUpRight, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedRight, OnPressedRight, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedRightDown, OnPressedRightDown, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedDown, OnPressedDown, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedDownLeft, OnPressedDownLeft, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedLeft, OnPressedLeft, false);
            SBJB2TEEventsManager.AddListener(GameEvent.PressedLeftUp, OnPressedLeftUp, false);

            SBJB2TEEventsManager.AddListener(GameEvent.StartMyPlayerAnimation, OnStartMyPlayerAnimation, false);
            SBJB2TEEventsManager.AddListener(GameEvent.EndMyPlayerAnimation, OnEndMyPlayerAnimation, false);
        }
           
        
        // SetWathsupText ignores the call in warm-up mode, so the status line starts empty only
        // outside warm-up.
        SetWathsupText(string.Empty);

        // Highest value first, matching the order that IncreaseYourBet uses to pick which chip
        // gets focus.
        m_DisplayedBetCoins = new GameObject[] { Coin1000, Coin500, Coin200, Coin100, Coin50 };

        ArenaManager.isLoaded = true;
    }

    /// <summary>
    /// True while the local player's character animation runs; Update uses it to keep the taunt
    /// button disabled so taunts do not overlap.
    /// </summary>
    private bool m_bIsMyPlayerAnimated = false;

    /// <summary>
    /// Every handler registered with SBJB2TEEventsManager in this class returns false.
    /// </summary>
    private bool OnStartMyPlayerAnimation(GameEvent gameEvent, object[] param)
    {
        m_bIsMyPlayerAnimated = true;
        return false;
    }

    private bool OnEndMyPlayerAnimation(GameEvent gameEvent, object[] param)
    {
        m_bIsMyPlayerAnimated = false;
        return false;
    }

    /// <summary>
    /// The pad Start button opens the return-to-menu popup, unless another popup is already open.
    /// </summary>
    private bool OnPressedStart(GameEvent gameEvent, object[] param)
    {
        if (GlobalManager.isLoaded && !GlobalManager.Instance.IsPopupOpened())
        {
            OnMenuButton();
        }

        return false;
    }

    /// <summary>
    /// Y goes all-in while the bet panel is shown; it is ignored while the leaderboards are open.
    /// </summary>
    private bool OnPressedY(GameEvent gameEvent, object[] param)
    {
        if (LeaderboardsWindow.activeInHierarchy) { return false; }

        if (YourBetGO.activeInHierarchy)
        {
            OnAllInButton();
        }
        
        return false; 
    }


    /// <summary>
    /// X accepts the bet while betting; otherwise it doubles, and OnDoubleButton returns at once
    /// unless the Double button is visible.
    /// </summary>
    private bool OnPressedX(GameEvent gameEvent, object[] param)
    {
        if (GlobalManager.isLoaded && !GlobalManager.Instance.IsPopupOpened())
        {
            if (YourBetGO.activeInHierarchy)
            {
                OnAcceptYourBet();
            }
            else
            {
                OnDoubleButton();
            }
        }

        return false; 
    }

    /// <summary>
    /// The reset check and the overlay chain below are independent, so while betting, B resets the
    /// bet and then also reaches OnStandButton, which does nothing because ShowHideButtons keeps
    /// Stand hidden in that phase.
    /// </summary>
    private bool OnPressedB(GameEvent gameEvent, object[] param)
    {
        if (GlobalManager.isLoaded && !GlobalManager.Instance.IsPopupOpened())
        {
            if (YourBetGO.activeInHierarchy)
            {
                OnResetYourBet();
            }
            
            if (SplitOverlayGO.activeInHierarchy)
            {
                OnCancelSplitButton();
            }
            else if (InsuranceOverlayGO.activeInHierarchy)
            {
                OnCancelInsuranceButton();
            }
            else
            {
                OnStandButton();
            }
        }

        return false; 
    }

    /// <summary>
    /// An open split or insurance overlay takes A as accept; otherwise A hits. A is ignored while a
    /// popup, the spin wheel or the leaderboards are open.
    /// </summary>
    private bool OnPressedA(GameEvent gameEvent, object[] param)
    {
        if (GlobalManager.isLoaded && !GlobalManager.Instance.IsPopupOpened() && !SpinWheelWindow.activeSelf && !LeaderboardsWindow.activeSelf)
        {
            if (SplitOverlayGO.activeInHierarchy)
            {
                OnSplitButton();
            }
            else if (InsuranceOverlayGO.activeInHierarchy)
            {
                OnInsuranceButton();
            }
            else
            {
                OnHitButton();
            }
        }

        return false; 
    }

    /// <summary>
    /// R taunts and L opens the chat, both ignored while the leaderboards are shown.
    /// </summary>
    private bool OnPressedButtonR(GameEvent gameEvent, object[] param)
    {
        if (!LeaderboardsWindow.activeSelf)
        {
            OnTauntButton();
        }
        
        return false; 
    }

    private bool OnPressedButtonL(GameEvent gameEvent, object[] param) 
    {
        if (!LeaderboardsWindow.activeSelf)
        {
            OnChatButton();
        }

        
        return false; 
    }

    /// <summary>
    /// Each straight direction becomes a UI move event sent to the currently selected object, so
    /// pad input walks the Selectable navigation links that FixYourBetButtonsFocus maintains.
    /// </summary>
    private bool OnPressedUp(GameEvent gameEvent, object[] param) 
    {
        AxisEventData eventData = new AxisEventData(EventSystem.current);
        eventData.moveDir = MoveDirection.Up;
        ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, eventData, ExecuteEvents.moveHandler);

        return false; 
    }

    /// <summary>
    /// Diagonal directions only log the selected object's name and move nothing.
    /// </summary>
    private bool OnPressedUpRight(GameEvent gameEvent, object[] param) 
    {
         
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            Debug.Log("UpRight: " + EventSystem.current.currentSelectedGameObject.name);
        }

        return false; 
    }

    private bool OnPressedRight(GameEvent gameEvent, object[] param) 
    {
        AxisEventData eventData = new AxisEventData(EventSystem.current);
        eventData.moveDir = MoveDirection.Right;
        ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, eventData, ExecuteEvents.moveHandler);

        return false; 
    }

    private bool OnPressedRightDown(GameEvent gameEvent, object[] param) 
    {
         
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            Debug.Log("RightDown: " + EventSystem.current.currentSelectedGameObject.name);
        }

        return false; 
    }

    private bool OnPressedDown(GameEvent gameEvent, object[] param) 
    {
        AxisEventData eventData = new AxisEventData(EventSystem.current);
        eventData.moveDir = MoveDirection.Down;
        ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, eventData, ExecuteEvents.moveHandler);

        return false; 
    }

    private bool OnPressedDownLeft(GameEvent gameEvent, object[] param) 
    {
         

        if (EventSystem.current.currentSelectedGameObject != null)
        {
            Debug.Log("DownLeft: " + EventSystem.current.currentSelectedGameObject.name);
        }

        return false; 
    }

    private bool OnPressedLeft(GameEvent gameEvent, object[] param) 
    {
        AxisEventData eventData = new AxisEventData(EventSystem.current);
        eventData.moveDir = MoveDirection.Left;
        ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, eventData, ExecuteEvents.moveHandler);

        return false; 
    }

    private bool OnPressedLeftUp(GameEvent gameEvent, object[] param) 
    {
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            Debug.Log("LeftUp: " + EventSystem.current.currentSelectedGameObject.name);
        }

        return false; 
    }

    /// <summary>
    /// Removes every listener that Start may have added, even when Start skipped them because no
    /// match existed, and then releases the sound source created in Awake.
    /// </summary>
    void OnDestroy() 
    {
        isLoaded = false;
        SBJB2TEEventsManager.RemoveListener(GameEvent.NewRound, OnNewRound);
        SBJB2TEEventsManager.RemoveListener(GameEvent.EndMatch, OnEndMatch);
        SBJB2TEEventsManager.RemoveListener(GameEvent.NewMatchState, OnNewMatchState);
        SBJB2TEEventsManager.RemoveListener(GameEvent.NextPlayerTurn, OnNextPlayerTurn);

        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonA, OnPressedA);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonB, OnPressedB);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonX, OnPressedX);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonY, OnPressedY);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonL, OnPressedButtonL);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonR, OnPressedButtonR);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedStart, OnPressedStart);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedUp, OnPressedUp);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedUpRight, OnPressedUpRight);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedRight, OnPressedRight);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedRightDown, OnPressedRightDown);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedDown, OnPressedDown);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedDownLeft, OnPressedDownLeft);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedLeft, OnPressedLeft);
        SBJB2TEEventsManager.RemoveListener(GameEvent.PressedLeftUp, OnPressedLeftUp);

        SBJB2TEEventsManager.RemoveListener(GameEvent.StartMyPlayerAnimation, OnStartMyPlayerAnimation);
        SBJB2TEEventsManager.RemoveListener(GameEvent.EndMyPlayerAnimation, OnEndMyPlayerAnimation);

        SoundManager.Instance.DestroySoundSource(m_ArenaManagerSoundSource);
    }

    /// <summary>
    /// Expects exactly one int parameter, the new round number; anything else is ignored. Example
    /// with RoundMax 10 and RoundsLeftDiscount 3: rounds 7, 8 and 9 show 3, 2 and 1 rounds left and
    /// raise the music pitch, round 10 stops the banner, and earlier rounds only play the new-round
    /// animation.
    /// </summary>
    private bool OnNewRound(GameEvent _eGameEvent, object[] _vParams)
    {
        if (_vParams.Length == 1 && _vParams[0] is int)
        {
            int iRound = (int)_vParams[0];

            if (TweenManager.isLoaded)
            {
                TweenManager.Instance.PlayNewRoundAnimation(m_OverlayNotificationLblGO, m_OverlayNotificationVeilGO, iRound, OnCompletePlayNewRoundAnimation);

                // Set RoundLeft (Display and Music)
                if (GlobalManager.isLoaded && GlobalManager.Instance.CurrentMatch != null
                    && iRound >= GlobalManager.Instance.RoundMax - GlobalManager.Instance.RoundsLeftDiscount
                    && iRound <= GlobalManager.Instance.RoundMax)
                {

                    // Main Modes
                    if (SBJB2TEMatchType.SINGLE_PLAYER.Equals(GlobalManager.Instance.CurrentMatch.MatchType) || SBJB2TEMatchType.WORLD_CHAMPIONSHIP.Equals(GlobalManager.Instance.CurrentMatch.MatchType))
                    {
                        // Only Single Player and World Championship matches show the rounds-left
                        // banner; other match types still get the new-round animation above.
                        int RoundsLeft = GlobalManager.Instance.RoundMax - iRound;

                        if (RoundsLeft > 0)
                        {
                            TweenManager.Instance.PlayLateralDisplayAnimation(RoundLeftDisplay, RoundsLeft);
                            // Raises the music pitch to 1.2 for the closing rounds; this class
                            // does not set it back.
                            SoundSource.GetMusic().pitch = 1.2f;
                        }
                        else if (RoundsLeft == 0)
                        {
                            TweenManager.Instance.StopLateralDisplayAnimation(RoundLeftDisplay);
                        }
                    }
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Puts the overlay back to its idle state for the next notification: empty label at zero
    /// scale, and the veil active but flattened to zero height so the next animation can grow it.
    /// </summary>
    private void OnCompletePlayNewRoundAnimation()
    {
        m_OverlayNotificationLblGO.GetComponent<Text>().text = string.Empty;
        m_OverlayNotificationLblGO.transform.localScale = new Vector3(0,0,0);
        m_OverlayNotificationVeilGO.SetActive(true);
        m_OverlayNotificationVeilGO.transform.localScale = new Vector3(1,0,1);
    }

    /// <summary>
    /// Marks the match finished, then plays the end animation with the local player's result;
    /// OnCompleteEndMatchAnimation takes over when it ends.
    /// </summary>
    private bool OnEndMatch(GameEvent _eGameEvent, object[] _vParams)
    {
        if (GlobalManager.isLoaded && GlobalManager.Instance.CurrentMatch != null)
        {
            GlobalManager.Instance.CurrentMatch.SetState("MATCH_FINISHED");
        }

        Player localPlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);

        if (TweenManager.isLoaded)
        {
            TweenManager.Instance.PlayEndMatchAnimation(m_OverlayNotificationLblGO, m_OverlayNotificationVeilGO, localPlayer.MatchResult, OnCompleteEndMatchAnimation);
        }            

        return false;
    }

    /// <summary>
    /// Only a clear WINNER or LOSER result for the local player goes on to the delayed result
    /// screen; any other state leaves the match at once through Exit(true).
    /// </summary>
    private void OnCompleteEndMatchAnimation()
    {
        Player localPlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);
        if (SBJB2TEMatchState.MATCH_FINISHED.Equals(GlobalManager.Instance.CurrentMatch.MatchState)
            && (SBJB2TEResultState.WINNER.Equals(localPlayer.MatchResult) || SBJB2TEResultState.LOSER.Equals(localPlayer.MatchResult)))
        {
            StartCoroutine(WaitForMatchResult());
        }
        else
        {
            Debug.Log("[OnEndMatch] Unknow state");
            GlobalManager.Instance.CurrentMatch.Exit(true);
        }
    }
    
    /// <summary>
    /// Any state change turns online polling on, restarts both timers, re-arms chip focus and
    /// closes the waiting-for-players popup opened in FirstUpdate.
    /// </summary>
    private bool OnNewMatchState(GameEvent gameEvent, object[] param)
    {
        m_bDoUpdateTimer = true;
        ResetUpdateTimer();
        ResetCurrentPlayerTurnTimer();
        m_bSelectFirstBetCoin = true;
        GlobalManager.Instance.ShowHideWaitingForPlayersPopup(false);

        if (param.Length > 0 && param[0] is string)
        {
            // The state arrives as its enum name; System.Enum.Parse throws for a name that
            // SBJB2TEMatchState does not define.
            SBJB2TEMatchState newState = (SBJB2TEMatchState)System.Enum.Parse( typeof(SBJB2TEMatchState), (string)param[0] );

            // Entering the dealer phase turns the hidden second card face up when the dealer has
            // exactly two cards. It also clears the round flags, so CheckWinPushLose settles this
            // round and the split and insurance overlays can be offered again next round.
            if (newState == SBJB2TEMatchState.SHOWING_DEALER_CARDS)
            {
                // Face Up SecondCard
                if (GlobalManager.Instance.CurrentMatch.DealerCards.Count == 2)
                {
                    DealerCanvas.GetComponent<DealerCanvasController>().FaceUpSecondCard();
                }

                WasCheckedResultRound = false;
                WasSplitRejected = false;
                WasInsuranceRejected = false;
            }
        }

        return false;
    }

    /// <summary>
    /// A new turn gives the next player the full turn time and restarts the poll interval.
    /// </summary>
    private bool OnNextPlayerTurn(GameEvent gameEvent, object[] param)
    {
        ResetUpdateTimer();
        ResetCurrentPlayerTurnTimer();
        return false;
    }

    /// <summary>
    /// Runs once, on the first Update that sees a match. It builds the stage, sets up the online or
    /// offline UI, hides the panels, finds the overlay children, starts game logic, zeroes
    /// per-match achievement counters and resets the bet. Clearing m_bFirstRun last lets the next
    /// frame run normal logic and makes IsReady true.
    /// </summary>
    private void FirstUpdate()
    {
        SetupStage();

        if (GlobalManager.Instance.CurrentMatch.IsOnline)
        {
            // Online matches wait for the server; OnNewMatchState closes this popup when the first
            // state arrives.
            GlobalManager.Instance.ShowHideWaitingForPlayersPopup(true);
        }
        else
        {
            // Offline, taunts are available in Single Player or warm-up, and chat is always
            // hidden.
            TauntButton.SetActive(GlobalManager.Instance.CurrentMatch.MatchType == SBJB2TEMatchType.SINGLE_PLAYER || GlobalManager.Instance.IsWarmUpEnabled);
            ChatButton.SetActive(false);

            if (!GlobalManager.Instance.IsWarmUpEnabled)
            {
                WhatsupText.gameObject.SetActive(false);
            }
            else if (ArenaManager.isLoaded && m_currentWarmUpSequence == null && TweenManager.isLoaded)
            {
                // In warm-up the status text runs the warm-up warning animation, which is why
                // SetWathsupText leaves it alone in that mode.
                m_currentWarmUpSequence = TweenManager.Instance.PlayWarningTextAnimation(WhatsupText, "WARMUP_MODE_MATCH");
            }
        }
        
        ShowHideYourBet(false);
        ShowHideButtons(false);
        UIChatWindow.SetActive(false);
        LeaderboardsWindow.SetActive(false);
        m_currentWarmUpSequence = null;

        if(OverlayNotificationGO)
        {
            // Transform.FindChild returns null when a child is missing, so the overlay must have
            // children named "Veil" and "Text" or the .gameObject access throws.
            m_OverlayNotificationVeilGO = OverlayNotificationGO.transform.FindChild("Veil").gameObject;
            m_OverlayNotificationLblGO = OverlayNotificationGO.transform.FindChild("Text").gameObject;
        }

        // From here on Update runs the turn logic instead of hiding the panels.
        this.IsGameLogicRunning = true;
        // Achievements: NumberOfStraightWonRounds
        if(GlobalManager.isLoaded && GlobalManager.Instance.SavedGameData != null && GlobalManager.Instance.SavedGameData.AchievementsProgress != null)
        {
            // Per-match achievement counters start at zero; OnPlayerWinMatch reads the
            // straight-wins counter for some story-mode checks.
            GlobalManager.Instance.SavedGameData.AchievementsProgress.NumberOfStraightWonRoundsInCurrentMatch = 0;
            GlobalManager.Instance.SavedGameData.AchievementsProgress.NumberOfBJInCurrentMatch = 0;
        }

        ResetYourBet();
        this.m_bFirstRun = false;
    }

    /// <summary>
    /// During PLAYING this finds whose hand to check: offline, the player whose ID is the turn
    /// index as text; online, the local player, and only when it is their turn and no request is
    /// pending. A blackjack, a hand worth 21 or more, or a hand that has already stood ends the
    /// turn with Stand on the turn index. Example: 10, Jack and Ace make 21, so the turn ends
    /// without input.
    /// </summary>
    private bool CheckForceBJOr21()
    {
        if (GlobalManager.Instance.CurrentMatch != null && GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.PLAYING)
        {
            Player activePlayer = null;

            if (!GlobalManager.Instance.CurrentMatch.IsOnline)
            {
                activePlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.CurrentMatch.PlayerTurnIndex.ToString());
            }
            else if (!GlobalManager.Instance.CurrentMatch.IsOnlinePetitionPending)
            {
                if (GlobalManager.Instance.IsPlayerTurn())
                {
                    activePlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);
                }
            }

            if (activePlayer != null)
            {
                // Are you lucky?
                if (activePlayer.HasBlackjack() || activePlayer.GetHandValue(activePlayer.IsMainHandActive) >= 21 || activePlayer.IsStand)
                {
                    // A bust such as 24 also passes the check above, so a busted hand ends its
                    // turn the same way.
                    Debug.Log("<b>Player with BJ or 21. Forcing Stand...</b> player=" + activePlayer.ID + " handValue=" + activePlayer.GetHandValue(true));

                    GlobalManager.Instance.CurrentMatch.Stand(GlobalManager.Instance.CurrentMatch.PlayerTurnIndex);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Called every frame of normal play. On the local turn it keeps the bet within the player's
    /// coins and shows the bet panel or the action buttons for the current state; on another
    /// player's turn it hides both and names that player in the status line.
    /// </summary>
    private void UpdateCurrentPlayer()
    {
        // Watch the Hand!
        if (CheckForceBJOr21()) { return; }

        if (GlobalManager.Instance.IsPlayerTurn())
        {
            Player localPlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);

            // If the coins dropped below the pending bet, for example after losing a round, the
            // bet returns to MinimumBet.
            if (localPlayer.Coins < m_iYourBet)
            {
                ResetYourBet();
            }

            if (YourBetGO.activeInHierarchy)
            {

                if (m_iYourBet > 0)
                {
                    YourBetText.text = m_iYourBet.ToString();
                }
                else
                {
                    YourBetText.text = I2.Loc.LocalizationManager.GetTermTranslation("YOUR_BET");
                }
                // Reset and Accept appear only once something has been bet.
                ResetBetGO.SetActive(m_iYourBet > 0);
                AcceptBetGO.SetActive(m_iYourBet > 0);
            }

            switch (GlobalManager.Instance.CurrentMatch.MatchState)
            {
                case SBJB2TEMatchState.WAITING_BETS:
                    string strWaitingBets = I2.Loc.LocalizationManager.GetTermTranslation("WHATSUP_SET_YOUR_BET");
                    // Each status text falls back to built-in rich text when the localization term
                    // comes back null or empty.
                    if (string.IsNullOrEmpty(strWaitingBets)) { strWaitingBets = "SET <color=red>YOUR</color> BET"; }
                    ArenaManager.Instance.SetWathsupText(strWaitingBets);
                    ShowHideYourBet(true);
                    ShowHideButtons(false);
                break;
                
                case SBJB2TEMatchState.PLAYING:
                    string strPlaying = I2.Loc.LocalizationManager.GetTermTranslation("WHATSUP_YOUR_TURN");
                    if (string.IsNullOrEmpty(strPlaying)) { strPlaying = "<color=red>YOUR</color> TURN"; }
                    ArenaManager.Instance.SetWathsupText(strPlaying);
                    ShowHideYourBet(false);
                    ShowHideButtons(true);
                break;
                
                case SBJB2TEMatchState.SHOWING_DEALER_CARDS:
                    string strShowingDealerCardsLocal = I2.Loc.LocalizationManager.GetTermTranslation("WHATSUP_DEALER_IS_PLAYING");
                    if (string.IsNullOrEmpty(strShowingDealerCardsLocal)) { strShowingDealerCardsLocal = "<color=red>DEALER</color> IS PLAYING"; }
                    ArenaManager.Instance.SetWathsupText(strShowingDealerCardsLocal);
                    ShowHideYourBet(false);
                    ShowHideButtons(false);
                break;

                default:
                    ShowHideYourBet(false);
                    ShowHideButtons(false);
                break;
            }
        }
        else
        {
            // Whose turn it is comes from PlayerTurn; if no such player is found the status text
            // keeps its previous value.
            ShowHideYourBet(false);
            ShowHideButtons(false);

            Player playerTurn = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.CurrentMatch.PlayerTurn);
            if (playerTurn != null)
            {
                string strPlayerName = playerTurn.DisplayName;

                switch (GlobalManager.Instance.CurrentMatch.MatchState)
                {
                    case SBJB2TEMatchState.WAITING_BETS:
                        string strBettingOpponent = I2.Loc.LocalizationManager.GetTermTranslation("WHATSUP_PLAYER_TURN_IS_BETTING");
                        if (string.IsNullOrEmpty(strBettingOpponent)) { strBettingOpponent = "<color=red>" + strPlayerName + "</color> IS BETTING"; }
                        else { strBettingOpponent = strBettingOpponent.Replace("{PLAYER_NAME}", strPlayerName); }
                        ArenaManager.Instance.SetWathsupText(strBettingOpponent);
                    break;

                    case SBJB2TEMatchState.PLAYING:
                        string strPlayingOpponent = I2.Loc.LocalizationManager.GetTermTranslation("WHATSUP_PLAYER_TURN_IS_PLAYING");
                        if (string.IsNullOrEmpty(strPlayingOpponent)) { strPlayingOpponent = "<color=red>" + strPlayerName + "</color> IS PLAYING"; }
                        else { strPlayingOpponent = strPlayingOpponent.Replace("{PLAYER_NAME}", strPlayerName); }
                        ArenaManager.Instance.SetWathsupText(strPlayingOpponent);
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Frame order: wait for a match, run FirstUpdate once, tick the taunt cooldown and button,
    /// tick the animated background, handle a finished match, handle the Return key for chat, then
    /// run turn logic. Each early return skips every later step for that frame.
    /// </summary>
    void Update()
    {
        if (!GlobalManager.isLoaded || GlobalManager.Instance.CurrentMatch == null)
        {
            return;
        }

        if (m_bFirstRun)
        {
            FirstUpdate();
            return;
        }

        if (m_fTauntCooldown > 0)
        {
            // The cooldown ticks down even while the button logic below is skipped; OnTauntButton
            // checks the same value.
            m_fTauntCooldown -= Time.deltaTime;
        }

        // In these modes the taunt button and all its child images drop to half alpha and become
        // non-interactable while the player's animation runs or the cooldown is active.
        if (GlobalManager.Instance.CurrentMatch.MatchType == SBJB2TEMatchType.SINGLE_PLAYER || GlobalManager.Instance.CurrentMatch.MatchType == SBJB2TEMatchType.VS_UNRANKED ||
           GlobalManager.Instance.CurrentMatch.MatchType == SBJB2TEMatchType.WORLD_CHAMPIONSHIP || GlobalManager.Instance.IsWarmUpEnabled)
        {
            Selectable tauntSelectable = TauntButton.GetComponent<Selectable>();
            if (tauntSelectable != null)
            {
                bool bCanTaunt = !m_bIsMyPlayerAnimated && m_fTauntCooldown <= 0;
                RefreshUIComponentAvailability(TauntButton.GetComponent<Image>(), bCanTaunt);
                tauntSelectable.interactable = bCanTaunt;

                Image[] tauntButtonImages = TauntButton.GetComponentsInChildren<Image>();
                foreach (Image img in tauntButtonImages)
                {
                    RefreshUIComponentAvailability(img, bCanTaunt);
                }
            }
        }

        // Ticks before the finished-match check, so the stage keeps animating after the match
        // ends.
        AnimatedLayer.Update();

        if (SBJB2TEMatchState.MATCH_FINISHED.Equals(GlobalManager.Instance.CurrentMatch.MatchState))
        {
            UpdateMatchFinishedState();
            // A finished match only waits for the championship result; turn logic, timers and
            // polling stop.
            return; // Game Over. Dont update anything else
        }

        // A Return key press that opens the chat uses up the whole frame.
        if (CheckForceChat())
        {
            return;
        }
        
        if (!this.IsGameLogicRunning)
        {
            this.ShowHideYourBet(false);
            this.ShowHideButtons(false);
            return;
        }

        if (GlobalManager.isLoaded && GlobalManager.Instance.IsEditorOrVersionBeta)
        {
            UpdateDebug();
        }

        // The buttons and status are refreshed before the timers and settling, and the online poll
        // runs last.
        UpdateCurrentPlayer();
        UpdateMatchState();
        SendServerUpdateMatchNotification();

        // The chat grace period only counts down on frames that reach this point, since the
        // earlier returns skip it.
        if (m_fChatWindowCloseSafeTime > 0)
        {
            m_fChatWindowCloseSafeTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// The turn countdown runs only while betting or playing. The dealer phase settles the round
    /// once through CheckWinPushLose, and the clamp keeps the timer within 0..PLAYER_TURN_TIME.
    /// </summary>
    private void UpdateMatchState()
    {
        switch (GlobalManager.Instance.CurrentMatch.MatchState)
        {
            case SBJB2TEMatchState.WAITING_BETS:
            case SBJB2TEMatchState.PLAYING:
                m_fCurrentPlayerTurnTimer -= Time.deltaTime;
            break;

            case SBJB2TEMatchState.SHOWING_DEALER_CARDS:
                if (!WasCheckedResultRound)
                {
                    CheckWinPushLose();
                }             
            break;

            case SBJB2TEMatchState.MATCH_FINISHED:
            break;
        }

        m_fCurrentPlayerTurnTimer = Mathf.Clamp(m_fCurrentPlayerTurnTimer, 0.0f, PLAYER_TURN_TIME);
    }

    /// <summary>
    /// Only World Championship matches are handled here, and only once: when RankedWinnerId is set,
    /// that player gets the win and every other player the loss. Until the id arrives the flag
    /// stays false, so the check repeats every frame.
    /// </summary>
    private void UpdateMatchFinishedState()
    {
        
        if (GlobalManager.Instance.CurrentMatch.MatchState.Equals(SBJB2TEMatchState.MATCH_FINISHED))
        {
            if (SBJB2TEMatchType.WORLD_CHAMPIONSHIP.Equals(GlobalManager.Instance.CurrentMatch.MatchType) && !WasCheckedResultMatch)
            {
                if (!string.IsNullOrEmpty(GlobalManager.Instance.CurrentMatch.RankedWinnerId))
                {
                    foreach(Player player in GlobalManager.Instance.CurrentMatch.GetPlayers()) {
                        if (GlobalManager.Instance.CurrentMatch.RankedWinnerId.Equals(player.ID))
                        {
                            OnPlayerWinMatch(player); // Local player win
                        }
                        else
                        {
                            OnPlayerLostMatch(player); // Opponents lost
                        }
                    }
                    WasCheckedResultMatch = true;
                }
            }
        }
        
    }

    /// <summary>
    /// Return opens the chat when it is closed and no chat send is pending. It reports true even
    /// when OnChatButton ignores the call because the chat button is hidden, so that frame's turn
    /// logic is still skipped.
    /// </summary>
    private bool CheckForceChat()
    {
        if (!UIChatWindow.activeSelf && Input.GetKeyDown(KeyCode.Return) && !GlobalManager.Instance.CurrentMatch.IsOnlineChatSendPending)
        {
            OnChatButton();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Online only, after the first state change: the elapsed time is compared each frame with 15
    /// seconds plus a new random 0 to 2, so a notification goes out once the accumulated time
    /// passes a point between 15 and 17 seconds, and the count restarts.
    /// </summary>
    private void SendServerUpdateMatchNotification()
    {
        if (GlobalManager.Instance.CurrentMatch.IsOnline && m_bDoUpdateTimer)
        {
            m_fUpdateTimer += Time.deltaTime;

            if (m_fUpdateTimer >= FORCE_UPDATE_TIME + Random.Range(0.0f, 2.0f))
            {
                GlobalManager.Instance.CurrentMatch.SendServerUpdateNotification();
                m_fUpdateTimer = 0;
            }
        }
    }

    /// <summary>
    /// Debug shortcuts: leave the match, force a server poll, force an offline win or loss for the
    /// local player, replay the rounds-left banner, or toggle the leaderboards.
    /// </summary>
    void UpdateDebug()
    {
        if (DebugMatchExitKeyCode != KeyCode.None && Input.GetKeyDown(DebugMatchExitKeyCode))
        {
            GlobalManager.Instance.CurrentMatch.Exit(false);
        }

        if (DebugSendServerUpdateNotificationKeyCode != KeyCode.None && Input.GetKeyDown(DebugSendServerUpdateNotificationKeyCode))
        {
            GlobalManager.Instance.CurrentMatch.SendServerUpdateNotification();
        }

        if (!GlobalManager.Instance.CurrentMatch.IsOnline)
        {
            if (DebugOfflineMatchLostKeyCode != KeyCode.None && Input.GetKeyDown(DebugOfflineMatchLostKeyCode))
            {
                OnPlayerLostMatch(GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID));
            }

            if (DebugOfflineMatchWinKeyCode != KeyCode.None && Input.GetKeyDown(DebugOfflineMatchWinKeyCode))
            {
                OnPlayerWinMatch(GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID));
            }
        }

        if (DebugOverlayNotificationKeyCode != KeyCode.None && Input.GetKeyDown(DebugOverlayNotificationKeyCode))
        {
            // Rounds left is RoundMax minus the current round, or 0 without a match; for example,
            // 10 minus 8 shows 2.
            int roundsLeft = GlobalManager.Instance.CurrentMatch != null ? GlobalManager.Instance.RoundMax - GlobalManager.Instance.CurrentMatch.NumRound : 0;
            if (TweenManager.isLoaded)
            {
                TweenManager.Instance.PlayLateralDisplayAnimation(RoundLeftDisplay, roundsLeft);
            }     
        }

        if (DebugLeaderboardsKeyCode != KeyCode.None && Input.GetKeyDown(DebugLeaderboardsKeyCode))
        {
            LeaderboardsWindow.SetActive( !LeaderboardsWindow.activeInHierarchy);
        }
    }

    /// <summary>
    /// Gives one player the match win; repeat calls for a player who has already won do nothing.
    /// Every winner triggers a WIN notification, while leaderboards, the EndMatch event, story
    /// progress and achievements apply only when the winner is the local player.
    /// </summary>
    public void OnPlayerWinMatch(Player player)
    {

        if(player == null || player.MatchResult == SBJB2TEResultState.WINNER)
        {
            return;
        }

        // Partida de Campeonatos en red ganada
        player.MatchResult = SBJB2TEResultState.WINNER;
        
        // The trailing 0 is the amount field of the notification: a match win reports no coin
        // amount.
        SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.WIN, player.ID, 0);

        Player localPlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);
        if(localPlayer == null)
        {
            Debug.LogError("<b>[ArenaManager][OnPlayerWinMatch]</b> myPlayer is null!");
            return;
        }

        if (GlobalManager.isLoaded && GamersNetworkManager.isLoaded)
        {
            // Leaderboards
            if (!GlobalManager.Instance.IsWarmUpEnabled && player.ID.Equals(localPlayer.ID)) {
                switch (GlobalManager.Instance.CurrentMatch.MatchType)
                {
                    case SBJB2TEMatchType.WORLD_CHAMPIONSHIP:
                        GamersNetworkManager.Instance.CurrentLeaderboards.ReportScore(SBJB2TELeaderboards.WINS_LEADERBOARD, GlobalManager.Instance.MyUserCharacter);
                    break;
                }
            }
        }

        if (player.ID.Equals(localPlayer.ID))
        {
            UIMenuButtons.SetActive(false);
            // EndMatch goes through the events manager; this class subscribes to it in Start, so
            // OnEndMatch then plays the end-of-match animation.
            SBJB2TEEventsManager.Send(GameEvent.EndMatch);

            // Set Current Opponent Completed
            if(GlobalManager.isLoaded && GlobalManager.Instance.SavedGameData != null)
            {
                GlobalManager.Instance.SavedGameData.OnCurrentOpponentCompleted();
            }

            // Achievements
            GlobalManager.Instance.SavedGameData.AchievementsProgress.IncreaseNumberOfWonMatches();
            // The won-match counter goes up first so that the check that follows sees the updated
            // total.
            GlobalManager.Instance.SavedGameData.AchievementsProgress.CheckProGamer(GlobalManager.Instance.SavedGameData.AchievementsProgress.NumberOfWonMatches);
            // The perfect-match check runs only when the local hand is a blackjack at the moment
            // of winning, and receives the round number.
            if (localPlayer.HasBlackjack())
            {
                GlobalManager.Instance.SavedGameData.AchievementsProgress.CheckPerfect(GlobalManager.Instance.CurrentMatch.NumRound);
            }

            // Check if StoryMode
            if (SBJB2TEMatchType.SINGLE_PLAYER.Equals(GlobalManager.Instance.CurrentMatch.MatchType)) {
                // In story mode, the previous opponent combined with the player's chosen character
                // decides which achievement checks run and whether another character is unlocked.
                switch (GlobalManager.Instance.SavedGameData.GetPreviousSinglePlayerOpponent())
                {
                    case SBJB2TECharacters.TONY:
                        GlobalManager.Instance.SavedGameData.AchievementsProgress.CheckTonysNightmare(GlobalManager.Instance.SavedGameData.AchievementsProgress.NumberOfStraightWonRoundsInCurrentMatch, GlobalManager.Instance.CurrentMatch.NumRound);
                        if (SBJB2TECharacters.MARK.Equals(GlobalManager.Instance.MyUserCharacter))
                        {
                            GlobalManager.Instance.SavedGameData.UnlockCharacter(SBJB2TECharacters.PAULO);
                            GlobalManager.Instance.SavedGameData.AchievementsProgress.CheckDanielReturns();
                        }
                        break;
                    case SBJB2TECharacters.MARK:
                        if (SBJB2TECharacters.KAMI.Equals(GlobalManager.Instance.MyUserCharacter))
                        {
                            GlobalManager.Instance.SavedGameData.AchievementsProgress.CheckKamikosRevenge(GlobalManager.Instance.SavedGameData.AchievementsProgress.NumberOfStraightWonRoundsInCurrentMatch, GlobalManager.Instance.CurrentMatch.NumRound);
                        }
                        break;
                    case SBJB2TECharacters.ANDRE:
                        if (SBJB2TECharacters.LUKE.Equals(GlobalManager.Instance.MyUserCharacter))
                        {
                            GlobalManager.Instance.SavedGameData.AchievementsProgress.CheckBrotherhood(GlobalManager.Instance.CurrentMatch.NumRound, GlobalManager.Instance.RoundMax);
                        }
                        break;
                    case SBJB2TECharacters.LUKE:
                        if (SBJB2TECharacters.ANDRE.Equals(GlobalManager.Instance.MyUserCharacter))
                        {
                            GlobalManager.Instance.SavedGameData.AchievementsProgress.CheckBrotherhood(GlobalManager.Instance.CurrentMatch.NumRound, GlobalManager.Instance.RoundMax);
                        }
                        break;
                    default:
                    break;
                }
                
            }
        }
    }

    /// <summary>
    /// Gives one player the match loss; repeat calls for a player who has already lost do nothing.
    /// Online, players not taking part in the current round are skipped. The loss notification and,
    /// for the local player in World Championship outside warm-up, the defeats leaderboard follow.
    /// </summary>
    public void OnPlayerLostMatch(Player player)
    {
        // Patch texas player
        if(player.MatchResult == SBJB2TEResultState.LOSER)
        {
            return;
        }

        if (GlobalManager.Instance.CurrentMatch.IsOnline && !GlobalManager.Instance.CurrentMatch.IsPlayerIDPlayingRound(player.ID))
        {
            return;
        }

        // Player lost Championships match
        player.MatchResult = SBJB2TEResultState.LOSER;

        SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.LOSE, player.ID, 0);

        Player localPlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);

        // Leaderboards
        if (GlobalManager.isLoaded && GamersNetworkManager.isLoaded)
        {
            if (!GlobalManager.Instance.IsWarmUpEnabled && player.ID.Equals(localPlayer.ID))
            {
                switch (GlobalManager.Instance.CurrentMatch.MatchType)
                {
                    case SBJB2TEMatchType.WORLD_CHAMPIONSHIP:
                        GamersNetworkManager.Instance.CurrentLeaderboards.ReportScore(SBJB2TELeaderboards.DEFEATS_LEADERBOARD, GlobalManager.Instance.MyUserCharacter);
                    break;
                }
            }
        }

        // Spin wheel or reload coins for SimplyBJ Mode
        if (GlobalManager.Instance != null && GlobalManager.Instance.CurrentMatch != null)
        {
            // In SIMPLY_BLACKJACK mode the method stops here whichever player was passed: the
            // local player is sat at -1 and the spin wheel opens, so no EndMatch event is sent.
            if (SBJB2TEMatchType.SIMPLY_BLACKJACK.Equals(GlobalManager.Instance.CurrentMatch.MatchType)) {

                localPlayer.SitOnTable(-1);
                SpinWheelWindow.SetActive(true);
                return;
            }
        }


        // In other modes only the local player's loss hides the menu buttons and ends the match.
        if (player.ID.Equals(localPlayer.ID))
        {
            UIMenuButtons.SetActive(false);
            SBJB2TEEventsManager.Send(GameEvent.EndMatch);
        }
    }

    /// <summary>
    /// Location picks a music track, a resource folder and a file stem, and sets the animated-layer
    /// timings. Stage assets are then loaded by naming convention; for France that is
    /// Stages/france/table_france, background_france, sprite_france, sprite_france_2 and so on,
    /// plus the frame folder "animated". An unknown location falls back to the Las Vegas set.
    /// </summary>
    private void SetupStage()
    {
        if (GlobalManager.Instance != null && GlobalManager.Instance.CurrentMatch != null)
        {
            SBJB2TECountry location = GlobalManager.Instance.CurrentMatch.Location;
            string strMusic = string.Empty;
            string strResourceFolder = string.Empty;
            string strResourceTexture = string.Empty;

            // Timings from a previous stage are cleared before the new location adds its own.
            AnimatedLayer.Reset();

            switch (location)
            {
                case SBJB2TECountry.USA_HAWAII:
                    strMusic = "SBJB2TE_Hawaii_theme";
                    strResourceFolder = "usa/usa_hawaii";
                    strResourceTexture = "hawaii";

                    // Times are frame counts divided by AnimatedLayer.TimmingFPS, giving seconds
                    // per frame; here 18 background frames hold 4 counts each, and two blinking
                    // sprites alternate on and off at 12 and 3 counts.
                    AnimatedLayer.SetAnimatedBackgroundTimming(0, new float[18] { 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS}, 0.0f);
                    AnimatedLayer.SetBlinkingTimming(0, 12.0f / AnimatedLayer.TimmingFPS, 12.0f / AnimatedLayer.TimmingFPS, 0.0f);
                    AnimatedLayer.SetBlinkingTimming(1, 3.0f / AnimatedLayer.TimmingFPS, 3.0f / AnimatedLayer.TimmingFPS, 0.0f);

                    break;

                case SBJB2TECountry.USA_WASHINGTON:
                    strMusic = "SBJB2TE_NewYork_theme";
                    strResourceFolder = "usa/usa_newyork";
                    strResourceTexture = "new_york";
                    // The last of the four frames is given in plain seconds, so it holds for one
                    // second instead of a number of counts.
                    AnimatedLayer.SetAnimatedBackgroundTimming(0, new float[4] { 6.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS, 12.0f / AnimatedLayer.TimmingFPS, 1.0f }, 0.0f);
                    break;

                case SBJB2TECountry.FRANCE:
                    strMusic = "SBJB2TE_France_theme";
                    strResourceFolder = "france";
                    strResourceTexture = "france";

                    AnimatedLayer.SetBlinkingTimming(0, 20.0f / AnimatedLayer.TimmingFPS, 20.0f / AnimatedLayer.TimmingFPS, 0.0f);
                    break;

                case SBJB2TECountry.JAPAN:
                    strMusic = "SBJB2TE_Japan_theme";
                    strResourceFolder = "japan";
                    strResourceTexture = "japan";

                    // Mixed units again: the first frame lasts 10 counts and the second a fixed 5
                    // seconds.
                    AnimatedLayer.SetAnimatedBackgroundTimming(0, new float[2] { 10.0f / AnimatedLayer.TimmingFPS, 5.0f }, 0.0f);
                    AnimatedLayer.SetBlinkingTimming(0, 18.0f / AnimatedLayer.TimmingFPS, 18.0f / AnimatedLayer.TimmingFPS, 0.0f);
                    break;

                case SBJB2TECountry.SPAIN:
                    strMusic = "SBJB2TE_Spain_theme";
                    strResourceFolder = "spain";
                    strResourceTexture = "spain";
                    AnimatedLayer.SetAnimatedBackgroundTimming(0, new float[20] { 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS }, 0.0f);
                    break;

                case SBJB2TECountry.SOUTH_AFRICA:
                    strMusic = "SBJB2TE_Africa_theme";
                    strResourceFolder = "south_africa";
                    strResourceTexture = "south_africa";

                    AnimatedLayer.SetBlinkingTimming(0, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 0.0f);
                    break;

                case SBJB2TECountry.COLOMBIA:
                    strMusic = "SBJB2TE_Colombia_theme";
                    strResourceFolder = "colombia";
                    strResourceTexture = "colombia";
                    AnimatedLayer.SetAnimatedBackgroundTimming(0, new float[8] { 24.0f / AnimatedLayer.TimmingFPS, 24.0f / AnimatedLayer.TimmingFPS, 24.0f / AnimatedLayer.TimmingFPS, 24.0f / AnimatedLayer.TimmingFPS, 24.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS, 8.0f / AnimatedLayer.TimmingFPS }, 0.0f);
                    break;

                case SBJB2TECountry.GERMANY:
                    strMusic = "SBJB2TE_Alemania_theme";
                    strResourceFolder = "germany";
                    strResourceTexture = "germany";
                    AnimatedLayer.SetAnimatedBackgroundTimming(0, new float[8] { 10.0f / AnimatedLayer.TimmingFPS, 10.0f / AnimatedLayer.TimmingFPS, 10.0f / AnimatedLayer.TimmingFPS, 10.0f / AnimatedLayer.TimmingFPS, 10.0f / AnimatedLayer.TimmingFPS, 10.0f / AnimatedLayer.TimmingFPS, 10.0f / AnimatedLayer.TimmingFPS, 24.0f / AnimatedLayer.TimmingFPS }, 0.0f);
                    // The blinking sprite stays visible for 12 counts and hidden for 24, so it is
                    // off twice as long as it is on.
                    AnimatedLayer.SetBlinkingTimming(0, 12.0f / AnimatedLayer.TimmingFPS, 24.0f / AnimatedLayer.TimmingFPS, 0.0f);
                    break;

                case SBJB2TECountry.ALBANIA:
                    strMusic = "SBJB2TE_Albania_theme";
                    strResourceFolder = "albania";
                    strResourceTexture = "albania";
                    AnimatedLayer.SetAnimatedBackgroundTimming(0, new float[3] { 7.0f / AnimatedLayer.TimmingFPS, 7.0f / AnimatedLayer.TimmingFPS, 15.0f / AnimatedLayer.TimmingFPS }, 0.0f);
                    // Blink times given directly in seconds: 1.5 visible, 5 hidden.
                    AnimatedLayer.SetBlinkingTimming(0, 1.5f, 5.0f, 0.0f);
                    break;

                case SBJB2TECountry.AUSTRALIA:
                    strMusic = "SBJB2TE_Australia_theme";
                    strResourceFolder = "australia";
                    strResourceTexture = "australia";
                    // Each of the 38 frames holds for exactly one second.
                    AnimatedLayer.SetAnimatedBackgroundTimming(0, new float[38] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                                                                                  1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                                                                                  1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
                                                                                  1, 1, 1, 1, 1, 1, 1, 1 }, 0.0f);
                    break;

                case SBJB2TECountry.CHINA:
                    strMusic = "SBJB2TE_China_theme";
                    strResourceFolder = "china";
                    strResourceTexture = "china";

                    AnimatedLayer.SetAnimatedBackgroundTimming(0, new float[34] { 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS,
                                                                                  6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS,
                                                                                  6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS,
                                                                                  6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS, 6.0f / AnimatedLayer.TimmingFPS }, 0.0f);
                    // A second background slot; its frames load from the folder "animated_02".
                    AnimatedLayer.SetAnimatedBackgroundTimming(1, new float[10] { 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS, 4.0f / AnimatedLayer.TimmingFPS }, 0.0f);
                    AnimatedLayer.SetBlinkingTimming(0, 18.0f / AnimatedLayer.TimmingFPS, 18.0f / AnimatedLayer.TimmingFPS, 0.0f);
                    break;

                default:
                    strMusic = "SBJB2TE_LasVegas_theme";
                    strResourceFolder = "usa/usa_lasvegas";
                    strResourceTexture = "las_vegas";

                    AnimatedLayer.SetBlinkingTimming(0, 1.0f, 1.0f, 0.0f);
                    break;
            }

            // Resources.Load returns null when an asset is not found at the built path, so the
            // folder and file names above must match the Resources layout exactly.
            SoundManager.Instance.PlayMusic(m_ArenaManagerSoundSource, Resources.Load<AudioClip>("Music/" + strMusic));
            ArenaTable.sprite = Resources.Load<Sprite>("Stages/" + strResourceFolder + "/table_" + strResourceTexture );
            AnimatedLayer.Background.sprite = Resources.Load<Sprite>("Stages/" + strResourceFolder + "/background_" + strResourceTexture);

            if (AnimatedLayer.GetAnimatedSpriteCount() > 0)
            {
                for (int i = 0; i < AnimatedLayer.GetAnimatedSpriteCount(); i++)
                {
                    // The first blinking sprite has no suffix and later ones add their 1-based
                    // number: slot 0 is sprite_<stem>, slot 1 is sprite_<stem>_2.
                    AnimatedLayer.SetBlinkingSprite(i, Resources.Load<Sprite>("Stages/" + strResourceFolder + "/sprite_" + strResourceTexture + (i == 0 ? string.Empty : ("_" + (i + 1)))));
                }
            }

            if(AnimatedLayer.GetAnimatedBackgroundCount() > 0)
            {
                for(int i = 0; i < AnimatedLayer.GetAnimatedBackgroundCount(); i++)
                {
                    // Resources.LoadAll gets every sprite in the folder; slot 0 uses "animated"
                    // and slot 1 uses "animated_02".
                    AnimatedLayer.SetAnimatedBackgroundFrames(i, Resources.LoadAll<Sprite>("Stages/" + strResourceFolder + "/animated" + (i == 0 ? string.Empty : ("_0" + (i+1)))));
                }
            }
        }
        else
        {
            Debug.LogError("<b>[ArenaManager][SetupStage] ERROR! Match not initialized!");
        }
    }

    /// <summary>
    /// Keeps the color and only switches alpha between 1 and 0.5 to mark a control as available or
    /// not.
    /// </summary>
    private void RefreshUIComponentAvailability(MaskableGraphic uiComponent, bool isInteractable)
    {
        Color currentColor = uiComponent.color;
        uiComponent.color = (isInteractable) ? new Color(currentColor.r, currentColor.g, currentColor.b, 1.0f) : new Color(currentColor.r, currentColor.g, currentColor.b, 0.5f);
    }

    /// <summary>
    /// Shows or hides the bet panel. On the local turn it also works out which chips, All-In and
    /// Reset can be used from the coins left after the current bet, and updates pad focus. On
    /// another player's turn it only toggles the chips.
    /// </summary>
    public void ShowHideYourBet(bool _bVisible)
    {
        bool bIsAlreadyVisible = YourBetGO.activeSelf;
        // Only when the panel goes from hidden to shown: an empty bet hides Accept and Reset, and
        // the coin stacks are rebuilt from m_iYourBet.
        if (!bIsAlreadyVisible && _bVisible)
        {
            if (m_iYourBet == 0)
            {
                AcceptBetGO.SetActive(false);
                ResetBetGO.SetActive(false);
            }

            RefreshCoinsInYourBet();
        }

        YourBetGO.SetActive(_bVisible);

        if (!GlobalManager.Instance.IsPlayerTurn())
        {
            Coin50.SetActive(_bVisible);
            Coin100.SetActive(_bVisible);
            Coin200.SetActive(_bVisible);
            Coin500.SetActive(_bVisible);
            Coin1000.SetActive(_bVisible);
        }
        else
        {
            // Bet controls accept input only while no online request is pending and game logic is
            // running.
            bool bInteractable = !GlobalManager.Instance.CurrentMatch.IsOnlinePetitionPending && this.IsGameLogicRunning;

            RefreshUIComponentAvailability(AcceptBetGO.GetComponent<Image>(), bInteractable);
            AcceptBetGO.GetComponent<Button>().interactable = bInteractable;

            if (m_iYourBet == MinimumBet)
            {
                ResetBetGO.SetActive(false);
            }
            else
            {
                RefreshUIComponentAvailability(ResetBetGO.GetComponent<Image>(), bInteractable);
                ResetBetGO.GetComponent<Button>().interactable = bInteractable;
            }

            RefreshUIComponentAvailability(AllInGO.GetComponent<Image>(), bInteractable);
            RefreshUIComponentAvailability(AllInGO.GetComponentInChildren<Text>(true), bInteractable);
            AllInGO.GetComponent<Button>().interactable = bInteractable;

            Coin50.GetComponentInChildren<Button>(true).interactable = bInteractable;
            Coin100.GetComponentInChildren<Button>(true).interactable = bInteractable;
            Coin200.GetComponentInChildren<Button>(true).interactable = bInteractable;
            Coin500.GetComponentInChildren<Button>(true).interactable = bInteractable;
            Coin1000.GetComponentInChildren<Button>(true).interactable = bInteractable;

            if (!GlobalManager.Instance.CurrentMatch.IsOnlinePetitionPending)
            {
                Player playerLocal = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);
                if (playerLocal != null && playerLocal.Coins > 0)
                {
                    // Coins left after the bet decide what stays visible. Example: 1200 coins with
                    // 300 bet leaves 900, so All-In and the 50, 100, 200 and 500 chips show while
                    // the 1000 chip hides; with nothing left, All-In hides too.
                    int iRemainingCoins = playerLocal.Coins - m_iYourBet;

                    if (iRemainingCoins > 0)
                    {
                        AllInGO.SetActive(true);
                    }
                    else if (AllInGO.activeSelf)
                    {
                        // When All-In disappears, focus moves to Accept so the pad still has a
                        // selected button.
                        AllInGO.SetActive(false);
                        AcceptBetGO.GetComponent<Button>().Select();
                    }

                    if (iRemainingCoins >= 50)
                    {
                        Coin50.SetActive(_bVisible);
                    }
                    else
                    {
                        Coin50.SetActive(false);
                    }

                    if (iRemainingCoins >= 100)
                    {
                        Coin100.SetActive(_bVisible);
                    }
                    else
                    {
                        Coin100.SetActive(false);
                    }
                    if (iRemainingCoins >= 200)
                    {
                        Coin200.SetActive(_bVisible);
                    }
                    else
                    {
                        Coin200.SetActive(false);
                    }

                    if (iRemainingCoins >= 500)
                    {
                        Coin500.SetActive(_bVisible);
                    }
                    else
                    {
                        Coin500.SetActive(false);
                    }

                    if (iRemainingCoins >= 1000)
                    {
                        Coin1000.SetActive(_bVisible);
                    }
                    else
                    {
                        Coin1000.SetActive(false);
                    }

                    // Focus goes to the 50 chip once after each reset; the flag is cleared even
                    // when that chip is hidden, so focus is not taken again on later frames.
                    if(m_bSelectFirstBetCoin && _bVisible)
                    {
                        // Select la primera moneda disponible
                        if(Coin50 != null && Coin50.activeSelf)
                        {
                            Coin50.GetComponentInChildren<Button>().Select();
                        }
                        m_bSelectFirstBetCoin = false;
                    }


                    // Fix not working button focus
                    FixYourBetButtonsFocus();
                }
            }
        }
    }

    /// <summary>
    /// Rewires pad navigation around buttons that may be hidden: Accept and Reset point to All-In
    /// when it is visible, otherwise to each other. The 50 and 100 chips point up to Reset or
    /// Accept once a bet exists, otherwise to All-In.
    /// </summary>
    public void FixYourBetButtonsFocus()
    {
        Navigation UpdatableNavigation;
        // Your bet - AcceptBetButton nav
        UpdatableNavigation = AcceptBetGO.GetComponent<Button>().navigation;
        // Navigation is a struct, so each change is made on a copy and assigned back to the
        // button.
        UpdatableNavigation.selectOnLeft = AllInGO.activeSelf ? AllInGO.GetComponent<Button>() : ResetBetGO.GetComponent<Button>();
        AcceptBetGO.GetComponent<Button>().navigation = UpdatableNavigation;

        // Your bet - ResetBetButton nav
        UpdatableNavigation = ResetBetGO.GetComponent<Button>().navigation;
        UpdatableNavigation.selectOnRight = AllInGO.activeSelf ? AllInGO.GetComponent<Button>() : AcceptBetGO.GetComponent<Button>();
        ResetBetGO.GetComponent<Button>().navigation = UpdatableNavigation;

        if (Coin50.activeSelf)
        {
            UpdatableNavigation = Coin50.GetComponentInChildren<Button>().navigation;
            UpdatableNavigation.selectOnUp = m_iYourBet > 0 ? ResetBetGO.GetComponent<Button>() : AllInGO.GetComponent<Button>();
            Coin50.GetComponentInChildren<Button>().navigation = UpdatableNavigation;
        }

        if (Coin100.activeSelf)
        {
            UpdatableNavigation = Coin100.GetComponentInChildren<Button>().navigation;
            UpdatableNavigation.selectOnUp = m_iYourBet > 0 ? AcceptBetGO.GetComponent<Button>() : AllInGO.GetComponent<Button>();
            Coin100.GetComponentInChildren<Button>().navigation = UpdatableNavigation;
        }
    }

    /// <summary>
    /// On the local turn, with a pending request, the buttons stay in place but stop accepting
    /// input. Otherwise, when visible and the player has coins, the insurance overlay, the split
    /// overlay, or Double plus Stand and Hit are shown. Any other case hides them all. Another
    /// player's turn hides everything.
    /// </summary>
    public void ShowHideButtons(bool _bVisible)
    {
        if (!GlobalManager.Instance.IsPlayerTurn())
        {
            StandButtonGO.SetActive(false);
            HitButtonGO.SetActive(false);
            DoubleButtonGO.SetActive(false);
            SplitOverlayGO.SetActive(false);
            InsuranceOverlayGO.SetActive(false);
        }
        else
        {
            StandButtonGO.GetComponent<Button>().interactable = !GlobalManager.Instance.CurrentMatch.IsOnlinePetitionPending;
            HitButtonGO.GetComponent<Button>().interactable = !GlobalManager.Instance.CurrentMatch.IsOnlinePetitionPending;
            DoubleButtonGO.GetComponent<Button>().interactable = !GlobalManager.Instance.CurrentMatch.IsOnlinePetitionPending;

            if (!GlobalManager.Instance.CurrentMatch.IsOnlinePetitionPending)
            {
                Player playerLocal = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);
                if (_bVisible && playerLocal.Coins > 0)
                {
                    // Insurance, split and Double are decided only when the coins cover twice the
                    // bet; for example, 150 coins against a bet of 100 skips this block and shows
                    // only Stand and Hit.
                    if (playerLocal.Coins >= (playerLocal.Bet * 2))
                    {
                        /////////////////////
                        // INSURANCE & SPLIT
                        /////////////////////

                        // Insurance overlay must be prioritized
                        if (!WasInsuranceRejected && playerLocal.IsMainHandActive && playerLocal.TotalCardsInMainHand == 2 && 
                            GlobalManager.Instance.CurrentMatch.DealerCards.Count == 2  && GlobalManager.Instance.CurrentMatch.DealerCards[0].Type == SBJB2TECardType.ACE)
                        {
                            InsuranceOverlayGO.SetActive(true);
                            return;
                        }
                        else
                        {
                            InsuranceOverlayGO.SetActive(false);
                            
                            // If doesnt applies for insurance, we display Split
                            if (!WasSplitRejected && playerLocal.TotalCardsInMainHand > 0 && playerLocal.TotalCardsInSplittedHand == 0)
                            {
                                // A split is offered only for a two-card main hand whose cards
                                // share the same type, such as two Kings; a 10 and a Jack have
                                // different types and do not qualify.
                                Card cardA = playerLocal.GetCard(0, true);
                                Card cardB = null;

                                if (playerLocal.IsMainHandActive && playerLocal.TotalCardsInMainHand == 2)
                                {
                                    cardB = playerLocal.GetCard(1, true);
                                }

                                if (cardB != null && cardA.Type == cardB.Type)
                                {
                                    SplitOverlayGO.SetActive(true);
                                    return;
                                }
                                else
                                {
                                    // Double is available only while there is no split hand.
                                    DoubleButtonGO.SetActive(playerLocal.TotalCardsInSplittedHand > 0? false : true);
                                }
                            }
                            else
                            {
                                SplitOverlayGO.SetActive(false);
                                DoubleButtonGO.SetActive(playerLocal.TotalCardsInSplittedHand > 0 ? false : true);
                            }
                        }
                    }

                    StandButtonGO.SetActive(true);
                    HitButtonGO.SetActive(true);
                }
                else
                {
                    StandButtonGO.SetActive(false);
                    HitButtonGO.SetActive(false);
                    DoubleButtonGO.SetActive(false);
                    SplitOverlayGO.SetActive(false);
                    InsuranceOverlayGO.SetActive(false);
                }
            }
        }

        // The split button itself is always hidden, because splits are offered through the
        // overlay; the early returns above skip this line.
        SplitButtonGO.SetActive(false);
    }

    /// <summary>
    /// Every button handler checks the chat state first, and then its own button or overlay
    /// visibility, so pad presses that reach a hidden control do nothing.
    /// </summary>
    public void OnStandButton()
    {
        if (IsChatWindowOpened) { return; }

        if (!StandButtonGO.activeSelf) { return; }
        SoundManager.Instance.PlaySound(m_ArenaManagerSoundSource, ResourcesManager.Instance.GetAudio("SFX_Stand_Button"));
        Debug.Log("<b>[ArenaManager]</b> OnStandButton");

        // The button actions pass 0 as their argument, while the forced stand in CheckForceBJOr21
        // passes PlayerTurnIndex.
        GlobalManager.Instance.CurrentMatch.Stand(0);
    }

    public void OnHitButton()
    {
        if (IsChatWindowOpened) { return; }

        if (!HitButtonGO.activeSelf) { return; }
        SoundManager.Instance.PlaySound(m_ArenaManagerSoundSource, ResourcesManager.Instance.GetAudio("SFX_Hit_Button"));

        Debug.Log("<b>[ArenaManager]</b> OnHitButton");
        GlobalManager.Instance.CurrentMatch.Hit(0);
    }

    public void OnDoubleButton()
    {
        if (IsChatWindowOpened) { return; }

        if (!DoubleButtonGO.activeSelf) { return; }
        Debug.Log("<b>[ArenaManager]</b> OnDoubleButton");

        // The local bet record doubles along with the request, so the bet panel and its checks use
        // the doubled amount.
        m_iYourBet *= 2;
        SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.DOUBLE_DOWN, GlobalManager.Instance.MyID);
        GlobalManager.Instance.CurrentMatch.Double(0);
    }

    public void OnSplitButton()
    {
        if (IsChatWindowOpened) { return; }

        if (!SplitOverlayGO.activeSelf) { return; }
        SoundManager.Instance.PlaySound(m_ArenaManagerSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button"));

        Debug.Log("<b>[ArenaManager]</b> OnSplitButton");
        GlobalManager.Instance.CurrentMatch.Split(0);
    }

    /// <summary>
    /// Declining only sets the flag; the next ShowHideButtons pass stops offering the split and
    /// shows Double instead.
    /// </summary>
    public void OnCancelSplitButton()
    {
        if (IsChatWindowOpened) { return; }

        SoundManager.Instance.PlaySound(m_ArenaManagerSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button"));

        Debug.Log("<b>[ArenaManager]</b> OnCancelSplitButton");
        WasSplitRejected = true;
    }

    /// <summary>
    /// Accepting insurance does not hide the overlay or set a flag here; it only sends the request
    /// to the match.
    /// </summary>
    public void OnInsuranceButton()
    {
        if (IsChatWindowOpened) { return; }

        SoundManager.Instance.PlaySound(m_ArenaManagerSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button"));

        Debug.Log("<b>[ArenaManager]</b> OnInsuranceButton");
        GlobalManager.Instance.CurrentMatch.Insurance(0);
    }

    /// <summary>
    /// Declining notifies the match and sets the flag that keeps the insurance overlay away for the
    /// rest of the round.
    /// </summary>
    public void OnCancelInsuranceButton()
    {
        if (IsChatWindowOpened) { return; }

        SoundManager.Instance.PlaySound(m_ArenaManagerSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button"));

        Debug.Log("<b>[ArenaManager]</b> OnCancelInsuranceButton");
        GlobalManager.Instance.CurrentMatch.RejectInsurance();
        WasInsuranceRejected = true;
    }

    /// <summary>
    /// The chip value becomes an enum name, so 50 becomes C50; System.Enum.Parse throws for a value
    /// with no matching name. A clone of that coin then flies to its stack, and when the flight
    /// finishes OnFinishedAnimatedCoin destroys it and redraws the stacks. The bet grows at once.
    /// </summary>
    public void OnCoinButton(int _iValue)
    {
        if (IsChatWindowOpened) { return; }

        // The integer overload of Random.Range excludes its upper bound, so one of SFX_Set_Coin_1
        // to SFX_Set_Coin_3 plays.
        int SoundId = Random.Range(1, 4);
        SoundManager.Instance.PlaySound(m_ArenaManagerSoundSource, ResourcesManager.Instance.GetAudio("SFX_Set_Coin_" + SoundId));

        Debug.Log("<b>[ArenaManager]</b> OnCoinButton - Value:" + _iValue);

        SBJB2TECoinType eCoinType = (SBJB2TECoinType)System.Enum.Parse(typeof(SBJB2TECoinType), ("C" + _iValue));
        if (System.Enum.IsDefined(typeof(SBJB2TECoinType), eCoinType))
        {
            // The enum's numeric value indexes the prefab and its stack target, so the enum order
            // must match the AnimatedCoins and AnimatedCoinReferences arrays.
            GameObject gameObjectPrefab = AnimatedCoins[(int)eCoinType];
            GameObject cloneAnimatedCoin = Instantiate(gameObjectPrefab, gameObjectPrefab.transform.position, gameObjectPrefab.transform.rotation) as GameObject;
            cloneAnimatedCoin.transform.SetParent(gameObjectPrefab.transform.parent);
            
            if (TweenManager.isLoaded)
            {
                TweenManager.Instance.PlayBetCoinAnimation(cloneAnimatedCoin, AnimatedCoinReferences[(int)eCoinType], () => { OnFinishedAnimatedCoin(cloneAnimatedCoin); }, 0, 0, -1.0f);
            }
        }

        IncreaseYourBet(_iValue);
    }

    /// <summary>
    /// Returns the bet to the minimum, redraws the stacks and re-arms chip focus; the bet panel
    /// picks up the new value the next time it is refreshed.
    /// </summary>
    private void ResetYourBet()
    {
        m_iYourBet = MinimumBet;
        RefreshCoinsInYourBet();
        m_bSelectFirstBetCoin = true;
    }

    /// <summary>
    /// Adds to the bet and refreshes the panel. If the chip just used has disappeared because the
    /// remaining coins no longer cover it, focus moves to the highest visible chip. Example: 1000
    /// coins, bet 50, press 500: the bet becomes 550, 450 remains, the 500 chip hides, and focus
    /// lands on the 200 chip. The 50 chip is not part of this check.
    /// </summary>
    private void IncreaseYourBet(int _additionalBet)
    {
        m_iYourBet += _additionalBet;
        this.ShowHideYourBet(true);

        Player playerLocal = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);
        if(m_iYourBet <= playerLocal.Coins)
        {
            // On picker Coin button, fix focus and select
            bool bFixFocusBetWasCoin = ((!Coin1000.activeSelf && _additionalBet == 1000) || (!Coin500.activeSelf && _additionalBet == 500) || (!Coin200.activeSelf && _additionalBet == 200) || (!Coin100.activeSelf && _additionalBet == 100));
            if (bFixFocusBetWasCoin)
            {
                // Select first available Bet coin
                foreach(GameObject coin in m_DisplayedBetCoins)
                {
                    if (coin.activeSelf)
                    {
                        coin.GetComponentInChildren<Button>().Select();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Animates one clone for each coin type present in the player's total, then sets the bet to
    /// exactly the player's coins. It starts from zero and clears the stacks first, so the earlier
    /// bet is replaced and not added to.
    /// </summary>
    public void OnAllInButton()
    {
        if (IsChatWindowOpened) { return; }

        SoundManager.Instance.PlaySound(m_ArenaManagerSoundSource, ResourcesManager.Instance.GetAudio("SFX_BetAll_Button"));

        Player playerLocal = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);
        int[] arrayCoins = SBJB2TEUtils.SplitValueInCoinTypes(playerLocal.Coins);

        for (int i = 0; i < arrayCoins.Length; i++)
        {
            if (arrayCoins[i] > 0)
            {
                GameObject gameObjectPrefab = AnimatedCoins[i];
                GameObject cloneAnimatedCoin = Instantiate(gameObjectPrefab, gameObjectPrefab.transform.position, gameObjectPrefab.transform.rotation) as GameObject;
                cloneAnimatedCoin.transform.SetParent(gameObjectPrefab.transform.parent);

                if (TweenManager.isLoaded)
                {
                    TweenManager.Instance.PlayBetCoinAnimation(cloneAnimatedCoin, AnimatedCoinReferences[i], () => { OnFinishedAnimatedCoin(cloneAnimatedCoin); }, 0, 0, -1.0f);
                }
            }
        }

        m_iYourBet = 0;
        CleanDisplayedBetCoins();
        m_bSelectFirstBetCoin = true;
        IncreaseYourBet(playerLocal.Coins);
    }

    /// <summary>
    /// Destroys the stacked coin clones from the last child back to the first, and hides every
    /// count label, before the stacks are redrawn.
    /// </summary>
    private void CleanDisplayedBetCoins()
    {
        for (int j = 0; j < AnimatedCoinReferences.Length; j++)
        {
            for (int i = AnimatedCoinReferences[j].transform.childCount - 1; i >= 0; i--)
            {
                Destroy(AnimatedCoinReferences[j].transform.GetChild(i).gameObject);
            }
        }

        for (int i = 0; i < AnimatedCoinTexts.Length; i++)
        {
            AnimatedCoinTexts[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the stacks from m_iYourBet split into coin types. Each type is stacked vertically
    /// 24 units apart and centered on its target, and more than six coins of one type show as one
    /// coin plus a count. Example: 3 coins start at -24 (positions -24, 0, 24); 4 coins start at
    /// -48 + 12 = -36 (positions -36, -12, 12, 36).
    /// </summary>
    private void RefreshCoinsInYourBet()
    {
        CleanDisplayedBetCoins();
    
        int[] arrayCoins = SBJB2TEUtils.SplitValueInCoinTypes(m_iYourBet);
        Vector3 vCoinScale = new Vector3(0.75f, 0.75f, 0.75f);
        float fCoinDistance = 24.0f;
        float fIniCoinPosition = 0.0f;
        bool bShowText = false;
        int iNumCoins = 0;

        for (int i = 0; i < arrayCoins.Length; i++)
        {
            if (arrayCoins[i] > 0)
            {
                bShowText = (arrayCoins[i] > 6);
                if (bShowText)
                {
                    iNumCoins = 1;
                    AnimatedCoinTexts[i].gameObject.SetActive(true);
                    AnimatedCoinTexts[i].text = arrayCoins[i].ToString();
                }
                else
                {
                    iNumCoins = arrayCoins[i];
                    AnimatedCoinTexts[i].gameObject.SetActive(false);
                }

                // Integer division halves the count, and an even count shifts the start by half a
                // step so the stack stays centered on zero.
                fIniCoinPosition = -fCoinDistance * (iNumCoins / 2) + ((iNumCoins % 2 == 0) ? fCoinDistance / 2.0f : 0.0f);
                GameObject gameObjectPrefab = AnimatedCoins[i];
                for (int j = 0; j < iNumCoins; j++)
                {
                    GameObject cloneAnimatedCoin = Instantiate(gameObjectPrefab);
                    cloneAnimatedCoin.SetActive(true);
                    cloneAnimatedCoin.transform.SetParent(AnimatedCoinReferences[i].transform);

                    ScaleOnAspectRatios cloneAnimatedCoinResize = cloneAnimatedCoin.GetComponent<ScaleOnAspectRatios>();
                    // The aspect-ratio scaler is turned off so it does not overwrite the fixed
                    // 0.75 scale set on the next line.
                    cloneAnimatedCoinResize.enabled = false;
                    cloneAnimatedCoin.transform.localScale = vCoinScale;

                    RectTransform cloneAnimatedCoinRectTransform = cloneAnimatedCoin.GetComponent<RectTransform>();
                    cloneAnimatedCoinRectTransform.anchoredPosition = new Vector2(0.0f, fIniCoinPosition);

                    fIniCoinPosition += fCoinDistance;
                }
            }
        }
    }

    /// <summary>
    /// Called when a flying coin lands: removes the clone and redraws the stacks so they match the
    /// current bet.
    /// </summary>
    public void OnFinishedAnimatedCoin(GameObject cloneAnimatedCoin)
    {
        if (cloneAnimatedCoin != null) { Destroy(cloneAnimatedCoin); }
        RefreshCoinsInYourBet();
    }

    /// <summary>
    /// Sends the current bet as it stands and hides the panel; whether it is valid is up to the
    /// match.
    /// </summary>
    public void OnAcceptYourBet()
    {
        if (IsChatWindowOpened) { return; }
        Debug.Log("<b>[ArenaManager]</b> OnAcceptYourBet");
        SoundManager.Instance.PlaySound(m_ArenaManagerSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button"));
        GlobalManager.Instance.CurrentMatch.SendYourBet(m_iYourBet);
        ShowHideYourBet(false);
    }

    public void OnResetYourBet()
    {
        if (IsChatWindowOpened) { return; }
        Debug.Log("<b>[ArenaManager]</b> OnResetYourBet");
        SoundManager.Instance.PlaySound(m_ArenaManagerSoundSource, ResourcesManager.Instance.GetAudio("SFX_Confirm_Button"));
        ResetYourBet();
    }

    /// <summary>
    /// Closes the popup on every answer; only ACCEPT leaves the match, and it first removes the
    /// offline players when the offline server is loaded.
    /// </summary>
    private void OnMenuButtonPopup(PopupWindowAnswer _answer)
    {
        GlobalManager.Instance.ClosePopupWindow("ASK_RETURN_TO_MENU_MESSAGE");

        if (_answer == PopupWindowAnswer.ACCEPT)
        {
            if (OfflineServer.isLoaded)
            {
                // KickOut Offline players  
                OfflineServer.Instance.KickOutAllPlayers();

            }

            // Send Exit request
            GlobalManager.Instance.CurrentMatch.Exit(false);
        }
    }

    /// <summary>
    /// The answer comes back through OnMenuButtonPopup.
    /// </summary>
    public void OnMenuButton()
    {
	    GlobalManager.Instance.ShowPopupWindow("ASK_RETURN_TO_MENU_MESSAGE", OnMenuButtonPopup, true, true);
    }
    
    /// <summary>
    /// Does nothing while the chat button is hidden, which is the case in every offline match (see
    /// FirstUpdate).
    /// </summary>
    public void OnChatButton()
    {
        if(!ChatButton.activeSelf)
        {
            return;
        }
        UIChatWindow.SetActive(true);
    }

    /// <summary>
    /// A taunt needs a visible, interactable button, no cooldown, and a state other than match
    /// finished or the dealer phase. The cooldown starts before the taunt is sent.
    /// </summary>
    public void OnTauntButton()
    {
        if (!TauntButton.activeSelf || !TauntButton.GetComponent<Button>().IsInteractable() || m_fTauntCooldown > 0 || 
            GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.MATCH_FINISHED || GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.SHOWING_DEALER_CARDS) 
        {
            return;
        }

        m_fTauntCooldown = TAUNT_COOLDOWN_TIME;
        GlobalManager.Instance.CurrentMatch.Taunt(GlobalManager.Instance.MyID);
    }

    public void OnPushSpinWheel()
    {
        // Starts the wheel with a 50/50 random flag and a random value between 0.25 and 0.75.
        SpinWheelWindow.GetComponent<SpinWheelCanvasController>().StartSpinningWheel(Random.value < 0.5f, Random.Range(0.25f, 0.75f));
    }

    /// <summary>
    /// Restarts the online poll count; called on each new state and each new turn.
    /// </summary>
    public void ResetUpdateTimer()
    {
        m_fUpdateTimer = 0;
    }

    public void ResetCurrentPlayerTurnTimer()
    {
        m_fCurrentPlayerTurnTimer = PLAYER_TURN_TIME;
    }

    /// <summary>
    /// Calcula Puntos por partida ganada/perdida/empatada y actualiza la interfaz de cada jugador
    /// </summary>
    private void CheckWinPushLose()
    {
        // Seguro
        if (GlobalManager.Instance.CurrentMatch.IsOnline && !GlobalManager.Instance.IsOnlineDataUpdated)
        {
            // Online, results are not settled until fresh data has arrived; WasCheckedResultRound
            // stays false, so the check repeats next frame.
            return;
        }

        Player player = null;
        string userID = null;
        int iBetFinalAmount = 0;
        int numHands = 0;

        // Each player's net result is worked out from their bet, insurance and hand values against
        // the dealer, rounded toward zero to whole 50-coin units, applied to their coins offline,
        // and announced as WIN, LOSE, DEFEATED or PUSH.
        for (int j = 0; j < GlobalManager.Instance.CurrentMatch.NumberOfPlayersPlaying; j++)
        {
            player = GlobalManager.Instance.CurrentMatch.GetPlayerByNumber(j);

            // Online players are named by their ID and offline players by their seat number as
            // text, matching how notifications identify them.
            userID = GlobalManager.Instance.CurrentMatch.IsOnline ? player.ID : j.ToString();
            // A split hand means two hands, and each one wins or loses half of the bet.
            numHands = (player.TotalCardsInSplittedHand > 0) ? 2 : 1;

            List<Card> dealerCards = GlobalManager.Instance.CurrentMatch.DealerCards;
            // With insurance and a dealer blackjack, the bet is lost and the insurance pays
            // double. Example: bet 100 with insurance 50 gives -100 + 100 = 0, a push.
            if (player.InsuranceBet > 0 && SBJB2TEUtils.HasBlackjack(ref dealerCards))
            {
                iBetFinalAmount = 0;
                iBetFinalAmount -= player.Bet;
                iBetFinalAmount += player.InsuranceBet * 2;
            }
            else
            {
                // Without the dealer's blackjack the insurance is lost and the hand is compared
                iBetFinalAmount = 0;
                // Otherwise the insurance stake is lost and each hand is compared with the dealer.
                iBetFinalAmount -= player.InsuranceBet;
                for (int r = 0; r < 2; r++)
                {
                    bool bMainHand = (r == 0);

                    // Without a split, the second pass is skipped.
                    if (numHands == 1 && r == 1) { break; }

                    if (player.GetHandValue(bMainHand) > 21)
                    {
                        // A bust loses its share. Example: a bet of 200 split into two hands risks
                        // 100 on each.
                        iBetFinalAmount -= player.Bet / numHands;
                        continue;
                    }

                    // A dealer bust or a higher hand wins its share; a player blackjack pays 1.5
                    // times the whole bet, rounded down, so a bet of 150 pays 225.
                    if (GlobalManager.Instance.CurrentMatch.DealerHandValue > 21 || player.GetHandValue(bMainHand) > GlobalManager.Instance.CurrentMatch.DealerHandValue)
                    {
                        if (player.HasBlackjack())
                        {
                            iBetFinalAmount += (int)Mathf.Floor(player.Bet * 1.5f);
                        }
                        else
                        {
                            iBetFinalAmount += player.Bet / numHands;
                        }
                        continue;
                    }

                    // A lower hand loses its share; equal values change nothing for that hand.
                    if (player.GetHandValue(bMainHand) < GlobalManager.Instance.CurrentMatch.DealerHandValue)
                    {
                        iBetFinalAmount -= player.Bet / numHands;
                    }
                }
            }

            // Adapted bets
            int iCoinType50 = SBJB2TEUtils.GetCoinValue(SBJB2TECoinType.C50);
            if (iCoinType50 > 0)
            {
                // C# remainders keep the sign of the dividend, so results round toward zero: 225
                // becomes 200 and -75 becomes -50.
                iBetFinalAmount -= (iBetFinalAmount % iCoinType50);
            }

            if (iBetFinalAmount > 0)
            {
                int iWonAmount = iBetFinalAmount;
                // Coins change here only offline and outside warm-up; in the other cases only the
                // notification is sent.
                if (!GlobalManager.Instance.CurrentMatch.IsOnline && !GlobalManager.Instance.IsWarmUpEnabled)
                {
                    player.Coins += iWonAmount;
                }

                SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.WIN, userID, System.Math.Abs(iWonAmount));
            }
            else if (iBetFinalAmount < 0)
            {
                int iLostAmount = System.Math.Abs(iBetFinalAmount);

                if (!GlobalManager.Instance.CurrentMatch.IsOnline && !GlobalManager.Instance.IsWarmUpEnabled)
                {
                    player.Coins -= iLostAmount;

                    // A loss larger than the balance leaves the coins at zero rather than
                    // negative.
                    player.Coins = System.Math.Max(0, player.Coins);

                }

                // A player left with no coins is announced as DEFEATED instead of LOSE.
                if (player.Coins == 0)
                {
                    SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.DEFEATED, userID, iLostAmount);
                }
                else
                {
                    SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.LOSE, userID, iLostAmount);
                }
            }
            else
            {
                SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.PUSH, userID);
            }
        }

        // Set after every player is processed, so the round is settled once until the next dealer
        // phase clears the flag.
        WasCheckedResultRound = true;
    }

    /// <summary>
    /// In warm-up mode the text is left untouched, so the warm-up animation started in FirstUpdate
    /// keeps it.
    /// </summary>
    public void SetWathsupText(string _strText)
    {
        if (!GlobalManager.Instance.IsWarmUpEnabled)
        {
            WhatsupText.text = _strText;
        }
    }

    /// <summary>
    /// Waits WAIT_FOR_MATCH_RESULT_TIME seconds. World Championship then shows the leaderboards,
    /// hides the overlay, restores the menu buttons and re-arms WasCheckedResultMatch before
    /// reporting the local player through OnMatchPlayerDisconnected; every other mode leaves the
    /// match with Exit(true).
    /// </summary>
    public IEnumerator WaitForMatchResult()
    {
        Debug.Log("Waiting for " + WAIT_FOR_MATCH_RESULT_TIME + " seconds to display and notify match result");
        yield return new WaitForSeconds(WAIT_FOR_MATCH_RESULT_TIME);

        if (SBJB2TEMatchType.WORLD_CHAMPIONSHIP.Equals(GlobalManager.Instance.CurrentMatch.MatchType))
        {
            LeaderboardsWindow.SetActive(true);
            OverlayNotificationGO.SetActive(false);
            UIMenuButtons.SetActive(true);
            WasCheckedResultMatch = false;

            GlobalManager.Instance.CurrentMatch.OnMatchPlayerDisconnected(GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID));
        }
        else
        {
            GlobalManager.Instance.CurrentMatch.Exit(true);
        }
    }
    
    /// <summary>
    /// Coins are added right away while the reward animation is still playing; the wheel closes and
    /// the offline match resets only when the animation completes.
    /// </summary>
    public void OnSpinWheelReward(int RewardCoins)
    {
        if(TweenManager.isLoaded)
        {
            TweenManager.Instance.PlaySpinWheelRewardCoinsAnimation(m_OverlayNotificationLblGO, m_OverlayNotificationVeilGO, RewardCoins, OnCompletePlaySpinWheelRewardCoinsAnimation);
        }
        Player playerLocal = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);
        playerLocal.Coins += RewardCoins;
    }

    /// <summary>
    /// Only hides the wheel and, when the offline server is loaded, resets the match; no EndMatch
    /// event is sent on this path.
    /// </summary>
    private void OnCompletePlaySpinWheelRewardCoinsAnimation()
    {
        SpinWheelWindow.SetActive(false);
        if (OfflineServer.isLoaded)
        {
            OfflineServer.Instance.ResetMatch();
        }
    }

    /// <summary>
    /// Switches a detail image on and off using time accumulated in the caller's variable. Example
    /// with 0.5 visible and 1.0 hidden: the image turns off 0.5 seconds after being shown, turns
    /// back on 1.0 second later, and the count restarts at each switch.
    /// </summary>
    private void UpdateBackgroundDetail(Image _ArenaBackgroundDetail, float _AnimationTimeSpriteActive, float _AnimationTimeSpriteDesactive, ref float _AnimationTimeSpriteCurrent) 
    {
        _AnimationTimeSpriteCurrent += Time.deltaTime;
        if (_ArenaBackgroundDetail.enabled)
        {
            if (_AnimationTimeSpriteCurrent >= _AnimationTimeSpriteActive)
            {
                _ArenaBackgroundDetail.enabled = false;
                _AnimationTimeSpriteCurrent = 0.0f;
            }
        }
        else
        {
            if (_AnimationTimeSpriteCurrent >= _AnimationTimeSpriteDesactive)
            {
                _ArenaBackgroundDetail.enabled = true;
                _AnimationTimeSpriteCurrent = 0.0f;
            }
        }
    }

    /// <summary>
    /// Steps through frames with a separate duration for each. When the current frame's time is
    /// used up, it moves to the next frame (wrapping to 0 after the last), restarts the timer and
    /// sets the sprite. The times array must be at least as long as the frames array. Example:
    /// frames lasting 0.2 and 5 seconds show frame 1 after 0.2 seconds and frame 0 again 5 seconds
    /// later.
    /// </summary>
    private void UpdateBackgroundAnimatedFrames(Sprite[] _AnimationBackgroundAnimatedFrames, float[] _AnimationBackgroundAnimatedFramesTimes, Image _ArenaBackgroundDetailAnimated, ref float _fCurrentAnimationBackgroundFrameTime, ref int _iCurrentAnimationBackgroundFrame)
    {
        if (_AnimationBackgroundAnimatedFrames != null && _AnimationBackgroundAnimatedFrames.Length > 0)
        {
            _fCurrentAnimationBackgroundFrameTime += Time.deltaTime;

            if (_fCurrentAnimationBackgroundFrameTime >= _AnimationBackgroundAnimatedFramesTimes[_iCurrentAnimationBackgroundFrame])
            {
                _iCurrentAnimationBackgroundFrame++;
                _fCurrentAnimationBackgroundFrameTime = 0;
                if (_iCurrentAnimationBackgroundFrame >= _AnimationBackgroundAnimatedFrames.Length)
                {
                    _iCurrentAnimationBackgroundFrame = 0;
                }
                _ArenaBackgroundDetailAnimated.sprite = _AnimationBackgroundAnimatedFrames[_iCurrentAnimationBackgroundFrame];
            }
        }
    }

    /// <summary>
    /// Starts a one-second grace period during which IsChatWindowOpened stays true after the chat
    /// closes, so the key that closed the chat does not also trigger a gameplay button.
    /// </summary>
    public void SetChatWindowSafeTimer()
    {
        m_fChatWindowCloseSafeTime = 1;
    }
}

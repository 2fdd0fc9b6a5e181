/*
 * Runs the dealer's seat in the arena UI. Start finds the child objects once. The first Update
 * then loads the dealer sprite sets, starts an idle animation, subscribes to new-round and
 * player-notification events and hides everything. Later Updates run a random blink timer and show
 * or hide the turn indicator from the match state. Notifications for the dealer reveal cards
 * through one deal tween at a time, and its callback places the cards, sets their faces and
 * updates the total. Notifications for other players only decide whether the dealer's deal
 * animation loops or plays once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class DealerCanvasController : MonoBehaviour {

    /// <summary>
    /// Set to the number of players playing, the same value OnPlayerNotification compares a
    /// notification's target against to recognise the dealer.
    /// </summary>
    private int PlayerIDInTable;
    private GameObject CharacterGO;
    private Image CharacterImage;
    private AnimationController CharacterAnimation;
    private GameObject TotalGO;
    private Text TotalText;
    private GameObject MyTurnGO;
    private Image FlagImage;
    private Image BlackjackImage;
    private GameObject CardsParentGO;
    private List<GameObject> CardsGO;
    /// <summary>
    /// Seconds since the last blink check, compared with m_fMaxTimeWithoutBlink in Update.
    /// </summary>
    private float m_fTimeFromLastBlink;
    private float m_fMaxTimeWithoutBlink;
    /// <summary>
    /// Non-null while a deal tween is running. OnCompleteDealAnimation clears it so the next
    /// assigned card can start its own tween.
    /// </summary>
    private Tweener m_currentDealAnimation;
    private bool m_bFirstRun = true;

    private void Start() {
        PlayerIDInTable = GlobalManager.Instance.CurrentMatch.NumberOfPlayersPlaying;
        CharacterGO = transform.FindChild("Character").gameObject;
        CharacterImage = CharacterGO.GetComponent<Image>();
        CharacterAnimation = CharacterGO.GetComponent<AnimationController>();
        CardsParentGO = transform.FindChild("CardsDealer").gameObject;
        CardsGO = new List<GameObject>();
        // Children whose names start with "Card" become card slots in child order. Any other child
        // becomes TotalGO, and the last one found wins. A TotalGO must be found, or TotalText
        // lookup below throws.
        for (int i = 0; i < CardsParentGO.transform.childCount; i++) {
            GameObject card = CardsParentGO.transform.GetChild(i).gameObject;
            if (card != null) {
                if (card.name.StartsWith("Card")) {
                    CardsGO.Add(card);
                } else {
                    TotalGO = card;
                }
            }
        }
        TotalText = TotalGO.GetComponentInChildren<Text>();
        MyTurnGO = transform.FindChild("MyTurn").gameObject;
        BlackjackImage = transform.FindChild("Blackjack").GetComponent<Image>();
    }

    private void Update() {
        // Animations must be registered before PlayAnimation and the listeners are attached, and
        // Reset needs the references gathered in Start.
        if (m_bFirstRun) {
            CharacterAnimation.AddSprites("idle", Resources.LoadAll<Sprite>("Characters/dealer/dealer_idle"));
            CharacterAnimation.AddSprites("idle_blink", Resources.LoadAll<Sprite>("Characters/dealer/dealer_idle_blink"));
            CharacterAnimation.AddSprites("idle_look", Resources.LoadAll<Sprite>("Characters/dealer/dealer_idle_look"));
            CharacterAnimation.AddSprites("deal_loop", Resources.LoadAll<Sprite>("Characters/dealer/dealer_loop"));
            CharacterAnimation.AddSprites("deal_once", Resources.LoadAll<Sprite>("Characters/dealer/dealer_once"));
            m_fMaxTimeWithoutBlink = 1.75f;
            // The opening look runs with 1.75 s frames and then links to idle. Doubling the
            // threshold after it delays the first blink check to 3.5 s.
            PlayAnimation("idle_look", m_fMaxTimeWithoutBlink, 0, "idle");
            m_fMaxTimeWithoutBlink *= 2f;
            SBJB2TEEventsManager.AddListener(GameEvent.NewRound, OnNewRound, false);
            SBJB2TEEventsManager.AddListener(GameEvent.GameplayPlayerNotification, OnPlayerNotification, false);
            Reset();
            m_bFirstRun = false;
            return;
        }

        m_fTimeFromLastBlink += Time.deltaTime;
        if (m_fTimeFromLastBlink > m_fMaxTimeWithoutBlink) {
            // Each later interval is a random float from 2 to 8 seconds.
            m_fMaxTimeWithoutBlink = Random.Range(2f, 8f);
            m_fTimeFromLastBlink = 0f;
            // A blink starts only when no animation is playing. Otherwise this interval is skipped
            // and the timer starts again.
            if (CharacterAnimation.CurrentAnimation == null || string.Empty.Equals(CharacterAnimation.CurrentAnimation)) {
                PlayAnimation("idle_blink", 0.5f, 0, "idle");
            }
        }

        // While the arena is loaded but game logic is stopped, the turn indicator keeps its last
        // state.
        if (ArenaManager.isLoaded && !ArenaManager.Instance.IsGameLogicRunning) {
            return;
        }

        bool isDealerTurn = GlobalManager.isLoaded
            && GlobalManager.Instance.CurrentMatch != null
            && (GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.PLAYING
                || GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.WAITING_BETS)
            && GlobalManager.Instance.IsDealerTurn();
        MyTurnGO.SetActive(isDealerTurn);
    }

    public void FaceUpSecondCard() {
        // The second card's face is shown only if both the match data and a second slot exist. The
        // total is placed in every case.
        if (GlobalManager.Instance.CurrentMatch.DealerCards.Count >= 2) {
            Card secondCard = GlobalManager.Instance.CurrentMatch.DealerCards[1];
            if (CardsGO.Count >= 2) {
                GameObject secondCardGO = CardsGO[1];
                if (secondCardGO != null) {
                    secondCardGO.GetComponent<Image>().sprite = ArenaManager.Instance.GetCardSprite(secondCard.Suit, secondCard.Type);
                }
            }
        }
        SBJB2TEMatch match = GlobalManager.Instance.CurrentMatch;
        SBJB2TEUtils.PlaceCardsTotalGO(ref TotalGO, ref CardsGO, ref TotalText, match.DealerCards.Count, match.DealerHandValue.ToString(), true);
    }

    private void PlayAnimation(string _strAnimation, float _fFrameDuration, int _iLoops = 0, string _strLinkedAnimation = "") {
        CharacterAnimation.SetFrameDuration(_fFrameDuration);
        CharacterAnimation.PlayAnim(_strAnimation, _iLoops, _strLinkedAnimation);
    }

    /// <summary>
    /// Params: [0] is the notification, [1] the target player's id, and for ASSIGNED_CARD [2] is
    /// the card index. Notifications with fewer than two params are ignored.
    /// </summary>
    private bool OnPlayerNotification(GameEvent _eGameEvent, object[] _vParams) {
        SBJB2TEPlayerNotification notification = (SBJB2TEPlayerNotification)_vParams[0];
        if (_vParams.Length >= 2) {
            bool keepDealing = false;
            // The dealer is addressed by the player count as a string. For example, with 3 players
            // playing the target "3" means the dealer.
            if (_vParams[1].ToString().Equals(GlobalManager.Instance.CurrentMatch.NumberOfPlayersPlaying.ToString())) {
                keepDealing = false;
                switch (notification) {
                    case SBJB2TEPlayerNotification.BLACKJACK:
                        PlayAnimation("blackjack", 1.75f, 0, "idle");
                        if (TweenManager.isLoaded) {
                            TweenManager.Instance.PlayStampAnimation(BlackjackImage.gameObject);
                        }
                        break;
                    case SBJB2TEPlayerNotification.ASSIGNED_CARD:
                        // The same index selects both the DealerCards entry and the CardsGO slot,
                        // so the slot list must be at least as long as the dealer's hand.
                        int lastAssignedCardIndex = (int)_vParams[2];
                        if (GlobalManager.Instance.CurrentMatch.DealerCards.Count > lastAssignedCardIndex) {
                            Card lastAssignedCard = GlobalManager.Instance.CurrentMatch.DealerCards[lastAssignedCardIndex];
                            GameObject lastAssignedGO = CardsGO[lastAssignedCardIndex];
                            // Only a hidden slot is dealt, so a repeated notification for a card
                            // already shown does nothing.
                            if (!lastAssignedGO.activeSelf) {
                                OnInitDealAnimation(lastAssignedGO);
                                // If a tween is already running or TweenManager is absent, the
                                // card is shown and finished at once. The exception is a slot that
                                // is itself tweening, which is left alone.
                                if (m_currentDealAnimation == null && TweenManager.isLoaded) {
                                    m_currentDealAnimation = TweenManager.Instance.PlayDealAnimation(lastAssignedGO, ArenaManager.Instance.DeckReference, () => {
                                        OnCompleteDealAnimation(lastAssignedGO, lastAssignedCardIndex, lastAssignedCard);
                                    });
                                    Debug.Log("<b>Scheduled card to be dealed</b> Dealer | Suite=" + lastAssignedCard.Suit.ToString() + " | Type=" + lastAssignedCard.Type.ToString());
                                } else if (!DOTween.IsTweening(lastAssignedGO)) {
                                    lastAssignedGO.SetActive(true);
                                    OnCompleteDealAnimation(lastAssignedGO, lastAssignedCardIndex, lastAssignedCard);
                                }
                            }
                        }
                        break;
                }
            } else {
                Player player = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(_vParams[1].ToString());
                // For a player, the dealer keeps the loop going while that player's main hand is
                // active and holds fewer than two cards. For example, after a player's first card
                // the loop continues.
                keepDealing = player.IsMainHandActive && player.TotalCardsInMainHand < 2;
            }

            // A deal animation that is already playing is not restarted. The looping variant links
            // to nothing, so it runs until another animation is played.
            if (notification == SBJB2TEPlayerNotification.ASSIGNED_CARD
                && CharacterAnimation.CurrentAnimation != "deal_once"
                && CharacterAnimation.CurrentAnimation != "deal_loop") {
                if (keepDealing) {
                    PlayAnimation("deal_loop", 0.075f, 0, string.Empty);
                } else {
                    PlayAnimation("deal_once", 0.075f, 0, "idle");
                }
                // The integer Random.Range upper bound is exclusive, so one of SFX_Give_Card_1 to
                // SFX_Give_Card_3 is chosen.
                SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Give_Card_" + Random.Range(1, 4)), false, false);
            }
        }
        return false;
    }

    private void OnDestroy() {
        SBJB2TEEventsManager.RemoveListener(GameEvent.NewRound, OnNewRound);
        SBJB2TEEventsManager.RemoveListener(GameEvent.GameplayPlayerNotification, OnPlayerNotification);
    }

    /// <summary>
    /// Shows the slot face down and sets its anchored x to 0, keeping y, before the tween moves it.
    /// </summary>
    public void OnInitDealAnimation(GameObject _LastAssignedGO) {
        _LastAssignedGO.SetActive(true);
        _LastAssignedGO.GetComponent<Image>().sprite = ArenaManager.Instance.FaceDownCardSprite;
        RectTransform rectTransform = _LastAssignedGO.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = new Vector2(0f, rectTransform.anchoredPosition.y);
    }

    private void OnCompleteDealAnimation(GameObject _LastAssignedGO, int _lastAssignedCardIndex, Card _lastAssignedCard) {
        Debug.Log("<b>DealAnimation Finish</b> currentPosition " + _LastAssignedGO.transform.position + " playerTarget Dealer");
        SBJB2TEMatch match = GlobalManager.Instance.CurrentMatch;
        // Cards are laid out for the current hand size, which may be larger than the index of the
        // card just finished.
        SBJB2TEUtils.PlaceCardsGO(ref CardsGO, match.DealerCards.Count, 0f);
        // Index 1 is the hole card and stays face down here. FaceUpSecondCard reveals it later.
        if (_lastAssignedCardIndex != 1) {
            _LastAssignedGO.GetComponent<Image>().sprite = ArenaManager.Instance.GetCardSprite(_lastAssignedCard.Suit, _lastAssignedCard.Type);
        }
        // Once the dealer holds more than two cards, the hole card is turned up and the total
        // shown. The first two deals never show a total this way.
        if (GlobalManager.Instance.CurrentMatch.DealerCards.Count > 2) {
            FaceUpSecondCard();
            RefreshTotal();
        }
        m_currentDealAnimation = null;
    }

    /// <summary>
    /// Lays out the total next to the cards using the dealer's current card count and hand value.
    /// </summary>
    public void RefreshTotal() {
        SBJB2TEUtils.PlaceCardsTotalGO(ref TotalGO, ref CardsGO, ref TotalText, GlobalManager.Instance.CurrentMatch.DealerCards.Count, GlobalManager.Instance.CurrentMatch.DealerHandValue.ToString(), true);
    }

    private bool OnNewRound(GameEvent _eGameEvent, object[] _vParams) {
        Reset();
        return false;
    }

    /// <summary>
    /// Hides every card slot, the total, the turn indicator and the blackjack stamp. Null slots are
    /// skipped.
    /// </summary>
    private void Reset() {
        foreach (GameObject card in CardsGO) {
            if (card == null) {
                continue;
            }
            card.SetActive(false);
        }
        TotalGO.SetActive(false);
        MyTurnGO.SetActive(false);
        BlackjackImage.gameObject.SetActive(false);
    }
}

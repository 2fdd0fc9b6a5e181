/*
 * Simulates the server side of an offline blackjack practice match inside the client: it builds
 * the match and its AI players, deals cards from DeckModule, drives the turn and state cycle, and
 * makes AI players bet and play. Update runs each frame and takes at most one step per frame,
 * dispatching on the match state to the waiting-bets, playing and dealer-showing handlers, each of
 * which deals a card, acts for an AI player, or calls EndTurn. EndTurn is where PlayerTurnIndex,
 * PlayerTurn and the WAITING_BETS, PLAYING, SHOWING_DEALER_CARDS, next-round cycle advance. AI
 * play looks up a decision in a strategy table keyed by hand and dealer up card, and DoBehaviour
 * turns it into a match action, bent by two skill values that NewRound sets each round.
 * CreateMatch builds the match object; once that object is GlobalManager's current offline match,
 * Update seats everyone and calls StartFirstRound when the Arena scene is ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Represents an in-editor fake server.
/// </summary>
public class OfflineServer : MonoBehaviour
{
    public static readonly int MAX_PARTICIPANTS = 4;

    /// <summary>
    /// Holds the first instance that awoke; Awake never replaces it, so it keeps pointing at that
    /// instance until OnDestroy clears it.
    /// </summary>
    private static OfflineServer instance = null;

    /// <summary>
    /// Becomes true only at the end of Start, after the strategy table is filled, and false again
    /// in OnDestroy, so it can be checked together with Instance.
    /// </summary>
    public static bool isLoaded = false;

    /// <summary>
    /// Accessor for "static" variable
    /// </summary>
    public static OfflineServer Instance {
        // Null before the first Awake and after OnDestroy.
        get {
            return instance;
        }
    }

    // CHEATS

    [Header("AI")]

    [Tooltip("If true then IA will pass to manual management using values below. Otherwise difficult is automanagement.")]
    public bool CheatForceCustomAIValues = false;

    /// <summary>
    /// Compared in DoBehaviour with a random draw in 0.3..0.7: 0 never passes, 1 always passes, 0.5
    /// passes about half the time. It is copied into the live value only when
    /// CheatForceCustomAIValues is on in an editor or beta build; otherwise NewRound writes the
    /// value it computed back here.
    /// </summary>
    [Range(0f, 1f)]
    [Tooltip("Probability to take a decision: BAD [0...1] GOOD")]
    public float AIDecisionEfficacy = 1;

    /// <summary>
    /// The lower bound of 0.05 matches the floor NewRound uses for the computed value. Larger
    /// values make the AI divide its coins by a bigger random divisor in UpdateWaitingBets, so it
    /// stakes less.
    /// </summary>
    [Range(0.05f, 1f)]
    [Tooltip("Probability to spend coins: MORE (0...1] LESS")]
    public float AIBetEconomy = 1;

    /// <summary>
    /// The four cheat flags are read only when GlobalManager reports an editor or beta build, in
    /// AssignCardToPlayer and AssignCardToDealer; the code here never resets them, so they act on
    /// every round while set.
    /// </summary>
    [Header("Cheats")]

    [Tooltip("If true my player will reach a BJ on next round")]
    public bool CheatForceMyPlayerInitialBJ = false;
    /// <summary>
    /// Redraws the second card until it has the same SBJB2TECardType as the first, giving the local
    /// player a same-type pair.
    /// </summary>
    [Tooltip("If true my player will have same cards value on next round")]
    public bool CheatForceMyPlayerInitialSplit = false;
    /// <summary>
    /// Redraws the dealer's first card until it is an ace.
    /// </summary>
    [Tooltip("If true dealer will have an ACE in first card on next round")]
    public bool CheatForceDealerInsurance = false;
    [Tooltip("If true dealer will have a BJ on next round")]
    public bool CheatForceDealerBJ = false;

    /// <summary>
    /// Seconds left in SHOWING_DEALER_CARDS. EndTurn sets it to 5 on entering that state, and
    /// UpdateShowingDealerCards counts it down by frame time and calls EndTurn when it reaches
    /// zero.
    /// </summary>
    private float m_fStateTimer = 0;
    /// <summary>
    /// Gates the whole WAITING_BETS state: Update does nothing in that state until SetPlayerBet
    /// records a bet during the local player's turn. NewRound and ResetMatch clear it, so every
    /// round waits again.
    /// </summary>
    private bool m_bWasMyPlayerBetAccepted = false;
    /// <summary>
    /// Selects the progress-based difficulty branch in NewRound; while it is false, NewRound uses
    /// the fixed values 1 and 0.5.
    /// </summary>
    private bool m_bAIEnabled = false;
    /// <summary>
    /// Live skill values read by DoBehaviour and the AI bet sizing. A single pair is shared by all
    /// AI players and is rewritten in NewRound.
    /// </summary>
    private float m_fAIDecisionEfficacy = 0;
    private float m_fAIBetEconomy = 0;

    [Header("Match")]
    [Tooltip("Coins of my player at start")]
    public int InitialMyPlayerCoins = 1000;
    [Tooltip("Coins of opponents at start")]
    public int InitialOtherPlayerCoins = 1000;

    /// <summary>
    /// If true the match is READY on MATCH_FOUND else START GAME button has to be clicked by dealer
    /// </summary>
    public bool IsMatchReady { get; private set; }

    /// <summary>
    /// Strategy table. Each key is "&lt;hand&gt;|&lt;dealer up card&gt;", where hand is a hard
    /// total 3..21, a soft hand "A,n" for n from 2 to 8, or a pair "n,n" with aces written as A;
    /// the dealer column is 2..9, X or A. UpdatePlaying builds keys in exactly this form, so a
    /// change to one side needs the same change on the other.
    /// </summary>
    private Dictionary<string, SBJB2TEAIDecisions> m_vBehaviourDictionary = new Dictionary<string, SBJB2TEAIDecisions>();

    /// <summary>
    /// Called when this script awakes.
    /// </summary>
    private void Awake()
    {
        // Only the first instance claims the singleton and is kept across scene loads by
        // DontDestroyOnLoad; a later copy is not reachable through Instance.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    public void OnDestroy()
    {
        // Clears the statics so Instance and isLoaded read as unset until another instance goes
        // through Awake and Start.
        instance = null;
        isLoaded = false;
    }

    /// <summary>
    /// Called when this script starts.
    /// </summary>
    private void Start()
    {
        // The table has to exist before isLoaded is set below, because AI decisions index it
        // directly.
        InitializeBehaviour();

        // The match becomes ready only in StartFirstRound, which Update calls once it sees the
        // Arena scene ready.
        IsMatchReady = false;

        isLoaded = true;
    }

    /// <summary>
    /// Fills the strategy table with ten dealer columns per row: hard totals 3 to 21 (19 rows),
    /// soft hands A,2 to A,8 (7 rows), and pairs 2,2 to 10,10 plus A,A (10 rows), 360 entries in
    /// all. Dictionary.Add throws on a duplicate key, so this can run only once per component,
    /// which calling it from Start provides.
    /// </summary>
    private void InitializeBehaviour()
    {
        //Totals = Carta gorito + Carta soporte
        m_vBehaviourDictionary.Add("3|2", SBJB2TEAIDecisions.H);
        // Hard totals 3 to 8 are H against every up card, so DoBehaviour hits on a passing skill
        // check and otherwise stands, because these totals are below the 10 that forces a hit.
        m_vBehaviourDictionary.Add("3|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("3|4", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("3|5", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("3|6", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("3|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("3|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("3|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("3|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("3|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("4|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4|4", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4|5", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4|6", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("5|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("5|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("5|4", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("5|5", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("5|6", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("5|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("5|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("5|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("5|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("5|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("6|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6|4", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6|5", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6|6", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("7|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7|4", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7|5", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7|6", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("8|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("8|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("8|4", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("8|5", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("8|6", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("8|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("8|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("8|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("8|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("8|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("9|2", SBJB2TEAIDecisions.H);
        // From 9 upward some cells become D_H: with a passing skill check and coins of at least
        // twice the bet DoBehaviour doubles, with a passing check but too few coins it hits, and
        // with a failing check it stands.
        m_vBehaviourDictionary.Add("9|3", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("9|4", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("9|5", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("9|6", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("9|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("9|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("9|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("9|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("9|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("10|2", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("10|3", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("10|4", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("10|5", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("10|6", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("10|7", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("10|8", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("10|9", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("10|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("10|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("11|2", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("11|3", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("11|4", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("11|5", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("11|6", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("11|7", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("11|8", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("11|9", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("11|X", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("11|A", SBJB2TEAIDecisions.D_H);

        // Totals 12 to 16 use S against low up cards and H against 7 and above.
        m_vBehaviourDictionary.Add("12|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("12|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("12|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("12|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("12|6", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("12|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("12|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("12|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("12|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("12|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("13|2", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("13|3", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("13|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("13|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("13|6", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("13|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("13|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("13|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("13|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("13|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("14|2", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("14|3", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("14|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("14|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("14|6", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("14|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("14|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("14|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("14|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("14|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("15|2", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("15|3", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("15|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("15|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("15|6", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("15|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("15|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("15|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("15|X", SBJB2TEAIDecisions.H);
        // R_H at 15 and 16 against an ace: on the first two cards of the main hand, with coins of
        // at least half the bet, DoBehaviour calls Insurance; otherwise it plays like H.
        m_vBehaviourDictionary.Add("15|A", SBJB2TEAIDecisions.R_H);

        m_vBehaviourDictionary.Add("16|2", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("16|3", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("16|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("16|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("16|6", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("16|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("16|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("16|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("16|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("16|A", SBJB2TEAIDecisions.R_H);

        m_vBehaviourDictionary.Add("17|2", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("17|3", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("17|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("17|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("17|6", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("17|7", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("17|8", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("17|9", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("17|X", SBJB2TEAIDecisions.S);
        // Totals 17 to 20 against an ace use R_S, which applies the same Insurance rule before
        // playing like S; 21 against an ace is plain S.
        m_vBehaviourDictionary.Add("17|A", SBJB2TEAIDecisions.R_S);

        m_vBehaviourDictionary.Add("18|2", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("18|3", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("18|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("18|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("18|6", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("18|7", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("18|8", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("18|9", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("18|X", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("18|A", SBJB2TEAIDecisions.R_S);

        m_vBehaviourDictionary.Add("19|2", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("19|3", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("19|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("19|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("19|6", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("19|7", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("19|8", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("19|9", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("19|X", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("19|A", SBJB2TEAIDecisions.R_S);

        m_vBehaviourDictionary.Add("20|2", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("20|3", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("20|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("20|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("20|6", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("20|7", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("20|8", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("20|9", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("20|X", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("20|A", SBJB2TEAIDecisions.R_S);

        m_vBehaviourDictionary.Add("21|2", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("21|3", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("21|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("21|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("21|6", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("21|7", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("21|8", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("21|9", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("21|X", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("21|A", SBJB2TEAIDecisions.S);

        // Soft rows are looked up only for a two-card hand that holds an ace and a card worth 8 or
        // less, as UpdatePlaying builds these keys.
        m_vBehaviourDictionary.Add("A,2|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,2|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,2|4", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,2|5", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,2|6", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,2|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,2|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,2|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,2|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,2|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("A,3|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,3|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,3|4", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,3|5", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,3|6", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,3|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,3|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,3|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,3|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,3|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("A,4|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,4|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,4|4", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,4|5", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,4|6", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,4|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,4|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,4|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,4|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,4|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("A,5|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,5|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,5|4", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,5|5", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,5|6", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,5|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,5|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,5|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,5|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,5|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("A,6|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,6|3", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,6|4", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,6|5", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,6|6", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("A,6|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,6|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,6|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,6|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,6|A", SBJB2TEAIDecisions.H);

        // D_S cells double when the skill check passes and coins allow, stand when it passes but
        // coins are short, and hit when the check fails.
        m_vBehaviourDictionary.Add("A,7|2", SBJB2TEAIDecisions.D_S);
        m_vBehaviourDictionary.Add("A,7|3", SBJB2TEAIDecisions.D_S);
        m_vBehaviourDictionary.Add("A,7|4", SBJB2TEAIDecisions.D_S);
        m_vBehaviourDictionary.Add("A,7|5", SBJB2TEAIDecisions.D_S);
        m_vBehaviourDictionary.Add("A,7|6", SBJB2TEAIDecisions.D_S);
        m_vBehaviourDictionary.Add("A,7|7", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("A,7|8", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("A,7|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,7|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("A,7|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("A,8|2", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("A,8|3", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("A,8|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("A,8|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("A,8|6", SBJB2TEAIDecisions.D_S);
        m_vBehaviourDictionary.Add("A,8|7", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("A,8|8", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("A,8|9", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("A,8|X", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("A,8|A", SBJB2TEAIDecisions.S);

        // Pair rows are used when both cards share the same SBJB2TECardType. On a passing check
        // P_H cells split if the coins cover twice the bet and hit otherwise; on a failing check
        // P_H stands, while P hits.
        m_vBehaviourDictionary.Add("2,2|2", SBJB2TEAIDecisions.P_H);
        m_vBehaviourDictionary.Add("2,2|3", SBJB2TEAIDecisions.P_H);
        m_vBehaviourDictionary.Add("2,2|4", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("2,2|5", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("2,2|6", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("2,2|7", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("2,2|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("2,2|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("2,2|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("2,2|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("3,3|2", SBJB2TEAIDecisions.P_H);
        m_vBehaviourDictionary.Add("3,3|3", SBJB2TEAIDecisions.P_H);
        m_vBehaviourDictionary.Add("3,3|4", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("3,3|5", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("3,3|6", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("3,3|7", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("3,3|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("3,3|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("3,3|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("3,3|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("4,4|2", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4,4|3", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4,4|4", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4,4|5", SBJB2TEAIDecisions.P_H);
        m_vBehaviourDictionary.Add("4,4|6", SBJB2TEAIDecisions.P_H);
        m_vBehaviourDictionary.Add("4,4|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4,4|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4,4|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4,4|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("4,4|A", SBJB2TEAIDecisions.H);

        // The 5,5 row holds doubling cells rather than split cells, so DoBehaviour never splits
        // this pair.
        m_vBehaviourDictionary.Add("5,5|2", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("5,5|3", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("5,5|4", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("5,5|5", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("5,5|6", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("5,5|7", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("5,5|8", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("5,5|9", SBJB2TEAIDecisions.D_H);
        m_vBehaviourDictionary.Add("5,5|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("5,5|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("6,6|2", SBJB2TEAIDecisions.P_H);
        m_vBehaviourDictionary.Add("6,6|3", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("6,6|4", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("6,6|5", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("6,6|6", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("6,6|7", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6,6|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6,6|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6,6|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("6,6|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("7,7|2", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("7,7|3", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("7,7|4", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("7,7|5", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("7,7|6", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("7,7|7", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("7,7|8", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7,7|9", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7,7|X", SBJB2TEAIDecisions.H);
        m_vBehaviourDictionary.Add("7,7|A", SBJB2TEAIDecisions.H);

        m_vBehaviourDictionary.Add("8,8|2", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("8,8|3", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("8,8|4", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("8,8|5", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("8,8|6", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("8,8|7", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("8,8|8", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("8,8|9", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("8,8|X", SBJB2TEAIDecisions.P);
        // R_P tries Insurance first under the same two-card and half-bet rule, then behaves like
        // P.
        m_vBehaviourDictionary.Add("8,8|A", SBJB2TEAIDecisions.R_P);

        m_vBehaviourDictionary.Add("9,9|2", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("9,9|3", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("9,9|4", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("9,9|5", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("9,9|6", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("9,9|7", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("9,9|8", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("9,9|9", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("9,9|X", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("9,9|A", SBJB2TEAIDecisions.S);

        m_vBehaviourDictionary.Add("10,10|2", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("10,10|3", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("10,10|4", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("10,10|5", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("10,10|6", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("10,10|7", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("10,10|8", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("10,10|9", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("10,10|X", SBJB2TEAIDecisions.S);
        m_vBehaviourDictionary.Add("10,10|A", SBJB2TEAIDecisions.S);

        // A,A splits against every up card. A pair of aces never reaches the soft rows, because
        // the same-type check in UpdatePlaying comes first.
        m_vBehaviourDictionary.Add("A,A|2", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("A,A|3", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("A,A|4", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("A,A|5", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("A,A|6", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("A,A|7", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("A,A|8", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("A,A|9", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("A,A|X", SBJB2TEAIDecisions.P);
        m_vBehaviourDictionary.Add("A,A|A", SBJB2TEAIDecisions.P);
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    private void Update()
    {
        //ONLY IN ARENA SCENES
        if (ArenaManager.isLoaded && !ArenaManager.Instance.IsGameLogicRunning)
        {
            // In an arena, nothing is simulated while ArenaManager reports that game logic has
            // stopped; when no arena is loaded this check lets the frame through.
            return;
        }

        //ONLY PRACTICE
        if (!GlobalManager.isLoaded || (GlobalManager.isLoaded && (GlobalManager.Instance.CurrentMatch == null || GlobalManager.Instance.CurrentMatch.IsOnline)))
        {
            // Only an offline current match is driven here; with no GlobalManager, no match, or an
            // online match this component stays idle.
            return;
        }

        //MATCH IS READY?
        if (!IsMatchReady)
        {
            //CLIENT FSM CHECK
            if (SceneManager.GetActiveScene().name.Equals("Arena") && ArenaManager.Instance.IsReady)
            {
                // Players sit in the order GetPlayers returns them, numbered from 0.
                // StartFirstRound then sets IsMatchReady, so this block runs once per match.
                int iJoinOrder = 0;

                List<Player> vPlayers = GlobalManager.Instance.CurrentMatch.GetPlayers();
                for (int i = 0; i < vPlayers.Count; i++)
                {
                    Player tPlayer = vPlayers[i];
                    tPlayer.SitOnTable(iJoinOrder++);
                }

                StartFirstRound();
            }

            // Until the arena is ready, every frame ends here.
            return;
        }

        // One step per frame for each state; any other state does nothing here.
        switch (GlobalManager.Instance.CurrentMatch.MatchState)
        {
            case SBJB2TEMatchState.WAITING_BETS:
                // WAITING_BETS stays frozen until SetPlayerBet has accepted the local player's
                // bet.
                if (m_bWasMyPlayerBetAccepted)
                {
                    UpdateWaitingBets();
                }
                break;
            case SBJB2TEMatchState.PLAYING:
                UpdatePlaying();
                break;
            case SBJB2TEMatchState.SHOWING_DEALER_CARDS:
                UpdateShowingDealerCards();
                break;
        }
    }

    /// <summary>
    /// Dealing phase, one action per call. On the dealer's turn it deals one card per frame up to
    /// two, then calls EndTurn. On a player's turn without a bet, it waits for the local player,
    /// has a seated AI choose a bet, and skips an unseated one. On a player's turn with a bet, it
    /// deals one card per frame until the main hand holds two, then calls EndTurn.
    /// </summary>
    private void UpdateWaitingBets()
    {
        if (GlobalManager.Instance.IsDealerTurn())
        {
            if (GlobalManager.Instance.CurrentMatch.DealerCards.Count < 2)
            {
                AssignCardToDealer();
            }
            else if (GlobalManager.Instance.CurrentMatch.DealerCards.Count == 2)
            {
                EndTurn();
            }
        }
        else
        {
            // PlayerTurn holds the ID string that EndTurn copied from the player at
            // PlayerTurnIndex. It is parsed here because AssignCardToPlayer takes an int.
            int iID = int.Parse(GlobalManager.Instance.CurrentMatch.PlayerTurn);
            Player tPlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(iID.ToString());

            if (tPlayer.Bet == 0)
            {
                if (GlobalManager.Instance.IsPlayerTurn()) //MY TURN
                {
                    return; //WAIT FOR CLICKING ON A CHIP!
                }
                else //I'M A PLAYER AI AND NEED TO BET
                {
                    if (tPlayer.IsSitting)
                    {
                        int iBet = 0;
                        // An AI bet is built from these five coin values; their amounts come from
                        // SBJB2TEUtils.
                        int iMinBet50 = SBJB2TEUtils.GetCoinValue(SBJB2TECoinType.C50);
                        int iMinBet100 = SBJB2TEUtils.GetCoinValue(SBJB2TECoinType.C100);
                        int iMinBet200 = SBJB2TEUtils.GetCoinValue(SBJB2TECoinType.C200);
                        int iMinBet500 = SBJB2TEUtils.GetCoinValue(SBJB2TECoinType.C500);
                        int iMinBet1000 = SBJB2TEUtils.GetCoinValue(SBJB2TECoinType.C1000);

                        // The local player's coins decide whether the AI's economy is lowered
                        // below.
                        Player tMyPlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID);

                        float fEconomyBet = m_fAIBetEconomy;
                        if (GlobalManager.isLoaded)
                        {
                            // Economy adjustment, skipped when custom cheat values are forced in
                            // an editor or beta build. While at least RoundsLeftDiscount rounds
                            // remain and the local player has at least as many coins as this AI,
                            // the economy drops by its own value divided by the rounds left, which
                            // raises the stake. Example: economy 0.6 with 6 rounds left gives 0.6
                            // - 0.1 = 0.5. A result of zero or less is replaced by a random value
                            // in 0..0.25.
                            int iRoundsLeft = (GlobalManager.Instance.RoundMax - (GlobalManager.Instance.CurrentMatch.NumRound));
                            if (!GlobalManager.Instance.IsEditorOrVersionBeta || !CheatForceCustomAIValues)
                            {
                                if (iRoundsLeft >= GlobalManager.Instance.RoundsLeftDiscount && tMyPlayer.Coins >= tPlayer.Coins)
                                {
                                    fEconomyBet = fEconomyBet - (m_fAIBetEconomy / iRoundsLeft);
                                    if (fEconomyBet <= 0)
                                    {
                                        fEconomyBet = UnityEngine.Random.Range(0f, 0.25f);
                                    }
                                }
                            }
                        }

                        // Divisor applied to the AI's coins. With 200 or more coins it is a random
                        // value between 2e+1 and 4e+1 for economy e, so economy 1 gives 3..5 and
                        // economy 0.5 gives 2..3. With 150 to 199 coins it is a fixed 3, and below
                        // 150 it is 1, which puts the whole purse in play.
                        float fTotal = 1;
                        if (tPlayer.Coins >= 200)
                        {
                            fTotal = UnityEngine.Random.Range((2 * fEconomyBet) + 1, (4 * fEconomyBet) + 1);
                        }
                        else if (tPlayer.Coins >= 150)
                        {
                            fTotal = 3;
                        }
                        else
                        {
                            fTotal = 1;
                        }

                        // Cap for this bet: the quotient is truncated and then rounded down to a
                        // multiple of the smallest coin. Example, with a smallest coin of 50: 1000
                        // coins over a divisor of 2.7 give 370, and 370 - 20 = 350.
                        int iTotalCash = (int)(tPlayer.Coins / fTotal);
                        iTotalCash = iTotalCash - (iTotalCash % iMinBet50);

                        // The bet grows by random coin picks that never exceed the cap. A larger
                        // coin that would exceed it only costs another iteration. The loop ends
                        // when the bet reaches the cap or when a smallest-coin pick no longer
                        // fits, and a cap of 0 leaves the bet at 0.
                        while (iBet < iTotalCash)
                        {
                            int iRandom = UnityEngine.Random.Range(0, 5);

                            if (iRandom == 0 && ((iBet + iMinBet50) > iTotalCash))
                            {
                                break;
                            }

                            if (iRandom == 0)
                            {
                                iBet = iBet + iMinBet50;
                            }
                            else if (iRandom == 1 && ((iBet + iMinBet100) <= iTotalCash))
                            {
                                iBet = iBet + iMinBet100;
                            }
                            else if (iRandom == 2 && ((iBet + iMinBet200) <= iTotalCash))
                            {
                                iBet = iBet + iMinBet200;
                            }
                            else if (iRandom == 3 && ((iBet + iMinBet500) <= iTotalCash))
                            {
                                iBet = iBet + iMinBet500;
                            }
                            else if (iRandom == 4 && ((iBet + iMinBet1000) <= iTotalCash))
                            {
                                iBet = iBet + iMinBet1000;
                            }
                        }

                        // A nonzero Bet sends this player into the card-dealing branch on the next
                        // frame.
                        tPlayer.Bet = iBet;
                        Debug.Log("<b>[OfflineServer] Player " + tPlayer.DisplayName + " bet is " + tPlayer.Bet + "</b>");
                    }
                    else
                    {
                        // An unseated player gets no bet and no cards; its turn is skipped.
                        EndTurn();
                    }
                }
            }
            else
            {
                // One card per frame into the main hand until it holds two, then the turn passes
                // on.
                if (tPlayer.TotalCardsInMainHand < 2)
                {
                    AssignCardToPlayer(iID);
                }
                else if (tPlayer.TotalCardsInMainHand == 2)
                {
                    EndTurn();
                }
            }
        }
    }

    /// <summary>
    /// Play phase. The local player acts through the game's own controls, the dealer draws one card
    /// per frame while below 17 and then ends the turn, and each AI player either stands
    /// automatically or takes one table-driven action per frame.
    /// </summary>
    private void UpdatePlaying()
    {
        Player tPlayer = null;
        bool bIsMainHandActive = true;

        if (GlobalManager.Instance.IsPlayerTurn()) //MY TURN
        {
            return; //PLAY: hit, stand, double, insurance, split
        }
        else if (GlobalManager.Instance.IsDealerTurn())
        {
            // The loop body always returns after one card, so it works as a single check: the next
            // frame rereads DealerHandValue and either draws again or ends the turn. Example: at
            // 12 the dealer draws, and at 19 on the next frame the turn ends.
            int iDealerHandValue = GlobalManager.Instance.CurrentMatch.DealerHandValue;
            while (iDealerHandValue < 17)
            {
                AssignCardToDealer();
                iDealerHandValue = GlobalManager.Instance.CurrentMatch.DealerHandValue;
                return;
            }

            EndTurn();

            return;
        }
        else
        {
            // Dealer column of the key: the first dealer card as its table character, with J, Q
            // and K folded into X. With no dealer card it stays char 0, which matches no key in
            // the table.
            char cDealerUpCard = (char)0;

            if (GlobalManager.Instance.CurrentMatch.DealerCards.Count > 0)
            {
                cDealerUpCard = SBJB2TEUtils.CardCharFromType(GlobalManager.Instance.CurrentMatch.DealerCards[0].Type);
                if (cDealerUpCard == 'J' || cDealerUpCard == 'Q' || cDealerUpCard == 'K')
                {
                    cDealerUpCard = 'X';
                }
            }

            // The acting AI is found by using PlayerTurnIndex as a user ID, which relies on IDs
            // running 0..n as CreateMatch assigns them.
            tPlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.CurrentMatch.PlayerTurnIndex.ToString());
            // An unseated player's turn ends without any play.
            if (!tPlayer.IsSitting)
            {
                EndTurn();
                return;
            }

            bIsMainHandActive = tPlayer.IsMainHandActive;

            // Blackjack, a hand of 21 or more, or an earlier stand needs no decision, so the hand
            // is closed through the match's Stand.
            if (tPlayer.HasBlackjack() || tPlayer.GetHandValue(tPlayer.IsMainHandActive) >= 21 || tPlayer.IsStand)
            {
                GlobalManager.Instance.CurrentMatch.Stand(int.Parse(tPlayer.ID));
                return;
            }

            //DECISION

            Card tClosedCard = tPlayer.GetCard(0, bIsMainHandActive);
            // Only a two-card hand, main or split, gets its second card here; with more cards the
            // key falls back to the hand total.
            Card tOpenedCard = null;
            if ((bIsMainHandActive ? tPlayer.TotalCardsInMainHand : tPlayer.TotalCardsInSplittedHand) == 2)
            {
                tOpenedCard = tPlayer.GetCard(1, bIsMainHandActive);
            }

            string sKey = string.Empty;

            if (tOpenedCard != null)
            {
                // Same card type gives a pair key built from the card values, with value 1 written
                // as A. Example: two 8s against a dealer 6 give "8,8|6", which is P.
                if (tClosedCard.Type == tOpenedCard.Type)
                {
                    int closedValue = tClosedCard.Value;
                    int openedValue = tOpenedCard.Value;
                    sKey = (closedValue == 1 ? "A" : closedValue.ToString()) + "," + (openedValue == 1 ? "A" : openedValue.ToString()) + "|" + cDealerUpCard;
                }
                else if (tClosedCard.Type == SBJB2TECardType.ACE && tOpenedCard.Value <= 8)
                {
                    // An ace with a card worth 8 or less gives a soft key; an ace with a higher
                    // card uses the total instead. Example: an ace and a 7 against a 9 give
                    // "A,7|9", which is H.
                    int openedValue = tOpenedCard.Value;
                    sKey = "A," + (openedValue == 1 ? "A" : openedValue.ToString()) + "|" + cDealerUpCard;
                }
                else if (tOpenedCard.Type == SBJB2TECardType.ACE && tClosedCard.Value <= 8)
                {
                    // Same soft key when the ace is the second card.
                    int closedValue = tClosedCard.Value;
                    sKey = "A," + (closedValue == 1 ? "A" : closedValue.ToString()) + "|" + cDealerUpCard;
                }
            }

            if (string.Empty.Equals(sKey))
            {
                // Falls back to the total of the active hand. Example: a 10 and a 6 against a king
                // give "16|X", which is H.
                sKey = tPlayer.GetHandValue(bIsMainHandActive) + "|" + cDealerUpCard;
            }

            // The indexer throws KeyNotFoundException for any key the table lacks, such as one
            // built with the char 0 dealer column.
            SBJB2TEAIDecisions eDecision = m_vBehaviourDictionary[sKey];

            // One match action per frame; the next frame rereads the hand and decides again.
            DoBehaviour(eDecision, tPlayer);
        }
    }

    /// <summary>
    /// Turns a table decision into one call on the match, bent by m_fAIDecisionEfficacy. Each call
    /// draws one threshold in 0.3..0.7, and the skill check passes when the efficacy is above it.
    /// The R_ variants first try Insurance when the main hand is active, still holds exactly two
    /// cards, and the AI has coins of at least half its bet. Doubling and splitting require coins
    /// of at least twice the bet.
    /// </summary>
    private void DoBehaviour(SBJB2TEAIDecisions behaviour, Player player)
    {
        int iPlayerId = int.Parse(player.ID);
        SBJB2TEMatch tMatch = GlobalManager.Instance.CurrentMatch;

        float fRandom = UnityEngine.Random.Range(0.3f, 0.7f);

        switch (behaviour)
        {
            // H: hit if the active main hand is worth 10 or more or the skill check passes,
            // otherwise stand. A split hand depends on the check alone.
            case SBJB2TEAIDecisions.H:
            case SBJB2TEAIDecisions.R_H:

                if (behaviour == SBJB2TEAIDecisions.R_H && player.IsMainHandActive && player.TotalCardsInMainHand == 2 && player.Coins >= (player.Bet * .5f))
                {
                    tMatch.Insurance(iPlayerId);
                }
                else if ((player.IsMainHandActive && player.GetHandValue(true) >= 10) || m_fAIDecisionEfficacy > fRandom)
                {
                    tMatch.Hit(iPlayerId);
                }
                else
                {
                    tMatch.Stand(iPlayerId);
                }
                break;

            // S: stand on an active main hand of 19 or more or on a passing check; otherwise
            // double if coins allow, else hit. Example: an efficacy of 0.2 never passes, so a 17
            // doubles when the coins allow it.
            case SBJB2TEAIDecisions.S:
            case SBJB2TEAIDecisions.R_S:

                if (behaviour == SBJB2TEAIDecisions.R_S && player.IsMainHandActive && player.TotalCardsInMainHand == 2 && player.Coins >= (player.Bet * .5f))
                {
                    tMatch.Insurance(iPlayerId);
                }
                else if ((player.IsMainHandActive && player.GetHandValue(true) >= 19) || m_fAIDecisionEfficacy > fRandom)
                {
                    tMatch.Stand(iPlayerId);
                }
                else if (player.Coins >= (player.Bet * 2))
                {
                    tMatch.Double(iPlayerId);
                }
                else
                {
                    tMatch.Hit(iPlayerId);
                }
                break;

            // D_H and D_S: a passing check doubles if coins allow, and otherwise falls back to hit
            // for D_H and stand for D_S; a failing check does the opposite of that fallback.
            case SBJB2TEAIDecisions.D_H:
            case SBJB2TEAIDecisions.D_S:

                if (m_fAIDecisionEfficacy > fRandom)
                {
                    if (player.Coins >= (player.Bet * 2))
                    {
                        tMatch.Double(iPlayerId);
                    }
                    else if (behaviour == SBJB2TEAIDecisions.D_H)
                    {
                        tMatch.Hit(iPlayerId);
                    }
                    else
                    {
                        tMatch.Stand(iPlayerId);
                    }
                }
                else if (behaviour == SBJB2TEAIDecisions.D_H)
                {
                    tMatch.Stand(iPlayerId);
                }
                else
                {
                    tMatch.Hit(iPlayerId);
                }
                break;

            // Pairs: a passing check splits if coins allow, and otherwise hits; a failing check
            // stands for P_H and hits for P and R_P.
            case SBJB2TEAIDecisions.P:
            case SBJB2TEAIDecisions.P_H:
            case SBJB2TEAIDecisions.R_P:

                if (behaviour == SBJB2TEAIDecisions.R_P && player.IsMainHandActive && player.TotalCardsInMainHand == 2 && player.Coins >= (player.Bet * .5f))
                {
                    tMatch.Insurance(iPlayerId);
                }
                else if (m_fAIDecisionEfficacy > fRandom)
                {
                    if (player.Coins >= (player.Bet * 2))
                    {
                        tMatch.Split(iPlayerId);
                    }
                    else
                    {
                        tMatch.Hit(iPlayerId);
                    }
                }
                else if (behaviour == SBJB2TEAIDecisions.P_H)
                {
                    tMatch.Stand(iPlayerId);
                }
                else
                {
                    tMatch.Hit(iPlayerId);
                }
                break;
        }
    }

    /// <summary>
    /// Counts the 5 second dealer reveal down by frame time and ends the dealer turn once, at the
    /// frame where the timer crosses zero. At 0 the timer does nothing, so this relies on EndTurn
    /// having set it when the state began.
    /// </summary>
    private void UpdateShowingDealerCards()
    {
        if (m_fStateTimer > 0)
        {
            m_fStateTimer -= Time.deltaTime;
            if (m_fStateTimer <= 0)
            {
                EndTurn();
            }
        }
    }

    /// <summary>
    /// Clears the per-match state so Update waits for the arena again; the match object itself is
    /// left untouched.
    /// </summary>
    public void ResetMatch()
    {
        m_fStateTimer = 0;
        m_bWasMyPlayerBetAccepted = false;
        IsMatchReady = false;
    }

    /// <summary>
    /// Builds a new offline match: the local player with ID 0 and InitialMyPlayerCoins, then
    /// _iNumAIPlayers AI players with IDs 1..n and InitialOtherPlayerCoins, each on a character not
    /// yet used. The deck is shuffled once here, before any round.
    /// </summary>
    public SBJB2TEMatch CreateMatch(SBJB2TEMatchType _kMatchType, int _iNumAIPlayers = 0, CharacterInfo _opponentInfo = null)
    {
        ResetMatch();

        SBJB2TEMatch tMatch = new SBJB2TEMatch("Offline", _kMatchType);

        SBJB2TECharacters kPlayerCharacter = GlobalManager.Instance.MyUserCharacter;

        CharacterInfo tPlayerCharacterInfo = GlobalManager.Instance.GetCharacterInfo(kPlayerCharacter);

        string strPlayerDisplayName = null;

        // In warm-up the user name is shown; otherwise, or when that name is null, the character's
        // name is shown.
        if (GlobalManager.Instance.IsWarmUpEnabled) //USE WARM UP NAME
        {
            strPlayerDisplayName = GlobalManager.Instance.MyUserName;
        }

        if (strPlayerDisplayName == null)
        {
            strPlayerDisplayName = tPlayerCharacterInfo.Name;
        }

        // ID 0 matters because turn lookups use indexes from 0 as user IDs. The character passed
        // to the constructor is replaced on the next line.
        Player tPlayer = new Player("0", strPlayerDisplayName, SBJB2TECharacters.DIETER); //IMPORTANT ID 0
        tPlayer.Character = GlobalManager.Instance.MyUserCharacter;
        tPlayer.Coins = InitialMyPlayerCoins;

        tMatch.OnMatchPlayerConnected(tPlayer);

        DeckModule.Shuffle(3); //SHUFFLE CARDS FIRST TIME

        if (_iNumAIPlayers > 0)
        {
            // Used flags are indexed by the enum's integer value, which assumes the character
            // values run 0..Length-1; the local player's character is marked first.
            string[] vAllCharacters = Enum.GetNames(typeof(SBJB2TECharacters));
            bool[] vIsPlayerUsed = new bool[vAllCharacters.Length];
            vIsPlayerUsed[(int)tPlayer.Character] = true;

            for (int iPlayerIndex = 0; iPlayerIndex < _iNumAIPlayers; iPlayerIndex++)
            {
                // A one-opponent match that is given an opponent uses that character instead of a
                // random one.
                if (iPlayerIndex == 0 && _iNumAIPlayers == 1 && _opponentInfo != null) //ASSIGN THE OPPONENT CHARACTER
                {
                    tPlayerCharacterInfo = _opponentInfo;
                }
                else
                {
                    int iRandIndex = -1;
                    do
                    {
                        // Unity's integer Random.Range excludes its upper bound, so picks run from
                        // 0 to Length-2. The loop retries until it finds an unused character, so
                        // the AI count must stay below the number of free characters in that
                        // range.
                        iRandIndex = UnityEngine.Random.Range(0, vIsPlayerUsed.Length - 1);
                    }
                    while (vIsPlayerUsed[iRandIndex]);

                    kPlayerCharacter = (SBJB2TECharacters)iRandIndex;

                    tPlayerCharacterInfo = GlobalManager.Instance.GetCharacterInfo(kPlayerCharacter);
                }

                Player tOtherPlayer = new Player((iPlayerIndex + 1).ToString(), tPlayerCharacterInfo.Name, SBJB2TECharacters.DIETER);
                tOtherPlayer.Character = tPlayerCharacterInfo.Key;
                tOtherPlayer.Coins = InitialOtherPlayerCoins;

                tMatch.OnMatchPlayerConnected(tOtherPlayer);
                // Marking the character after the player is created also covers a supplied
                // opponent, so it cannot be picked again.
                vIsPlayerUsed[(int)tOtherPlayer.Character] = true; //MARK AS USED

                Debug.Log("<b>Participant added to offline match</b> " + tOtherPlayer.ID + ":" + tPlayerCharacterInfo.KeyName + ":" + tOtherPlayer.DisplayName);
            }
        }

        tMatch.SetLocation(GlobalManager.Instance.MyLocation);

        return tMatch;
    }

    /// <summary>
    /// Called by Update once the arena is ready. NumRound is set to 0 so NewRound makes it 1,
    /// IsMatchReady stops Update from seating players again, and the closing EndTurn starts the
    /// turn order of the bet phase.
    /// </summary>
    public void StartFirstRound()
    {
        SBJB2TEMatch tMatch = GlobalManager.Instance.CurrentMatch;
        tMatch.OnJoined();
        tMatch.NumRound = 0;
        NewRound();
        IsMatchReady = true;
        EndTurn(); //Dealer BETS START
    }

    /// <summary>
    /// Starts a round in WAITING_BETS. It counts the round, reshuffles every third round (3, 6, 9
    /// and so on), resets the turn index to -1 and the local bet flag, zeroes every bet, and sets
    /// the AI skill values.
    /// </summary>
    private void NewRound()
    {
        SBJB2TEMatch tMatch = GlobalManager.Instance.CurrentMatch;

        tMatch.NumRound++;

        if (tMatch.NumRound % 3 == 0)
        {
            DeckModule.Shuffle(3);
        }

        tMatch.SetState("WAITING_BETS");
        tMatch.PlayerTurnIndex = -1;
        m_bWasMyPlayerBetAccepted = false;

        float fMin = 0f;
        float fMax = 1f;
        float fAmplitude = .5f;

        // Players are looked up by IDs 0..NumberOfPlayersPlaying-1. The skill values are single
        // fields, so each AI player rewrites them and the values drawn for the last one apply to
        // all.
        for (int i = 0; i < tMatch.NumberOfPlayersPlaying; i++)
        {
            Player tPlayer = tMatch.GetPlayerByUserID(i.ToString());

            if (GlobalManager.isLoaded && tPlayer != null)
            {
                tPlayer.Bet = 0;

                if (!tPlayer.ID.Equals(GlobalManager.Instance.MyID))
                {
                    // The skill values come from one of three sources: the inspector values when
                    // they are forced in an editor or beta build, progress-based random values
                    // when m_bAIEnabled is true, and otherwise fixed values of 1 and 0.5.
                    if (GlobalManager.isLoaded && GlobalManager.Instance.IsEditorOrVersionBeta && CheatForceCustomAIValues)
                    {
                        m_fAIDecisionEfficacy = AIDecisionEfficacy;
                        m_fAIBetEconomy = AIBetEconomy;
                    }
                    else if (m_bAIEnabled)
                    {
                        if (GlobalManager.Instance.SavedGameData != null &&
                            GlobalManager.Instance.SavedGameData.SinglePlayerProgress != null &&
                            GlobalManager.Instance.SavedGameData.SinglePlayerProgress.Count > 0)
                        {
                            // The weight comes from single-player progress: the index of the first
                            // unwon entry divided by the entry count, or the last index when every
                            // entry is won. Example: won, won, lost, lost gives 2/4 = 0.5.
                            int iLastWinnedIndex = GlobalManager.Instance.SavedGameData.SinglePlayerProgress.Count - 1;
                            for (int iProgressIndex = 0; iProgressIndex < GlobalManager.Instance.SavedGameData.SinglePlayerProgress.Count; iProgressIndex++)
                            {
                                if (!GlobalManager.Instance.SavedGameData.SinglePlayerProgress[iProgressIndex].Value)
                                {
                                    iLastWinnedIndex = iProgressIndex;
                                    break;
                                }
                            }

                            float fWeight = (float)iLastWinnedIndex / (float)GlobalManager.Instance.SavedGameData.SinglePlayerProgress.Count;
                            float fDownLimitEfficacy, fUpLimitEfficacy;
                            float fDownLimitEconomy, fUpLimitEconomy;

                            fMin = 0;
                            fMax = 1f;
                            fAmplitude = 0.5f;

                            // Efficacy is drawn between a floor scaled by the weight and that
                            // floor plus 0.5, capped at 1. With weight 0.5 the range is 0.5..1.0.
                            fDownLimitEfficacy = fMin + (fWeight * (fMax - fMin));
                            fUpLimitEfficacy = fDownLimitEfficacy + fAmplitude;
                            if (fUpLimitEfficacy > fMax)
                            {
                                fUpLimitEfficacy = fMax;
                            }

                            m_fAIDecisionEfficacy = UnityEngine.Random.Range(fDownLimitEfficacy, fUpLimitEfficacy);

                            fMin = 0.05f;
                            fMax = 1f;
                            fAmplitude = 0.3f;

                            // Economy uses a floor of 0.05 and a band of 0.3. With weight 0.5 the
                            // floor is 0.05 + 0.5 × 0.95 = 0.525, giving 0.525..0.825. More
                            // progress therefore makes the AI play better and stake less.
                            fDownLimitEconomy = fMin + (fWeight * (fMax - fMin));
                            fUpLimitEconomy = fDownLimitEconomy + fAmplitude;
                            if (fUpLimitEconomy > fMax)
                            {
                                fUpLimitEconomy = fMax;
                            }

                            m_fAIBetEconomy = UnityEngine.Random.Range(fDownLimitEconomy, fUpLimitEconomy);

                            // The values are written back to the inspector fields so the values in
                            // use can be seen there.
                            AIDecisionEfficacy = m_fAIDecisionEfficacy;
                            AIBetEconomy = m_fAIBetEconomy;
                        }
                    }
                    else //VERSION BETA BUT NOT IN SINGLE PLAYER (ONE AGAINST ONE OPPONENTS)
                    {
                        m_fAIDecisionEfficacy = 1f;
                        m_fAIBetEconomy = .5f;

                        AIDecisionEfficacy = m_fAIDecisionEfficacy;
                        AIBetEconomy = m_fAIBetEconomy;
                    }

                    Debug.Log("<b>AIDecisionEfficacy</b> determinated for " + tPlayer.ID + ": " + m_fAIDecisionEfficacy);
                    Debug.Log("<b>AIBetEconomy</b> determinated for " + tPlayer.ID + ": " + m_fAIBetEconomy);
                }
            }
        }
    }

    /// <summary>
    /// Advances the turn. When the dealer's turn ends, the state moves on: WAITING_BETS goes to
    /// PLAYING from index 0, PLAYING goes to SHOWING_DEALER_CARDS with a 5 second timer, and
    /// SHOWING_DEALER_CARDS goes to a new round from index 0. Any other turn moves to the next
    /// index. PlayerTurn is then rewritten from the new index, either as "DEALER" or as the ID of
    /// the player found by that index, which must exist because its ID is read directly.
    /// </summary>
    public void EndTurn()
    {
        SBJB2TEMatch tCurrentMatch = GlobalManager.Instance.CurrentMatch;
        if (GlobalManager.Instance.IsDealerTurn()) //DEALER TURN ENDED?
        {
            if (tCurrentMatch.MatchState == SBJB2TEMatchState.WAITING_BETS)
            {
                tCurrentMatch.SetState("PLAYING");
                tCurrentMatch.PlayerTurnIndex = 0;
            }
            else if (tCurrentMatch.MatchState == SBJB2TEMatchState.PLAYING)
            {
                tCurrentMatch.SetState("SHOWING_DEALER_CARDS");
                m_fStateTimer = 5;
            }
            else if (tCurrentMatch.MatchState == SBJB2TEMatchState.SHOWING_DEALER_CARDS)
            {
                // NewRound sets the index to -1, and it is put back to 0 right after.
                NewRound();
                tCurrentMatch.PlayerTurnIndex = 0;
            }
        }
        else //NOT DEALER
        {
            tCurrentMatch.PlayerTurnIndex++;
        }

        if (GlobalManager.Instance.IsDealerTurn())
        {
            tCurrentMatch.PlayerTurn = "DEALER";
        }
        else
        {
            tCurrentMatch.PlayerTurn = tCurrentMatch.GetPlayerByUserID(tCurrentMatch.PlayerTurnIndex.ToString()).ID;
        }
    }

    /// <summary>
    /// Records a bet for the player whose ID is this index. The accepted flag is set only during
    /// the local player's turn, and that flag is what lets WAITING_BETS proceed.
    /// </summary>
    public void SetPlayerBet(int _iPlayerIndex, int _iYourBet)
    {
        GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(_iPlayerIndex.ToString()).Bet = _iYourBet;

        if (GlobalManager.Instance.IsPlayerTurn()) //MY TURN
        {
            m_bWasMyPlayerBetAccepted = true;
        }
    }

    /// <summary>
    /// Deals the next deck card to the player's active hand and sends ASSIGNED_CARD with the new
    /// card's position in that hand, the card count minus one. Cheats apply only in editor or beta
    /// builds during the local player's turn, and every rejected card is drawn and dropped.
    /// </summary>
    public void AssignCardToPlayer(int _playerId)
    {
        Player tPlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(_playerId.ToString());

        Card crdAssigned = null;

        if (GlobalManager.isLoaded && GlobalManager.Instance.IsEditorOrVersionBeta && GlobalManager.Instance.IsPlayerTurn())
        {
            if (CheatForceMyPlayerInitialBJ)
            {
                // Blackjack cheat: with an empty main hand the inner loop redraws until it gets an
                // ace; with one card the outer loop redraws until it gets a J, K or Q. For any
                // other hand size the first card drawn is kept.
                do
                {
                    do
                    {
                        crdAssigned = new Card(DeckModule.GetNextCard());
                    } while (tPlayer.IsMainHandActive && tPlayer.TotalCardsInMainHand == 0 && crdAssigned.Type != SBJB2TECardType.ACE);
                } while (tPlayer.TotalCardsInMainHand == 1 && (crdAssigned.Type != SBJB2TECardType.J && crdAssigned.Type != SBJB2TECardType.K && crdAssigned.Type != SBJB2TECardType.Q));
            }
            else if (CheatForceMyPlayerInitialSplit)
            {
                // Split cheat: while the main hand is active, holds one card and no split hand
                // exists, cards are redrawn until one matches the type of the first card.
                do
                {
                    crdAssigned = new Card(DeckModule.GetNextCard());
                } while (tPlayer.IsMainHandActive && (tPlayer.TotalCardsInSplittedHand == 0 && (tPlayer.TotalCardsInMainHand == 1 && crdAssigned.Type != tPlayer.GetCard(0, true).Type)));
            }
        }

        // When no cheat chose a card, the next card is taken.
        if (crdAssigned == null)
        {
            crdAssigned = new Card(DeckModule.GetNextCard());
        }

        tPlayer.AddCard(crdAssigned, tPlayer.IsMainHandActive);

        SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.ASSIGNED_CARD, tPlayer.ID, (tPlayer.IsMainHandActive ? tPlayer.TotalCardsInMainHand - 1 : tPlayer.TotalCardsInSplittedHand - 1), tPlayer.IsMainHandActive);
    }

    /// <summary>
    /// Deals the next card to the dealer and sends ASSIGNED_CARD with NumberOfPlayersPlaying as the
    /// seat number and the new card's position in the dealer's hand.
    /// </summary>
    public void AssignCardToDealer()
    {
        SBJB2TEMatch tCurrentMatch = GlobalManager.Instance.CurrentMatch;

        Card crdAssigned = null;

        if (GlobalManager.isLoaded && GlobalManager.Instance.IsEditorOrVersionBeta)
        {
            // Insurance cheat: the dealer's first card is redrawn until it is an ace.
            if (CheatForceDealerInsurance)
            {
                do
                {
                    crdAssigned = new Card(DeckModule.GetNextCard());
                } while (tCurrentMatch.DealerCards.Count == 0 && crdAssigned.Type != SBJB2TECardType.ACE);
            }
            // This check is not an else, so with both flags set the blackjack loop runs as well
            // and its card replaces the one chosen above. It forces an ace as the first card and a
            // J, K or Q as the second.
            if (CheatForceDealerBJ)
            {
                do
                {
                    do
                    {
                        crdAssigned = new Card(DeckModule.GetNextCard());
                    } while (tCurrentMatch.DealerCards.Count == 0 && crdAssigned.Type != SBJB2TECardType.ACE);
                } while (tCurrentMatch.DealerCards.Count == 1 && (crdAssigned.Type != SBJB2TECardType.J && crdAssigned.Type != SBJB2TECardType.K && crdAssigned.Type != SBJB2TECardType.Q));
            }
        }

        if (crdAssigned == null)
        {
            crdAssigned = new Card(DeckModule.GetNextCard());
        }

        tCurrentMatch.AddDealerCard(crdAssigned);
        SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.ASSIGNED_CARD, tCurrentMatch.NumberOfPlayersPlaying, tCurrentMatch.DealerCards.Count - 1);
    }

    /// <summary>
    /// Moves the second card of the main hand into the split hand. Both cards are read, the main
    /// hand is cleared, the first card goes back to the main hand and the second to the split hand,
    /// so the main hand must hold at least two cards.
    /// </summary>
    public void Split(int _iPlayerIndex)
    {
        Player tPlayer = GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(_iPlayerIndex.ToString());
        Card crdFirst = tPlayer.GetCard(0, true);
        Card crdSecond = tPlayer.GetCard(1, true);
        tPlayer.ClearMainHand();
        tPlayer.AddCard(crdFirst, true);
        tPlayer.AddCard(crdSecond, false);
    }

    /// <summary>
    /// Calls SitOnTable(-1) for every player, unlike the seat numbers from 0 upward that Update
    /// assigns.
    /// </summary>
    internal void KickOutAllPlayers()
    {
        List<Player> tPlayers = GlobalManager.Instance.CurrentMatch.GetPlayers();
        foreach (Player tPlayer in tPlayers)
        {
            tPlayer.SitOnTable(-1);
        }
    }
}

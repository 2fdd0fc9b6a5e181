/*
 * Drives one seat's HUD at a blackjack table. Start caches the child objects by name, and the
 * canvas then waits for a PlayerConnected event whose table slot matches PlayerIDInTable. At that
 * point OnPlayerEntersMatch binds the Player, loads its character sprites and subscribes to round,
 * notification and leaderboard events. Each frame, Update reads the bound Player and
 * GlobalManager's current match to refresh the bet text, coin counter, turn markers, timer bar and
 * rank polling. Player notifications drive deal tweens, result displays, animations, sounds and
 * achievement counters. Reset clears the per-round visuals on Start, on entering, and on every
 * NewRound, and OnPlayerExitsMatch unbinds the player and removes the per-player listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


public class PlayerCanvasController : MonoBehaviour {
	//***********************************************************************************************************
	// CONSTANTS
	//***********************************************************************************************************
	
	private const int 	PLAYER_ANIMATION_LOOPS = 3;
	/// <summary>
	/// Seconds the chat balloon stays visible after a message arrives; Update counts this down.
	/// </summary>
	private const float	CHAT_SHOW_TIME = 3f;
	
	//***********************************************************************************************************
	// VARIABLES
	//***********************************************************************************************************

	public int							PlayerIDInTable;
	/// <summary>
	/// When false, LeanForwardAnimation and LeanBackwardAnimation do nothing.
	/// </summary>
	public bool							AreLeanAnimationsEnabled;
	
	private GameObject					CharacterGO;
	private Image						CharacterImage;
	private AnimationController			CharacterAnimation;
	private GameObject					BetGO;
	private Text						BetText;
	private GameObject					TurnAGO;
	private GameObject					TotalAGO;
	private Text						TotalAText;
	private GameObject					TurnBGO;
	private GameObject					TotalBGO;
	private Text						TotalBText;
	private GameObject					BarGO;
	private Text						CharacterNameText;
	private GameObject					MyTurnGO;
	private GameObject					MyTurnBaseGO;
	private GameObject					MyTurnTimeleftGO;
	private GameObject					MyTurnRankingGO;
	private GameObject					MyRankGO;
	private Text						RankText;
	private GameObject					LifeGO;
	private Text						CoinsText;
	/// <summary>
	/// Overwritten in Start with the coin text's scene colour, then restored whenever the player
	/// holds more than 500 coins so the red pulse stops.
	/// </summary>
	private Color						m_RedAlertInitialColor 		= Color.white;
	private GameObject					TimeleftGO;
	private GameObject					TimeleftBarGO;
	/// <summary>
	/// Width of the timer bar at full time; set only in online matches, where Update scales the bar
	/// against it.
	/// </summary>
	private float						m_fTimeleftBarFullWidth;
	private Image						FlagImage;
	private Image						InsuranceImage;
	private Image						BlackjackImage;
	private GameObject					NotificationGO;
	private Text						NotificationText;
	private GameObject					ChatBalloonGO;
	private Text						ChatText;
	private GameObject					CardsAParentGO;
	/// <summary>
	/// Main-hand card slots, kept in the child order of the CardsA object.
	/// </summary>
	private	List<GameObject>			CardsA;
	private GameObject					CardsATotalGO;
	private GameObject					CardsBParentGO;
	/// <summary>
	/// Split-hand card slots, kept in the child order of the CardsB object.
	/// </summary>
	private	List<GameObject>			CardsB;
	private GameObject					CardsBTotalGO;
	/// <summary>
	/// The dealer's Character object, used as the start or end point of coin flights.
	/// </summary>
	private GameObject 					BankReferenceGO;
	private GameObject 					CoinsReferenceGO;
	/// <summary>
	/// Coin objects taken from the Coins children; the index of each one is tied to an amount
	/// threshold in ScheduleCoinsAnimation.
	/// </summary>
	private GameObject[] 				CoinsAnimation;
	/// <summary>
	/// Anchored x of the middle child of CardsA; every dealt card starts from this x, in both
	/// hands.
	/// </summary>
	private float						m_fDealPositionX;
	
	/// <summary>
	/// Null while the seat is empty; Update and most handlers return early in that case.
	/// </summary>
	private Player						m_MyPlayer;
	/// <summary>
	/// World x of the canvas before it slides in; OnPlayerExitsMatch slides it back here.
	/// </summary>
	private float						m_fInitialPosition;
	
	/// <summary>
	/// Green and blue channel of the coin text while it pulses red; it rises and falls by
	/// Time.deltaTime each frame.
	/// </summary>
	private float						m_fRedAlert;
	private bool						m_bIsRedAlertDown;
	
	/// <summary>
	/// Seconds left before the chat balloon hides; zero or below means no countdown is running.
	/// </summary>
	private float						m_fShowChatTimeLeft;
	
	/// <summary>
	/// Non-null while a card deal tween runs; OnCompleteDealAnimation clears it, and while it is
	/// set a newly assigned card skips its own tween.
	/// </summary>
	private Tweener						m_currentDealAnimation;
	/// <summary>
	/// Null means the warm-up "∞" animation has not started; Update starts it at most once per
	/// bound player.
	/// </summary>
	private Sequence					m_currentWarmUpSequence;
	
	//Round result
	private float						m_fCurrentBetResultTimer;
	/// <summary>
	/// Coin amount of the last result, as text; Update alternates it with WIN or LOSE and
	/// UpdateRoundCoins parses it. When it is null, no alternation happens.
	/// </summary>
	private string						m_sCurrentBetResultCoins;
	/// <summary>
	/// Set by a DOUBLE_DOWN notification and cleared by Reset; a WIN in the same round then counts
	/// toward the double-down achievement.
	/// </summary>
	private bool						m_wasDoubleDownSelected;

	/// <summary>
	/// Seconds until the next rank request; it is set to 30 after each request.
	/// </summary>
	private float						m_rankingCheckingTimer;
	private bool						m_isRankingCheckingEnabled;
	/// <summary>
	/// While true, UpdateRanking stops counting down; both rank result handlers clear it.
	/// </summary>
	private bool						m_isRankingCheckingPetitionPending;
	/// <summary>
	/// Whether the local player's character animation was playing on the previous frame, so that
	/// start and end events are sent only on a change.
	/// </summary>
	private bool						m_bIsMyPlayerAnimationPlaying;

	//***********************************************************************************************************
	// FUNCTIONS
	//***********************************************************************************************************

	// Use this for initialization
	void Start () {
		// The hierarchy must contain every child looked up below under these exact names; Start
		// does no fallback.
		CharacterGO = transform.FindChild("Character").gameObject;
		CharacterImage = CharacterGO.GetComponent<Image>();
		CharacterAnimation = CharacterGO.GetComponent<AnimationController>();
		
		CardsAParentGO = transform.FindChild("CardsA").gameObject;
		CardsA = new List<GameObject>();
		// Sorts the CardsA children by name prefix: "Card" children become hand slots, and the
		// "Total" and "Turn" children become the total and turn markers.
		for( int iTrav = 0; iTrav < CardsAParentGO.transform.childCount; ++iTrav ) {
			GameObject child = CardsAParentGO.transform.GetChild( iTrav ).gameObject;
			
			if( child != null ) {
				if( child.name.StartsWith( "Card" ) ) {
					CardsA.Add( child );
				} else if( child.name.StartsWith( "Total" ) ) {
					TotalAGO = child;
				} else if( child.name.StartsWith( "Turn" ) ) {
					TurnAGO = child;
				}
			}
			// Takes the middle child by index, counting every child and not only cards. For
			// example, with 9 children, (9 - 1) / 2 = 4, so child 4's anchored x becomes the deal
			// start.
			if(iTrav == (CardsAParentGO.transform.childCount -1) / 2) {
				RectTransform rt = child.GetComponent<RectTransform>();
				if(rt != null) {
					m_fDealPositionX = rt.anchoredPosition.x;
				}
			}
		}
		// Needs a "Total" child under CardsA; otherwise TotalAGO is null here.
		TotalAText = TotalAGO.GetComponentInChildren<Text>();
		CardsBParentGO = transform.FindChild("CardsB").gameObject;
		CardsB = new List<GameObject>();
		// Same sorting as for CardsA; the split hand reuses the deal x taken from CardsA.
		for( int iTrav = 0; iTrav < CardsBParentGO.transform.childCount; ++iTrav ) {
			GameObject child = CardsBParentGO.transform.GetChild( iTrav ).gameObject;
			
			if( child != null ) {
				if( child.name.StartsWith( "Card" ) ) {
					CardsB.Add( child );
				} else if( child.name.StartsWith( "Total" ) ) {
					TotalBGO = child;
				} else if( child.name.StartsWith( "Turn" ) ) {
					TurnBGO = child;
				}
			}
		}
		TotalBText = TotalBGO.GetComponentInChildren<Text>();
		
		Transform HUD = transform.FindChild("HUD");
		BetGO = HUD.FindChild("Bet").gameObject;
		BetText = BetGO.transform.FindChild("Value").GetComponent<Text>();
		BarGO = HUD.FindChild("Bar").gameObject;
		CharacterNameText = BarGO.transform.FindChild("Character_Name").GetComponent<Text>();
		MyTurnGO = HUD.FindChild("MyTurn").gameObject;
		MyTurnBaseGO = MyTurnGO.transform.FindChild("Base").gameObject;
		MyTurnTimeleftGO = MyTurnGO.transform.FindChild("Timeleft").gameObject;
		MyTurnRankingGO = MyTurnGO.transform.FindChild("Ranking").gameObject;
		MyRankGO = HUD.FindChild("MyLevel").gameObject;
		// Shows "-" until OnGotPlayerRankSuccess writes a rank.
		RankText = MyRankGO.transform.FindChild("Background").FindChild("Rank").gameObject.GetComponent<Text>();
		RankText.text = "-";
		LifeGO = HUD.FindChild("Life").gameObject;
		CoinsText = LifeGO.transform.FindChild("Value").GetComponent<Text>();
		// Captured before Update's red pulse can change the colour.
		m_RedAlertInitialColor = CoinsText.color;
		
		// Reached through ArenaManager, so its DealerCanvas must exist by the time Start runs.
		BankReferenceGO 		= ArenaManager.Instance.DealerCanvas.transform.Find ("Character").gameObject;
		CoinsReferenceGO 		= LifeGO.transform.FindChild ("Coins").gameObject;

		// Copies the coin children in order, so index 0 is the first child, matching the 50-coin
		// threshold.
		CoinsAnimation = new GameObject[CoinsReferenceGO.transform.childCount];
		for(int i = 0; i < CoinsReferenceGO.transform.childCount; i++)
		{
			GameObject currentCoin = CoinsReferenceGO.transform.GetChild(i).gameObject;
			CoinsAnimation[i] = currentCoin;
		}

		TimeleftGO = HUD.FindChild("TimeleftBar").gameObject;
		// The bar is looked up only in online matches; elsewhere TimeleftBarGO stays null and
		// Update skips resizing it.
		if(GlobalManager.Instance.CurrentMatch.IsOnline) {
			TimeleftBarGO = TimeleftGO.transform.FindChild("Bar").gameObject;
			m_fTimeleftBarFullWidth = TimeleftBarGO.GetComponent<RectTransform>().sizeDelta.x;
		}
		FlagImage = HUD.FindChild("Flag").GetComponent<Image>();

		InsuranceImage = HUD.FindChild("Insurance").GetComponent<Image>();
		BlackjackImage = HUD.FindChild("Blackjack").GetComponent<Image>();
		
		NotificationGO = transform.FindChild("Notification").gameObject;
		NotificationText = NotificationGO.GetComponentInChildren<Text>();

		ChatBalloonGO = transform.FindChild("ChatBalloon").gameObject;
		ChatText = ChatBalloonGO.GetComponentInChildren<Text>();
		ChatBalloonGO.SetActive(false);

		// World-space x recorded before any enter tween moves the canvas.
		m_fInitialPosition = gameObject.transform.position.x;
		
		// Hides the per-match HUD parts; Update shows them again according to match type. Reset
		// comes last because it uses every reference cached above.
		MyTurnTimeleftGO.SetActive( false );
		TimeleftGO.SetActive( false );
		MyTurnRankingGO.SetActive( false );
		MyRankGO.SetActive( false );
		Reset();
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	public void OnEnable()
	{
		// Seat-level events only; the round, notification and leaderboard listeners are added once
		// a player is bound.
		SBJB2TEEventsManager.AddListener( GameEvent.PlayerConnected, OnPlayerCanvasConnected );
		SBJB2TEEventsManager.AddListener( GameEvent.PlayerDisconnected, OnPlayerCanvasDisconnected );

		SBJB2TEEventsManager.AddListener( GameEvent.PlayerTaunt, OnPlayerTaunt );
		SBJB2TEEventsManager.AddListener( GameEvent.ChatArrived, OnChatArrived );
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	public void OnDisable()
	{
		// Removes every listener this class may add, including the per-player ones, whether or not
		// they were added.
		SBJB2TEEventsManager.RemoveListener( GameEvent.PlayerConnected, OnPlayerCanvasConnected );
		SBJB2TEEventsManager.RemoveListener( GameEvent.PlayerDisconnected, OnPlayerCanvasDisconnected );

		SBJB2TEEventsManager.RemoveListener( GameEvent.PlayerTaunt, OnPlayerTaunt );
		SBJB2TEEventsManager.RemoveListener( GameEvent.ChatArrived, OnChatArrived );
		
		SBJB2TEEventsManager.RemoveListener( GameEvent.NewRound, OnNewRound );
		SBJB2TEEventsManager.RemoveListener( GameEvent.GameplayPlayerNotification, OnPlayerNotification );

		SBJB2TEEventsManager.RemoveListener( GameEvent.LeaderboardsGotPlayerRankSuccess, OnGotPlayerRankSuccess );
		SBJB2TEEventsManager.RemoveListener( GameEvent.LeaderboardsGotPlayerRankFails, OnGotPlayerRankFails );
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private bool OnPlayerCanvasConnected (GameEvent gameEvent, object[] param) {
		// The first parameter is expected to be a Player.
		Player player = param[0] as Player;
		// Negative slots are ignored; only a player seated in this canvas's slot is bound.
		if( player.TableSlot >= 0 && PlayerIDInTable == player.TableSlot ) {
			if( m_MyPlayer == null ) {
				Debug.Log("<b>PlayerCanvas.OnPlayerCanvasConnected</b> PlayerIDInTable: " + PlayerIDInTable);
				OnPlayerEntersMatch(player);
				
				// Returns true only when this canvas bound the player; every other path returns
				// false.
				return true;
			} else {
				// The seat is already taken, so the existing binding is kept and only a log is
				// written.
				Debug.Log("<b>PlayerCanvas.OnPlayerCanvasConnected</b> Error, player " + m_MyPlayer.ID + " was assigned to this canvas: " + PlayerIDInTable);
			}
		}
		
		return false;
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private bool OnPlayerCanvasDisconnected (GameEvent gameEvent, object[] param) {
		Player player = param[0] as Player;
		if( m_MyPlayer != null ) {
			// Both the slot and the player ID must match before the seat is cleared.
			if( player.TableSlot == PlayerIDInTable && player.ID.Equals( m_MyPlayer.ID ) ) {
				Debug.Log("<b>PlayerCanvas.OnPlayerCanvasDisconnected</b> PlayerIDInTable: " + PlayerIDInTable);
				OnPlayerExitsMatch();
			} else {
				Debug.Log("<b>PlayerCanvas.OnPlayerCanvasDisconnected</b> Error - IDInTable: " + player.TableSlot + " CanvasIDInTable: " + PlayerIDInTable + " RequestedPlayerID: " + player.ID + " CanvasPlayerID " + m_MyPlayer.ID);
			}
		}
		
		return false;
	}

	//-----------------------------------------------------------------------------------------------------------
 
	public void OnPlayerEntersMatch (Player _myPlayer) {
		// A null player is ignored and the canvas stays unbound.
		if ( _myPlayer != null ) {
			
			// Single player/Simply/Champ
			if (SBJB2TEMatchType.SINGLE_PLAYER.Equals(GlobalManager.Instance.CurrentMatch.MatchType) ||
				SBJB2TEMatchType.SIMPLY_BLACKJACK.Equals(GlobalManager.Instance.CurrentMatch.MatchType) ||
				SBJB2TEMatchType.WORLD_CHAMPIONSHIP.Equals(GlobalManager.Instance.CurrentMatch.MatchType)) {
				// In these three match types the seat moves to y = -270, both hands are raised,
				// and their cards are scaled to 1.4.
				RectTransform rect = this.GetComponent<RectTransform>();
				rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -270f);
				
				// Check CardsA
				RectTransform rect2 = CardsAParentGO.GetComponent<RectTransform>();
				rect2.anchoredPosition = new Vector2(rect2.anchoredPosition.x, 240f);
				foreach (GameObject card in CardsA) {
					card.transform.localScale = new Vector2(1.4f, 1.4f);
				}
				
				// Check CardsB
				RectTransform rect3 = CardsBParentGO.GetComponent<RectTransform>();
				rect3.anchoredPosition = new Vector2(rect3.anchoredPosition.x, 100f);
				foreach (GameObject card in CardsB) {
					card.transform.localScale = new Vector2(1.4f, 1.4f);
				}
			}

			// Slides the seat to anchored x 0 over half a second; the exit slide uses world x
			// instead.
			gameObject.GetComponent<RectTransform>().DOAnchorPosX(0.0f, 0.5f).SetEase (Ease.Linear);
			m_MyPlayer = _myPlayer;
			
			CharacterInfo characterInfo = GlobalManager.Instance.GetCharacterInfo( m_MyPlayer.Character );
            CharacterNameText.text = m_MyPlayer.DisplayName;
			// Country names starting with "USA_" all share one "usa" flag; any other country uses
			// its lowercased enum name.
			String countryName = characterInfo.Country.ToString().StartsWith("USA_") ? "usa" : characterInfo.Country.ToString().ToLower();
			FlagImage.sprite = ResourcesManager.Instance.GetSprite("flag_"+ countryName+"_big");
			// For several keys AddSprites is called twice: first with the result strip, then with
			// an idle strip.
			CharacterAnimation.AddSprites( "blackjack", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_blackjack" ) );
			CharacterAnimation.AddSprites( "blackjack", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_idle_1" ) );
			CharacterAnimation.AddSprites( "defeat", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_defeat" ) );
			CharacterAnimation.AddSprites( "defeat", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_idle_1" ) );
			CharacterAnimation.AddSprites( "final_defeat", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_defeat" ) );
			CharacterAnimation.AddSprites( "idle1", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_idle_1" ) );
			CharacterAnimation.AddSprites( "idle2", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_idle_2" ) );
			CharacterAnimation.AddSprites( "idle3", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_idle_3" ) );
			CharacterAnimation.AddSprites( "taunt", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_taunt" ) );
			CharacterAnimation.AddSprites( "taunt", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_idle_3" ) );
			CharacterAnimation.AddSprites( "win", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_win" ) );
			CharacterAnimation.AddSprites( "win", Resources.LoadAll<Sprite>( "Characters/" + characterInfo.KeyName + "/" + characterInfo.KeyName + "_idle_2" ) );
			// The integer Random.Range excludes its upper bound, so this picks idle1, idle2 or
			// idle3.
			PlayAnimation("idle" + Random.Range(1, 4), 1f);
			
			// Per-player subscriptions; OnPlayerExitsMatch and OnDisable remove them.
			SBJB2TEEventsManager.AddListener( GameEvent.NewRound, OnNewRound );
			SBJB2TEEventsManager.AddListener( GameEvent.GameplayPlayerNotification, OnPlayerNotification );
			

			// Runs after m_MyPlayer is set, so Reset fills the coins and plays its own random idle
			// outside warm-up, replacing the idle chosen above.
			Reset();
			if(GlobalManager.isLoaded && !GlobalManager.Instance.IsWarmUpEnabled)
			{
				// Outside warm-up, negative coins show as 0; in warm-up the localized WARMUP_MODE
				// term is shown instead.
				CoinsText.text = Math.Max(0, m_MyPlayer.Coins).ToString();
			}
			else
			{
				CoinsText.text = LocalizationManager.GetTermTranslation("WARMUP_MODE");
			}
			// Clearing the sequence lets Update start a fresh warm-up animation for the new
			// player.
			m_currentWarmUpSequence = null;

			// Rank polling runs only in Simply Blackjack, World Championship and unranked versus
			// matches. Setting the timer to 0 makes the first request go out on the next Update
			// that reaches UpdateRanking.
			m_isRankingCheckingEnabled = SBJB2TEMatchType.SIMPLY_BLACKJACK.Equals(GlobalManager.Instance.CurrentMatch.MatchType) ||
			                             SBJB2TEMatchType.WORLD_CHAMPIONSHIP.Equals(GlobalManager.Instance.CurrentMatch.MatchType) ||
				SBJB2TEMatchType.VS_UNRANKED.Equals(GlobalManager.Instance.CurrentMatch.MatchType);
			if (m_isRankingCheckingEnabled) {
				SBJB2TEEventsManager.AddListener(GameEvent.LeaderboardsGotPlayerRankSuccess, OnGotPlayerRankSuccess);
				SBJB2TEEventsManager.AddListener(GameEvent.LeaderboardsGotPlayerRankFails, OnGotPlayerRankFails);
				m_rankingCheckingTimer = 0;
				m_isRankingCheckingPetitionPending = false;
			}
			
			Debug.Log("<b>PlayerCanvas.OnPlayerEntersMatch</b> player " + m_MyPlayer.ID + " assigned to canvas " + PlayerIDInTable);
		}
	}

	//-----------------------------------------------------------------------------------------------------------

	private bool OnGotPlayerRankSuccess(GameEvent gameEvent, object[] param) {
		// Expects three parameters: player ID, rank and country code; shorter arrays update
		// nothing.
		if (GlobalManager.isLoaded && GlobalManager.Instance.CurrentMatch != null && param.Length >= 3) {

			string playerId = (string) param[0];
			int rank = (int) param[1];

			string ownPlayerId = m_MyPlayer.ID;
			// In Simply Blackjack the rank belongs to the local online account, not to the seat
			// player's ID.
			if (SBJB2TEMatchType.SIMPLY_BLACKJACK.Equals (GlobalManager.Instance.CurrentMatch.MatchType)) {
				ownPlayerId = GlobalManager.Instance.MyOnlineID;
			}

			if (ownPlayerId.Equals(playerId)) {

				// The rank text is written only while the rank badge is active in the hierarchy.
				if (MyRankGO != null && MyRankGO.activeInHierarchy && RankText != null) {
					RankText.text = rank.ToString ();
				}

				string country = (string)param [2];
				// Loads the flag from GS_Flags/<country> and falls back to GS_Flags/generic when
				// that sprite is missing.
				Sprite flagSprite = Resources.Load<Sprite> ("GS_Flags/" + country);
				if (flagSprite == null) {
					flagSprite = Resources.Load<Sprite> ("GS_Flags/generic");
				}
				if (FlagImage != null) {
					FlagImage.sprite = flagSprite;
				}
			}
		}

		// The pending flag is cleared whatever the outcome, including results meant for other
		// players, so polling resumes.
		m_isRankingCheckingPetitionPending = false;

		return false;
	}

	//-----------------------------------------------------------------------------------------------------------

	private bool OnGotPlayerRankFails(GameEvent gameEvent, object[] param) {
		m_isRankingCheckingPetitionPending = false;
		return false;
	}
	
	//-----------------------------------------------------------------------------------------------------------

	private bool OnChatArrived( GameEvent gameEvent, object[] param ) {
		if( m_MyPlayer == null ) {
			return false;
		}

		// The first parameter is the sender's ID and the second is the message; each new message
		// restarts the 3-second display.
		string playerId = param[0] as string;
		string msg = param[1] as string;
		if (m_MyPlayer.ID.Equals(playerId)) {
			ChatBalloonGO.SetActive(true);
			ChatText.text = msg;
			m_fShowChatTimeLeft = CHAT_SHOW_TIME;
			return true;
		}
		return false;
	}
	
	//-----------------------------------------------------------------------------------------------------------

	private bool OnPlayerTaunt( GameEvent gameEvent, object[] param ) {
		if( m_MyPlayer == null ) {
			return false;
		}
		
		string playerId = param[0] as string;

		// Play the taunt animation only if it corresponds to my player
		if (m_MyPlayer.ID.Equals(playerId)) {
			// Plays the taunt at 0.75 s per frame for three loops, then chains into idle1.
			PlayAnimation("taunt", 0.75f, PLAYER_ANIMATION_LOOPS, "idle1");
			return true;
		}
		return false;
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private void OnPlayerExitsMatch (){
		if ( m_MyPlayer != null){
			// Slides back in world x to the position recorded in Start; an empty seat skips the
			// slide but still runs the cleanup below.
			gameObject.transform.DOMoveX(m_fInitialPosition, 0.5f).SetEase (Ease.Linear);
			Debug.Log("<b>PlayerCanvas.OnPlayerExitsMatch</b> player " + m_MyPlayer.ID + " assigned to canvas " + PlayerIDInTable);
		}
		
		m_MyPlayer = null;
		CharacterAnimation.ClearAnimations();
		// The leaderboard listeners are removed only when they were added, and the flag is then
		// cleared so UpdateRanking stops.
		if (m_isRankingCheckingEnabled) {
			SBJB2TEEventsManager.RemoveListener( GameEvent.LeaderboardsGotPlayerRankSuccess, OnGotPlayerRankSuccess );
			SBJB2TEEventsManager.RemoveListener( GameEvent.LeaderboardsGotPlayerRankFails, OnGotPlayerRankFails );
		}
		m_isRankingCheckingEnabled = false;
		SBJB2TEEventsManager.RemoveListener(GameEvent.NewRound, OnNewRound);
		SBJB2TEEventsManager.RemoveListener( GameEvent.GameplayPlayerNotification, OnPlayerNotification );
    }

	private void OnDestroy() {
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private void UpdateRoundCoins(bool _bAdding) {
		// Moves the coin counter one step per frame toward m_MyPlayer.Coins, with a step size
		// based on the round's result amount. For example, a result of 1200 is above 1000, so the
		// step is 4, and going from 5000 to 5600 takes 150 frames.
		int iValue = 1;
		int iResult = 0;
		// Nothing moves unless the stored result parses to a positive number.
		if( int.TryParse( m_sCurrentBetResultCoins, out iResult ) && iResult > 0) {
			if(iResult > 10000) {
				iValue = 10;
			} else if(iResult > 5000) {
				iValue = 8;
			} else if(iResult > 1000) {
				iValue = 4;
			} else if(iResult > 500) {
				iValue = 3;
			} else if(iResult > 250) {
				iValue = 2;
			}
			
			int iCoins = 0;
			// Non-numeric counter text parses as 0.
			int.TryParse( CoinsText.text, out iCoins );
			if(iCoins == m_MyPlayer.Coins) {
				return;
			} else if(_bAdding) {
				iCoins += iValue;
				// The clamp stops the counter at the real coin total instead of overshooting it;
				// the Max below does the same when counting down.
				iCoins = Math.Min(m_MyPlayer.Coins, iCoins);
			} else {
				iCoins -= iValue;
				iCoins = Math.Max(iCoins, m_MyPlayer.Coins);
			}
			CoinsText.text = "" +  iCoins;
		}
	}

	//-----------------------------------------------------------------------------------------------------------
	
	// Update is called once per frame
	void Update () {
		// An empty seat does no per-frame work.
		if (m_MyPlayer == null ) {
			return;
		}

		// Online, or offline during warm-up, a player who is not in the current round gets the
		// whole HUD hidden and nothing else updates.
		if (GlobalManager.Instance.CurrentMatch.IsOnline ||
			(!GlobalManager.Instance.CurrentMatch.IsOnline && GlobalManager.Instance.IsWarmUpEnabled)) {
			if( !GlobalManager.Instance.CurrentMatch.IsPlayerIDPlayingRound( m_MyPlayer.ID ) ) {
				LifeGO.SetActive( false );
				BetGO.SetActive( false );
				MyTurnTimeleftGO.SetActive( false );
				TimeleftGO.SetActive( false );
				MyTurnRankingGO.SetActive( false );
				MyRankGO.SetActive( false );
				return;
			}
		}
		
		// Check my player animation and notify end of animation
		if (m_MyPlayer.ID.Equals(GlobalManager.Instance.MyID)) {
			if (m_bIsMyPlayerAnimationPlaying) {
				if (!CharacterAnimation.IsPlaying()) {
					m_bIsMyPlayerAnimationPlaying = !m_bIsMyPlayerAnimationPlaying;
					SBJB2TEEventsManager.Send(GameEvent.EndMyPlayerAnimation);
				}
			} else {
				if (CharacterAnimation.IsPlaying()) {
					m_bIsMyPlayerAnimationPlaying = !m_bIsMyPlayerAnimationPlaying;
					SBJB2TEEventsManager.Send(GameEvent.StartMyPlayerAnimation);
				}
			}
		}

		// Update chat show time
		if (m_fShowChatTimeLeft > 0) {
			m_fShowChatTimeLeft -= Time.deltaTime;
			if (m_fShowChatTimeLeft <= 0) {
				ChatBalloonGO.SetActive(false);
			}
		}
		
		// The bet label depends on the round result set by DisplayWin, DisplayLose or DisplayPush;
		// any other result keeps whatever text it already has.
		switch( m_MyPlayer.RoundResult ) {
			case SBJB2TEResultState.UNDEFINED: {
				// Online, other players' bets stay hidden as "???"; otherwise the label shows the
				// bet plus the insurance bet.
				if (GlobalManager.Instance.CurrentMatch.IsOnline && !m_MyPlayer.ID.Equals(GlobalManager.Instance.MyID)) {
					BetText.text = "???";
				} else {
					BetText.text = ( m_MyPlayer.Bet + m_MyPlayer.InsuranceBet ).ToString();
				}
			}
				break;
			case SBJB2TEResultState.WINNER: {
				if(m_sCurrentBetResultCoins != null) {
					// Every 1.5 seconds the label switches between "WIN" and the amount, and
					// outside warm-up the coin counter climbs toward the new total.
					m_fCurrentBetResultTimer += Time.deltaTime;
					if( m_fCurrentBetResultTimer > 1.5f ) {
						if( BetText.text.Equals( "WIN" ) ) {
							BetText.text = m_sCurrentBetResultCoins;
						} else {
							BetText.text = "WIN";
						}
						m_fCurrentBetResultTimer = 0.0f;
					}
					if(GlobalManager.isLoaded && !GlobalManager.Instance.IsWarmUpEnabled) {
						UpdateRoundCoins(true);
					}
				}
			}
				break;
			case SBJB2TEResultState.LOSER: {
				if( m_sCurrentBetResultCoins != null ) {
					// Same alternation as for a win but with "LOSE", and the coin counter counts
					// down.
					m_fCurrentBetResultTimer += Time.deltaTime;
					if( m_fCurrentBetResultTimer > 1.5f ) {
						if( BetText.text.Equals( "LOSE" ) ) {
							BetText.text = m_sCurrentBetResultCoins;
						} else {
							BetText.text = "LOSE";
						}
						m_fCurrentBetResultTimer = 0.0f;
					}
					if(GlobalManager.isLoaded && !GlobalManager.Instance.IsWarmUpEnabled) {
						UpdateRoundCoins(false);
					}
				}
			}
				break;
			default: {
				

			}
				break;
		}
		
		// At 500 coins or fewer, m_fRedAlert swings between about 0.5 - coins/1000 and 1 at one
		// unit per second. For example, at 200 coins it runs between 0.3 and 1, so the text pulses
		// from (1, 0.3, 0.3) to white.
		int iCoins = Math.Max( 0, m_MyPlayer.Coins );
		if( GlobalManager.isLoaded && !GlobalManager.Instance.IsWarmUpEnabled ) {
			// If less than 500 coins, glow
			if( iCoins <= 500 ) {
				if( m_fRedAlert > 1 ) {
					m_bIsRedAlertDown = true;
				} else if( m_fRedAlert < 0.5f - ( iCoins / 1000f ) ) {
					m_bIsRedAlertDown = false;
				}
				m_fRedAlert = m_bIsRedAlertDown ? m_fRedAlert - Time.deltaTime : m_fRedAlert + Time.deltaTime;
				CoinsText.color = new Color( 1f, m_fRedAlert, m_fRedAlert );
			} else {
				CoinsText.color = m_RedAlertInitialColor;
			}
		} else if( ArenaManager.isLoaded && m_currentWarmUpSequence == null && TweenManager.isLoaded ) {
			m_currentWarmUpSequence = TweenManager.Instance.PlayWarningTextAnimation(CoinsText, "∞");
		}


		// Everything below runs only while ArenaManager's game logic is running.
		if( ArenaManager.isLoaded && !ArenaManager.Instance.IsGameLogicRunning ) {
			return;
		}
		
		// It is this seat's turn when the match is PLAYING or WAITING_BETS and PlayerTurn equals
		// the seat player's ID.
		bool bIsMyTurn = ( GlobalManager.Instance.CurrentMatch != null ) &&
			( GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.PLAYING || GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.WAITING_BETS ) &&
			!String.IsNullOrEmpty(GlobalManager.Instance.CurrentMatch.PlayerTurn) && ( m_MyPlayer != null ) && GlobalManager.Instance.CurrentMatch.PlayerTurn.Equals( m_MyPlayer.ID );
		if ( GlobalManager.isLoaded && GlobalManager.Instance.CurrentMatch != null && GlobalManager.Instance.CurrentMatch.IsOnline && TimeleftBarGO != null )
		{
			if( bIsMyTurn ) {
				// The bar width is proportional to the remaining turn time; at half of
				// PLAYER_TURN_TIME the bar is half its full width. When it is not this seat's
				// turn, the width is 0.
				TimeleftBarGO.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ( m_fTimeleftBarFullWidth * ArenaManager.Instance.CurrentPlayerTurnTimer ) / ArenaManager.PLAYER_TURN_TIME );
			} else {
				TimeleftBarGO.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0f );
			}
		}
		
		MyTurnBaseGO.SetActive( bIsMyTurn );
				
		if (GlobalManager.isLoaded && GlobalManager.Instance.CurrentMatch != null)
		{
			LifeGO.SetActive( true );
			BetGO.SetActive( true );
			// HUD parts per match type: Simply Blackjack shows rank without a timer, World
			// Championship shows both, unranked versus shows only the timer, and any other type
			// shows neither.
			switch (GlobalManager.Instance.CurrentMatch.MatchType)
			{
				case SBJB2TEMatchType.SIMPLY_BLACKJACK:
					MyTurnTimeleftGO.SetActive( false );
					TimeleftGO.SetActive( false );
					MyTurnRankingGO.SetActive( bIsMyTurn );
					MyRankGO.SetActive( true );
					break;
				case SBJB2TEMatchType.WORLD_CHAMPIONSHIP:
					MyTurnTimeleftGO.SetActive( bIsMyTurn );
					TimeleftGO.SetActive( true );
					MyTurnRankingGO.SetActive( bIsMyTurn );
					MyRankGO.SetActive( true );
					break;
				case SBJB2TEMatchType.VS_UNRANKED:
					MyTurnTimeleftGO.SetActive( bIsMyTurn );
					TimeleftGO.SetActive( true );
					MyTurnRankingGO.SetActive( false );
					MyRankGO.SetActive( false );
					break;
				default:
					MyTurnTimeleftGO.SetActive( false );
					TimeleftGO.SetActive( false );
					MyTurnRankingGO.SetActive( false );
					MyRankGO.SetActive( false );
					break;
			}

			// Turn arrows appear only while playing with a split hand, marking whichever hand is
			// active.
			if (GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.PLAYING && m_MyPlayer.TotalCardsInSplittedHand > 0) {
				TurnAGO.SetActive(m_MyPlayer.IsMainHandActive && m_MyPlayer.TotalCardsInMainHand > 0);
				TurnBGO.SetActive(!m_MyPlayer.IsMainHandActive && m_MyPlayer.TotalCardsInSplittedHand > 0);
			} else {
				TurnAGO.SetActive(false);
				TurnBGO.SetActive(false);
			}

		}
		// While the dealer's cards are shown, both hands are tilted forward every frame.
		if (GlobalManager.isLoaded && GlobalManager.Instance.CurrentMatch != null &&
		    GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.SHOWING_DEALER_CARDS) {
			LeanForwardAnimation(CardsAParentGO);
			LeanForwardAnimation(CardsBParentGO);
		}
		
		UpdateFlag();
		UpdateRanking();
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private void UpdateFlag() {
	}

	//-----------------------------------------------------------------------------------------------------------

	private void UpdateRanking() {

		// The countdown pauses while a request is pending. At zero the rank is requested and the
		// timer is set to 30 seconds, even when GamersNetworkManager is not loaded.
		if (m_isRankingCheckingEnabled && !m_isRankingCheckingPetitionPending) {
			m_rankingCheckingTimer -= Time.deltaTime;
			if (m_rankingCheckingTimer <= 0) {
				if (GamersNetworkManager.isLoaded) {

					SBJB2TELeaderboards leaderboard = SBJB2TELeaderboards.WINS_LEADERBOARD;
					string playerId = m_MyPlayer.ID;

					// Warm-up queries the wins board for the local online ID, World Championship
					// queries it for the seat ID, and Simply Blackjack uses its own board with the
					// online ID. Any other type keeps the defaults: the wins board and the seat
					// ID.
					if (GlobalManager.isLoaded && GlobalManager.Instance.IsWarmUpEnabled) {
						leaderboard = SBJB2TELeaderboards.WINS_LEADERBOARD;
						playerId = GlobalManager.Instance.MyOnlineID;
					} else if (SBJB2TEMatchType.WORLD_CHAMPIONSHIP.Equals(GlobalManager.Instance.CurrentMatch.MatchType)) {
						leaderboard = SBJB2TELeaderboards.WINS_LEADERBOARD;
						playerId = m_MyPlayer.ID;
					} else if (SBJB2TEMatchType.SIMPLY_BLACKJACK.Equals(GlobalManager.Instance.CurrentMatch.MatchType)) {
						leaderboard = SBJB2TELeaderboards.SIMPLYBJ_LEADERBOARD;
						playerId = GlobalManager.Instance.MyOnlineID;
					}

					GamersNetworkManager.Instance.CurrentLeaderboards.RetrievePlayerRank(leaderboard, playerId);
				}
				m_rankingCheckingTimer = 30;
			}
		}

	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private void ScheduleCoinsAnimation(int coins, bool bEarned) {
		// Coin i flies only when the amount reaches its threshold: 50, 100, 200, 500 or 1000 for
		// indices 0 to 4. For example, 300 coins sends coins 0, 1 and 2, each delayed by i times
		// 1.5 bet durations. Indices from 5 upward never fly.
		float flyDuration = TweenManager.Instance.CoinBetDuration * 1.5f;
		for(int i = 0; i < CoinsAnimation.Length; i++) {
			if((i == 0 && coins >= 50) || (i == 1 && coins >= 100) || (i == 2 && coins >= 200) || (i == 3 && coins >= 500) || (i == 4 && coins >= 1000)) {
				GameObject fromGO = CoinsAnimation[i];
				GameObject targetGO = CoinsAnimation[i];
				if(bEarned)
				{
					// Earned coins fly from the dealer to the coin counter, and lost coins fly the
					// other way.
					fromGO.transform.position = BankReferenceGO.transform.position;
					targetGO = CoinsReferenceGO;
				} else {
					fromGO.transform.position = CoinsReferenceGO.transform.position;
					targetGO = BankReferenceGO;
				}
				TweenManager.Instance.PlayBetCoinAnimation(fromGO, targetGO, delegate() {
					// On arrival, one of three coin sounds plays and the coin is hidden.
					int soundNumber = UnityEngine.Random.Range(1, 4);
					SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Set_Coin_"+ soundNumber), false, false);
					fromGO.SetActive(false);
				}, i * flyDuration);
			}
		}
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private void DisplayWin( int _iEarnedCoins ) {
		// A zero amount leaves the previous display untouched. A negative amount still marks a win
		// but stores no amount text, and it passes no threshold, so no coins fly.
		if(_iEarnedCoins == 0) {
			return;
		}
		m_sCurrentBetResultCoins = ( _iEarnedCoins > 0 ) ? _iEarnedCoins.ToString() : null;
		BetText.text = "WIN";
		BetText.color = Color.green;
		m_MyPlayer.RoundResult = SBJB2TEResultState.WINNER;
		ScheduleCoinsAnimation(_iEarnedCoins, true);
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private void DisplayPush() {
		// A push has no amount to alternate and no coin flight; the result is stored as TIER.
		m_sCurrentBetResultCoins = null;
		BetText.text = "PUSH";
		BetText.color = Color.yellow;
		m_MyPlayer.RoundResult = SBJB2TEResultState.TIER;
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private void DisplayLose( int _iLostCoins ) {
		// A zero loss leaves the display untouched.
		if(_iLostCoins == 0) {
			return;
		}
		m_sCurrentBetResultCoins = _iLostCoins.ToString();
		BetText.text = "LOSE";
		BetText.color = Color.red;
		m_MyPlayer.RoundResult = SBJB2TEResultState.LOSER;
		ScheduleCoinsAnimation(_iLostCoins, false);
	}

	//-----------------------------------------------------------------------------------------------------------

	private void UpdateCards() {
		if( m_MyPlayer == null ) {
			return;
		}
		
    	// Update main hand
		int iTotalCardsInMainHand = m_MyPlayer.TotalCardsInMainHand;
		for( int iTrav = 0; iTrav < CardsA.Count; ++iTrav ) {
			bool isVisible = iTrav < iTotalCardsInMainHand;
			if (GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.WAITING_BETS) {
				isVisible = false;
			}
			
			CardsA[ iTrav ].SetActive( isVisible );
			TotalAGO.SetActive( isVisible );

			if( isVisible ) {
				Card card = m_MyPlayer.GetCard( iTrav, true );
				CardsA[ iTrav ].GetComponent<Image>().sprite =  ArenaManager.Instance.GetCardSprite( card.Suit, card.Type );
			}
		}
		if( iTotalCardsInMainHand > 0 ) {
			TotalAGO.SetActive( true );
			TotalAGO.transform.position = CardsA[ iTotalCardsInMainHand ].transform.position;
			TotalAText.text = m_MyPlayer.GetHandValue( true ).ToString();
		} else {
			TotalAGO.SetActive( false );
		}
		
		// Update splitted hand
		int iTotalCardsInSplittedHand = m_MyPlayer.TotalCardsInSplittedHand;
		for( int iTrav = 0; iTrav < CardsB.Count; ++iTrav ) {
			bool isVisible = iTrav < iTotalCardsInSplittedHand;
			if (GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.WAITING_BETS || GlobalManager.Instance.CurrentMatch.MatchState == SBJB2TEMatchState.SHOWING_DEALER_CARDS) {
				isVisible = false;
			}
			
			CardsB[ iTrav ].SetActive( isVisible );
			TotalBGO.SetActive( isVisible );
			
			if( isVisible ) {
				Card card = m_MyPlayer.GetCard( iTrav, false );
				CardsB[ iTrav ].GetComponent<Image>().sprite =  ArenaManager.Instance.GetCardSprite( card.Suit, card.Type );
			}
		}
		if( iTotalCardsInSplittedHand > 0 ) {
			TotalBGO.SetActive( true );
			TotalBGO.transform.position = CardsB[ iTotalCardsInSplittedHand ].transform.position;
			TotalBText.text = m_MyPlayer.GetHandValue( false ).ToString();
		} else {
			TotalBGO.SetActive( false );
		}
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private void PlayAnimation( string _strAnimation, float _fFrameDuration, int _iLoops = 0, string _strLinkedAnimation = "" ) {
		// The frame duration is set before playing. By default the animation runs zero loops with
		// no linked animation.
		CharacterAnimation.SetFrameDuration( _fFrameDuration );
		CharacterAnimation.PlayAnim( _strAnimation, _iLoops, _strLinkedAnimation );
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private bool OnPlayerNotification( GameEvent _eGameEvent, object[] _vParams ) {
		// The first parameter is the notification kind and the second is the player ID, compared
		// as a string; some kinds read extra parameters. Notifications for other players are
		// ignored.
		if (GlobalManager.isLoaded && GlobalManager.Instance.CurrentMatch != null 
		    && m_MyPlayer != null && _vParams.Length >= 2 && _vParams[1].ToString().Equals(m_MyPlayer.ID)) {
			SBJB2TEPlayerNotification ePlayerNotification = (SBJB2TEPlayerNotification) _vParams[0];
			
			switch ( ePlayerNotification ) {
				case SBJB2TEPlayerNotification.DOUBLE_DOWN: {
					// Only records the choice so that a later WIN can count it.
					m_wasDoubleDownSelected = true;
				}
					break;
				case SBJB2TEPlayerNotification.INSURANCE: {
					// Plays a slow idle (1.75 s per frame) chained into another random idle, then
					// stamps the insurance icon and the notification.
					PlayAnimation("idle" + Random.Range(1, 4), 1.75f, 0, "idle" + Random.Range(1, 4));

					if (TweenManager.isLoaded) {
						TweenManager.Instance.PlayStampAnimation(InsuranceImage.gameObject);
						NotificationText.text = "Insurance";
						TweenManager.Instance.PlayStampAnimation(NotificationGO);
					}
					
				}
					break;
				case SBJB2TEPlayerNotification.BLACKJACK: {
					PlayAnimation("blackjack", 0.75f, PLAYER_ANIMATION_LOOPS, "idle" + Random.Range(1, 4));
					// Range(1, 3) picks voice clip 1 or 2.
					int soundNumber = UnityEngine.Random.Range(1, 3);
					SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Voice_Blackjack_" + soundNumber), false, false);

					if (TweenManager.isLoaded) {
						TweenManager.Instance.PlayStampAnimation(BlackjackImage.gameObject);
						NotificationText.text = "Blackjack";
						TweenManager.Instance.PlayStampAnimation(NotificationGO);
					}
					
					if (GlobalManager.isLoaded && GlobalManager.Instance.SavedGameData != null &&
					    GlobalManager.Instance.SavedGameData.AchievementsProgress != null && m_MyPlayer.ID.Equals (GlobalManager.Instance.MyID)
					    && !GlobalManager.Instance.IsWarmUpEnabled) {
						AchievementsProgress achievementsProgress = GlobalManager.Instance.SavedGameData.AchievementsProgress;
						// The counter is incremented in place and the new value is passed on; this
						// happens only for the local player outside warm-up.
						achievementsProgress.CheckLuckyOne(achievementsProgress.NumberOfBJInCurrentMatch += 1);
					}
				}
					break;
				case SBJB2TEPlayerNotification.DEFEATED: {
					SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Defeated"), false, false);
					
					PlayAnimation("defeat", 1f, 0, "");
					
					// The lost amount is optional; without a third parameter, only the animation,
					// sound and stamp play.
					if( _vParams.Length > 2 ) {
						int iLostCoins = (int) _vParams[2];
						DisplayLose( iLostCoins );
					}

					if (TweenManager.isLoaded) {
						NotificationText.text = LocalizationManager.GetTermTranslation("PLAYER_NOTIFICATION_DEFEATED");
						TweenManager.Instance.PlayStampAnimation(NotificationGO);
					}
					
				}
					break;
				case SBJB2TEPlayerNotification.ASSIGNED_CARD: {
					// The third parameter is the dealt card's index and the fourth tells whether
					// it went to the main hand.
					int iLastAssignedCardIndex = (int) _vParams[2];
					bool bLastAssignedIsMainHand = (bool) _vParams[3];
					
					// An index past the current size of the hand is ignored.
					if( ( ( bLastAssignedIsMainHand ) ? m_MyPlayer.MainHand.Count : m_MyPlayer.SplittedHand.Count ) > iLastAssignedCardIndex ) {
						
						Card lastAssignedCard = ( bLastAssignedIsMainHand ) ? m_MyPlayer.MainHand[ iLastAssignedCardIndex ] : m_MyPlayer.SplittedHand[ iLastAssignedCardIndex ];
						GameObject lastAssignedGO = ( bLastAssignedIsMainHand ) ? CardsA[ iLastAssignedCardIndex ] : CardsB[ iLastAssignedCardIndex ];
						
						// First card to be dealed
						if( bLastAssignedIsMainHand && iLastAssignedCardIndex == 1 && m_MyPlayer.SplittedHand.Count == 1 ) {

							PlayAnimation("idle" + Random.Range(1, 4), 1f, 0, "");
							
							Card card;
							for( int iTrav = 0; iTrav < CardsAParentGO.transform.childCount; ++iTrav ) {
								GameObject child = CardsAParentGO.transform.GetChild(iTrav).gameObject;
								if(iTrav == 0) {
									child.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_fDealPositionX,child.GetComponent<RectTransform>().anchoredPosition.y);
									child.SetActive(true);
									card = m_MyPlayer.GetCard(0, true);
									CardsA[0].GetComponent<Image>().sprite = ArenaManager.Instance.GetCardSprite(card.Suit, card.Type);
								} else {
									child.SetActive(false);
								}
							}
							for( int iTrav = 0; iTrav < CardsBParentGO.transform.childCount; ++iTrav ) {
								GameObject child = CardsBParentGO.transform.GetChild(iTrav).gameObject;
								if(iTrav == 0) {
									child.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_fDealPositionX,child.GetComponent<RectTransform>().anchoredPosition.y);
									child.SetActive(true);
									card = m_MyPlayer.GetCard(0, false);
									CardsB[0].GetComponent<Image>().sprite = ArenaManager.Instance.GetCardSprite(card.Suit, card.Type);
								} else {
									child.SetActive(false);
								}
							}

							LeanForwardAnimation(CardsAParentGO);
							LeanBackwardAnimation(CardsBParentGO);
						}

						// Check hand lean anticipation-up mechanism
						if (!bLastAssignedIsMainHand && iLastAssignedCardIndex == 1) {
							LeanBackwardAnimation(CardsAParentGO);
							LeanForwardAnimation(CardsBParentGO);
						}
						
						// Check meanwhile another animation is playing (dealer new/current round) to avoid messing up stuff
						if( m_currentDealAnimation == null && TweenManager.isLoaded ) {
							OnInitDealAnimation(lastAssignedGO);
							
							m_currentDealAnimation = TweenManager.Instance.PlayDealAnimation(lastAssignedGO, ArenaManager.Instance.DeckReference, delegate {
								// Special check for new round when dealing from left to right in round start
								OnCompleteDealAnimation(lastAssignedGO, iLastAssignedCardIndex, lastAssignedCard, bLastAssignedIsMainHand);
							});
							
							Debug.Log("<b>Scheduled card to be dealed</b> player=" + m_MyPlayer.ID + " | Suite=" + lastAssignedCard.Suit + " | Type=" + lastAssignedCard.Type);
						} else {
							// Special check for new round when dealing from left to right in round start when previous animation ended too quickly
							if (!DOTween.IsTweening(lastAssignedGO)) {
								lastAssignedGO.SetActive(true);
								OnCompleteDealAnimation(lastAssignedGO, iLastAssignedCardIndex, lastAssignedCard, bLastAssignedIsMainHand);
							}
						}
					}
				}
					break;
				case SBJB2TEPlayerNotification.WIN: {
					SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Win"), false, false);
					
					PlayAnimation("win", 0.75f, PLAYER_ANIMATION_LOOPS, "idle" + Random.Range(1, 4));
					
					if( _vParams.Length > 2 ) {
						int iEarnedCoins = (int) _vParams[2];
						DisplayWin( iEarnedCoins );
					}
					if (GlobalManager.isLoaded && GlobalManager.Instance.SavedGameData != null &&
					    GlobalManager.Instance.SavedGameData.AchievementsProgress != null && m_MyPlayer.ID.Equals (GlobalManager.Instance.MyID) &&
					    !GlobalManager.Instance.IsWarmUpEnabled) {
						AchievementsProgress achievementsProgress = GlobalManager.Instance.SavedGameData.AchievementsProgress;
						// Adds one to the consecutive-win counter for the current match.
						achievementsProgress.CheckUnbeatable(achievementsProgress.NumberOfStraightWonRoundsInCurrentMatch += 1);
						
						GlobalManager.Instance.SavedGameData.AchievementsProgress.CheckMillionaire(m_MyPlayer.Coins);

						GlobalManager.Instance.SavedGameData.AchievementsProgress.CheckMillionaire(m_MyPlayer.Coins);
						// Above 100000 coins, the TONY character is unlocked and its achievement
						// is checked.
						if (m_MyPlayer.Coins > 100000) {
							GlobalManager.Instance.SavedGameData.UnlockCharacter(SBJB2TECharacters.TONY);
							GlobalManager.Instance.SavedGameData.AchievementsProgress.CheckTonyRises(m_MyPlayer.Coins);
						}
						
						// Counts wins in a Simply Blackjack match.
						if (SBJB2TEMatchType.SIMPLY_BLACKJACK.Equals(GlobalManager.Instance.CurrentMatch.MatchType)) {
							AchievementsProgress achievementsProgressSimplyBJ = GlobalManager.Instance.SavedGameData.AchievementsProgress;
							achievementsProgressSimplyBJ.CheckDealerest(achievementsProgress.NumberOfWinsInCurrentSimplyBJMatch += 1);
						}
						
						// Counts only wins in rounds where DOUBLE_DOWN was seen.
						if (m_wasDoubleDownSelected) {
							AchievementsProgress achievementsProgressdoubledown = GlobalManager.Instance.SavedGameData.AchievementsProgress;
							achievementsProgressdoubledown.CheckRiskyGuy(achievementsProgress.NumberOfDoubleDownWonRoundsInCurrentMatch += 1);
						}
					}
				}
					break;
				case SBJB2TEPlayerNotification.PUSH: {
					
					PlayAnimation("idle" + Random.Range(1, 4), 1.75f, 0, "idle" + Random.Range(1, 4));
					
					// Plays a slow idle chained into a random idle, then shows PUSH; for the local
					// player a push also resets the win streak.
					DisplayPush();
					if (GlobalManager.isLoaded && GlobalManager.Instance.SavedGameData != null &&
					    GlobalManager.Instance.SavedGameData.AchievementsProgress != null && m_MyPlayer.ID.Equals (GlobalManager.Instance.MyID) && !GlobalManager.Instance.IsWarmUpEnabled) {
						GlobalManager.Instance.SavedGameData.AchievementsProgress.NumberOfStraightWonRoundsInCurrentMatch = 0;
					}
					
					if (m_MyPlayer.ID.Equals(GlobalManager.Instance.MyID) && !GlobalManager.Instance.IsWarmUpEnabled) {
						// A push with an insurance bet counts toward the insurance achievement.
						if(m_MyPlayer.InsuranceBet > 0) {
							AchievementsProgress achievementsProgress = GlobalManager.Instance.SavedGameData.AchievementsProgress;
							achievementsProgress.CheckInsured(achievementsProgress.NumberOfInsuranceWonRoundsInCurrentMatch += 1);
						}
					}
				}
					break;
				case SBJB2TEPlayerNotification.LOSE: {
					SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Lose"), false, false);
					
					// Plays the defeat animation for three loops, shows the loss if an amount was
					// sent, and for the local player resets the win streak.
					PlayAnimation("defeat", 0.75f, PLAYER_ANIMATION_LOOPS, "idle" + Random.Range(1, 4));
					
					if( _vParams.Length > 2 ) {
						int iLostCoins = (int) _vParams[2];
						DisplayLose( iLostCoins );
					}
					
					if (GlobalManager.isLoaded && GlobalManager.Instance.SavedGameData != null &&
					    GlobalManager.Instance.SavedGameData.AchievementsProgress != null && m_MyPlayer.ID.Equals (GlobalManager.Instance.MyID) && !GlobalManager.Instance.IsWarmUpEnabled) {
						GlobalManager.Instance.SavedGameData.AchievementsProgress.NumberOfStraightWonRoundsInCurrentMatch = 0;
					}
				}
					break;
				default: {

				}
					break;
			}
		}
		
		// Returns false for every notification, handled or not.
		return false;
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	public void OnInitDealAnimation(GameObject _LastAssignedGO) {
		// Shows the card face down at the deal x, keeping its y, before the deal tween moves it.
		_LastAssignedGO.SetActive(true);
		_LastAssignedGO.GetComponent<Image>().sprite = ArenaManager.Instance.FaceDownCardSprite;
		_LastAssignedGO.GetComponent<RectTransform>().anchoredPosition = new Vector2(m_fDealPositionX,_LastAssignedGO.GetComponent<RectTransform>().anchoredPosition.y);
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private void OnCompleteDealAnimation(GameObject _LastAssignedGO, int _lastAssignedCardIndex, Card _lastAssignedCard, bool _LastAssignedIsMainHand) {
		Debug.Log("<b>DealAnimation Finish</b> currentPosition " + _LastAssignedGO.transform.position + " playerTarget " +m_MyPlayer.DisplayName);
		
		// Update graphics
		_LastAssignedGO.GetComponent<Image>().sprite = ArenaManager.Instance.GetCardSprite( _lastAssignedCard.Suit, _lastAssignedCard.Type );

		SBJB2TEUtils.PlaceCardsGO (ref CardsA, m_MyPlayer.TotalCardsInMainHand, m_fDealPositionX);
		SBJB2TEUtils.PlaceCardsGO (ref CardsB, m_MyPlayer.TotalCardsInSplittedHand, m_fDealPositionX);

		GameObject totalGO = TotalAGO;
		List<GameObject> cards = CardsA;
		Text totalText = TotalAText;
		// The main-hand total is always placed. The split total is placed only when that hand has
		// cards, and the last argument is true when the seat object's name contains "Left".
		SBJB2TEUtils.PlaceCardsTotalGO(ref totalGO, ref cards, ref totalText, m_MyPlayer.TotalCardsInMainHand, m_MyPlayer.GetHandValue(true).ToString(), gameObject.name.Contains("Left"));
		if (m_MyPlayer.TotalCardsInSplittedHand > 0) {
			totalGO = TotalBGO;
			cards = CardsB;
			totalText = TotalBText;
			SBJB2TEUtils.PlaceCardsTotalGO(ref totalGO, ref cards, ref totalText, m_MyPlayer.TotalCardsInSplittedHand, m_MyPlayer.GetHandValue(false).ToString(), gameObject.name.Contains("Left"));
		}

		// The turn marker follows whichever hand is active.
		if (m_MyPlayer.IsMainHandActive) {
			SBJB2TEUtils.PlaceCardsTurnGO(ref TurnAGO, ref CardsA, m_MyPlayer.TotalCardsInMainHand, gameObject.name.Contains("Left"));
		} else {
			SBJB2TEUtils.PlaceCardsTurnGO(ref TurnBGO, ref CardsB, m_MyPlayer.TotalCardsInSplittedHand, gameObject.name.Contains("Left"));
		}

		// A blackjack is sent as a new notification, which comes back through OnPlayerNotification
		// as the BLACKJACK case. Otherwise, a two-card active main hand plays a random idle.
		if (m_MyPlayer.HasBlackjack()) {
			SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.BLACKJACK, m_MyPlayer.ID);
		} else if(m_MyPlayer.IsMainHandActive && m_MyPlayer.TotalCardsInMainHand == 2) {
			PlayAnimation("idle" + Random.Range(1, 4), 1f, 0, "");
		}
		
		// Clearing this lets the next assigned card start its own deal tween.
		m_currentDealAnimation = null;
	}
	
	//-----------------------------------------------------------------------------------------------------------
	
	private bool OnNewRound( GameEvent _eGameEvent, object[] _vParams ) {
		// Every new round clears the seat's per-round visuals and state.
		Reset();
		return false;
	}
	
	//-----------------------------------------------------------------------------------------------------------

	private void LeanBackwardAnimation(GameObject cardsParent) {
		if (AreLeanAnimationsEnabled) {
			for( int iTrav = 0; iTrav < cardsParent.transform.childCount; ++iTrav ) {
				GameObject child = cardsParent.transform.GetChild(iTrav).gameObject;
				if(child != null && child.name.StartsWith("Card")) {
					RectTransform rt = child.GetComponent<RectTransform> ();
					// Both lean methods call the same PlayLeanAnimation; they differ only in which
					// cards qualify. Here only cards with a rotation x of 0 qualify, while the
					// forward method picks cards with a rotation x above 0.
					if (rt.rotation.x == 0 && TweenManager.isLoaded) {
						TweenManager.Instance.PlayLeanAnimation(child);
					}
				}
			}
		}
	}
	
	//-----------------------------------------------------------------------------------------------------------

	private void LeanForwardAnimation(GameObject cardsParent) {
		if (AreLeanAnimationsEnabled) {
			for( int iTrav = 0; iTrav < cardsParent.transform.childCount; ++iTrav ) {
				GameObject child = cardsParent.transform.GetChild(iTrav).gameObject;
				if(child != null && child.name.StartsWith("Card")) {
					RectTransform rt = child.GetComponent<RectTransform> ();
					if (rt.rotation.x > 0 && TweenManager.isLoaded) {
						TweenManager.Instance.PlayLeanAnimation(child);
					}
				}
			}
		}
	}
	
	//-----------------------------------------------------------------------------------------------------------

	private void Reset() {
		// Null slots are skipped; every other card, total and turn marker is hidden.
		foreach( GameObject card in CardsA ) {
			if( card == null ) {
				continue;
			}
			
			card.SetActive( false );
		}
		
		TotalAGO.SetActive( false );
		TurnAGO.SetActive( false );
		
		foreach( GameObject card in CardsB ) {
			if( card == null ) {
				continue;
			}
			
			card.SetActive( false );
		}
		
		TotalBGO.SetActive( false );
		TurnBGO.SetActive( false );
		
		MyTurnBaseGO.SetActive( false );
		MyTurnTimeleftGO.SetActive( false );
		MyTurnRankingGO.SetActive( false );
		NotificationGO.SetActive(false);
		InsuranceImage.gameObject.SetActive(false);
		BlackjackImage.gameObject.SetActive(false);

		// Round result
		BetText.text = "???";
		BetText.color = Color.white;
		m_fCurrentBetResultTimer = 0;
		m_sCurrentBetResultCoins = null;

		m_wasDoubleDownSelected = false;

		// Coins and a random idle are refreshed only with a bound player outside warm-up, so the
		// call from Start skips them. Unlike the enter path, the coin count is not clamped at zero
		// here.
		if(GlobalManager.isLoaded && !GlobalManager.Instance.IsWarmUpEnabled && m_MyPlayer != null) {
			CoinsText.text = m_MyPlayer.Coins.ToString();
			PlayAnimation("idle" + Random.Range(1, 4), 1f);
		}
	}
}

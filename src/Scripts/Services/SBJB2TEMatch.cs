/*
 * Holds the client-side state of one blackjack match: its players keyed by user ID, the dealer's
 * cards, the turn and round counters, and whether the match runs online. Player actions such as
 * bet, hit, stand, split, double and insurance go one of two ways. Online matches send them to
 * GameSparks as durable LogEventRequest events tagged with MatchOnlineID. Offline match types send
 * them straight to OfflineServer. SetState takes state names as strings, fires NewMatchState, and
 * on WAITING_BETS decides losses, wins and ties, and whether a new round starts. Bet and action
 * requests raise IsOnlinePetitionPending and chat raises IsOnlineChatSendPending; each response
 * callback clears its flag, even when the request failed.
 */
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine.SceneManagement;

public class SBJB2TEMatch
{
	/// <summary>
	/// True for every match type except SINGLE_PLAYER and SIMPLY_BLACKJACK. Set once in the
	/// constructor; it picks the online or offline branch of every action method.
	/// </summary>
	public bool IsOnline 									{get; private set;}
	public string MatchOnlineID   							{get; private set;}
	public SBJB2TEMatchType MatchType						{get{return m_eMatchType;}}
	public SBJB2TEMatchState MatchState 					{get; private set;}
	public SBJB2TECountry Location							{get{return m_eMatchLocation;}}
	/// <summary>
	/// Counts every player in the dictionary, seated or not.
	/// </summary>
	public int NumberOfPlayersPlaying						{get{return m_vPlayersDictionary.Count;}}
	public List<Card> DealerCards							{get{return m_vDealerCards;}}
	public int DealerHandValue								{get; set;}
	public string PlayerTurn								{get; set;}
	/// <summary>
	/// Starts at -1, meaning no turn assigned. Only outside code moves it forward.
	/// </summary>
	public int PlayerTurnIndex								{get; set;}
	/// <summary>
	/// Starts at 0 and is never incremented here. WAITING_BETS compares it against
	/// GlobalManager.Instance.RoundMax, so whoever sets it controls when the round limit applies.
	/// </summary>
	public int NumRound										{get; set;}
	public string RankedWinnerId							{get; set;}
	public List<string> PlayersIDPlayingRound				{get; set;}
	public List<string> TableSlots							{get; set;}
	public bool IsOnlinePetitionPending						{get; private set;}
	public bool IsOnlineChatSendPending						{get; private set;}
	
	private SBJB2TEMatchType m_eMatchType 					= SBJB2TEMatchType.SINGLE_PLAYER;
	private SBJB2TECountry m_eMatchLocation 				= SBJB2TECountry.USA;
	/// <summary>
	/// Keyed by Player.ID. Index-based lookups such as GetPlayerByNumber and GetPlayers()[0] depend
	/// on this dictionary's enumeration order.
	/// </summary>
	private Dictionary<string, Player> m_vPlayersDictionary = new Dictionary<string, Player>();
	private List<Card> m_vDealerCards 						= new List<Card>();

	/// <summary>
	/// Highest coin count already reported to the Simply Blackjack leaderboard by this match
	/// instance. It starts at 0, so only a strictly higher total is reported again.
	/// </summary>
	private int SimplyBJCoinsRecord							= 0;

	public SBJB2TEMatch( string _strMatchID, SBJB2TEMatchType _type )
	{
		MatchOnlineID = _strMatchID;
		m_eMatchType = _type;
		IsOnline = (MatchType != SBJB2TEMatchType.SINGLE_PLAYER && MatchType != SBJB2TEMatchType.SIMPLY_BLACKJACK);
		
		PlayerTurn 								= string.Empty;
		PlayerTurnIndex 						= -1;
		NumRound 								= 0;
		IsOnlinePetitionPending					= false;
		IsOnlineChatSendPending					= false;
	}

	//-----------------------------
	// Methods
	//-----------------------------

	public List<Player> GetPlayers()
	{
		// Builds a new list on each call, so callers can change the list without touching the
		// match's players.
		List<Player> vPlayers = new List<Player>();
		foreach (string strID in m_vPlayersDictionary.Keys)
		{
			vPlayers.Add (m_vPlayersDictionary[strID]);
		}
		return vPlayers;
	}

	public Player GetPlayerByUserID(string _ID)
	{
		if(!string.IsNullOrEmpty(_ID) && m_vPlayersDictionary.ContainsKey(_ID))
		{
			return m_vPlayersDictionary[_ID];
		}
		
		return null;
	}

	/// <summary>
	/// Returns the player at position _iNumber in the dictionary's enumeration order. For example,
	/// with players A, B and C, _iNumber 1 returns B. A negative or too-large number returns null.
	/// The offline action methods use this index to find the acting player.
	/// </summary>
	public Player GetPlayerByNumber(int _iNumber)
	{
		int iIndex = 0;
		foreach (string strID in m_vPlayersDictionary.Keys)
		{
			if(iIndex == _iNumber)
			{
				return m_vPlayersDictionary[strID];
			}
			iIndex++;
		}

		return null;
	}

	public bool HasPlayerByID(string _ID)
	{
		if( !string.IsNullOrEmpty(_ID) )
		{
			return m_vPlayersDictionary.ContainsKey(_ID);
		}
		
		return false;
	}

	public void RemovePlayer(Player _player)
	{
		// Dictionary.Remove does nothing when the ID is not present.
		m_vPlayersDictionary.Remove(_player.ID);
	}

	public void SetLocation(SBJB2TECountry _location)
	{
		m_eMatchLocation = _location;
	}

	public void SetState(string _newState)
	{
		// While an online match waits for fresh server data, state changes are dropped entirely
		// and no event fires.
		if (IsOnline && !GlobalManager.Instance.IsOnlineDataUpdated) { return; }

		// Compares the enum form of the incoming name, so a repeated state is ignored before any
		// event or side effect.
		if(MatchState == SBJB2TEUtils.MatchStateStringToEnum(_newState)) { return; }

		UnityEngine.Debug.Log("<b>[SBJB2TEMatch] SetState = </b>" + _newState);

		// The event fires before the switch. It therefore also fires for a WAITING_BETS call that
		// starts no round, and for a name that matches no case, even though MatchState then stays
		// unchanged.
		SBJB2TEEventsManager.Send(GameEvent.NewMatchState, new object[] {_newState});

		switch(_newState)
		{
            case "WAITING_FOR_PLAYERS":
                MatchState = SBJB2TEMatchState.WAITING_FOR_PLAYERS;
			ArenaManager.Instance.SetWathsupText(string.Empty);

			// When the local player is back at the waiting stage with no coins left, they are
			// reported as having lost the match.
			Player oMyPlayer = GetPlayerByUserID(GlobalManager.Instance.MyID);
			if(oMyPlayer != null && oMyPlayer.Coins <= 0)
			{
				ArenaManager.Instance.OnPlayerLostMatch(oMyPlayer);
			}

			break;
		

		case "WAITING_BETS":

		// If the local player is not in the match, bIsNewRound stays false, so nothing below runs
		// and MatchState is not changed.
		Player oPlayer = GetPlayerByUserID(GlobalManager.Instance.MyID);
		bool bIsNewRound = false;

		if(oPlayer != null)
		{
				bIsNewRound = oPlayer.Coins > 0;
				if(!bIsNewRound) 
				{
					ArenaManager.Instance.OnPlayerLostMatch(oPlayer);
				}

				UnityEngine.Debug.Log("[SBJB2TEMatch] WAITING_BETS: isNewRound=" + bIsNewRound + "|myPlayer.Coins=" + oPlayer.Coins);

				// Only a single-player table with opponents needs this check: the round continues
				// only while some other seated player still has coins.
				if(bIsNewRound && MatchType == SBJB2TEMatchType.SINGLE_PLAYER && NumberOfPlayersPlaying > 1)
				{
					var iRemainingPlayersCoins = 0;

					foreach (string strKey in m_vPlayersDictionary.Keys)
					{
						Player _oPlayer = m_vPlayersDictionary[strKey];
						if(!_oPlayer.ID.Equals(oPlayer.ID) && _oPlayer.IsSitting)
						{
							iRemainingPlayersCoins += _oPlayer.Coins;

							// Opponents with no coins leave their seat through SitOnTable(-1).
							// They still add 0 to the sum, so they don't change the total.
							if(_oPlayer.Coins == 0)
							{
								_oPlayer.SitOnTable(-1);
							}
						}
					}
					
					UnityEngine.Debug.Log("[SBJB2TEMatch] WAITING_BETS: remainingPlayerCoins=" + iRemainingPlayersCoins);
					bIsNewRound = iRemainingPlayersCoins > 0;

					if(!bIsNewRound && oPlayer.IsSitting)
					{
						// The local player wins once every seated opponent's coins add up to 0.
						ArenaManager.Instance.OnPlayerWinMatch(oPlayer);
					}
				}

				// After the round limit, the seated player with the most coins decides the match,
				// in single-player and World Championship types only.
				if(bIsNewRound && GlobalManager.isLoaded && NumRound > GlobalManager.Instance.RoundMax)
				{
					if(MatchType == SBJB2TEMatchType.SINGLE_PLAYER || MatchType == SBJB2TEMatchType.WORLD_CHAMPIONSHIP) 
					{
						var bIsTier = false;
						Player oTopPlayer = null;

						foreach (string strKey in m_vPlayersDictionary.Keys)
						{
							Player _oPlayer = m_vPlayersDictionary[strKey];
							if(_oPlayer.IsSitting)
							{
								// The tie flag resets whenever a strictly higher total appears.
								// For example, seated coins 150, 150, 200 end with the top at 200
								// and no tie, while 100, 150, 150 end with the top at 150 and a
								// tie.
								if(oTopPlayer == null || _oPlayer.Coins > oTopPlayer.Coins)
								{
									bIsTier = false;
									oTopPlayer = _oPlayer;
								}
								else if(_oPlayer.Coins == oTopPlayer.Coins)
								{
									bIsTier = true;
								}
							}
						}
					
						bIsNewRound = false;
						if(bIsTier)
						{
							// A single-player tie plays one more round to break it. A World
							// Championship tie ends the match.
							if(MatchType == SBJB2TEMatchType.SINGLE_PLAYER)
							{
								bIsNewRound = true;
								UnityEngine.Debug.Log("[SBJB2TEMatch] WAITING_BETS: Match ended in a tie after " + GlobalManager.Instance.RoundMax + " rounds. Additional round to resolving tie...");
							}
							else
							{
								UnityEngine.Debug.Log("[SBJB2TEMatch] WAITING_BETS: Match ended in a tie after " + GlobalManager.Instance.RoundMax + " rounds");
							}
						}
						else
						{
							UnityEngine.Debug.Log("[SBJB2TEMatch] WAITING_BETS: Match winner after " + GlobalManager.Instance.RoundMax + " rounds is " + oTopPlayer.ID);
						}
						
						if(!bIsNewRound)
						{
							// When the match ends, every seated player below the top total loses.
							// On a tie, players equal to the top get the TIER result. Without a
							// tie, the remaining top player wins.
							foreach (string strKey in m_vPlayersDictionary.Keys)
							{
								Player _oPlayer = m_vPlayersDictionary[strKey];
								if(_oPlayer.IsSitting)
								{
									if(oTopPlayer != null && _oPlayer.Coins < oTopPlayer.Coins)
									{
										ArenaManager.Instance.OnPlayerLostMatch(_oPlayer);
									}
									else if(bIsTier) 
									{
										_oPlayer.MatchResult = SBJB2TEResultState.TIER;
									}
									else 
									{
										ArenaManager.Instance.OnPlayerWinMatch(_oPlayer);
									}
								}
							}
						}
					}
				}
			}
			
			if(bIsNewRound)
			{
				MatchState = SBJB2TEMatchState.WAITING_BETS;

				// Hands and dealer cards are cleared only when a new round really starts, and this
				// happens before NewRound fires, so listeners see an empty table.
				ClearAllPlayerHands();
				ClearDealerCards();
			
				SBJB2TEEventsManager.Send (GameEvent.NewRound, NumRound);

			}
			break;
			
            case "PLAYING":
                MatchState = SBJB2TEMatchState.PLAYING;
				break;
			
			case "DEALER_PLAYING":
            MatchState = SBJB2TEMatchState.DEALER_PLAYING;
				break;
			
			case "SHOWING_DEALER_CARDS":
            MatchState = SBJB2TEMatchState.SHOWING_DEALER_CARDS;

				// In Simply Blackjack, the first player's coins go to the leaderboard only when
				// they beat the best value this match already reported. For example, with a record
				// of 300 and 350 coins, the score is reported and 350 becomes the record.
				if(MatchType == SBJB2TEMatchType.SIMPLY_BLACKJACK && GetPlayers()[0].Coins > SimplyBJCoinsRecord && GamersNetworkManager.isLoaded && GamersNetworkManager.Instance.CurrentLeaderboards != null)
				{
					int iCoins = GetPlayers()[0].Coins;
					UnityEngine.Debug.Log("<b>[SBJB2TEMATCH] Simply Blackjack ... sending player coins to leaderboards:</b> " + iCoins);
					GamersNetworkManager.Instance.CurrentLeaderboards.ReportScore(SBJB2TELeaderboards.SIMPLYBJ_LEADERBOARD, iCoins);
					SimplyBJCoinsRecord = iCoins;
				}
				break;
			
			case "MATCH_FINISHED":
                MatchState = SBJB2TEMatchState.MATCH_FINISHED;
				break;
		}
	}

	public void ClearAllPlayerHands()
	{
		foreach (string ID in m_vPlayersDictionary.Keys)
        {
			m_vPlayersDictionary[ID].ClearHand();
		}	
	}

	public void OnMatchPlayerConnected(Player _newPlayer)
	{
		UnityEngine.Debug.Log("<b>[SBJB2TEMatch] OnMatchPlayerConnected -> </b> " + _newPlayer.ID);

		// Add player to the match
		m_vPlayersDictionary.Add(_newPlayer.ID, _newPlayer);

		SBJB2TEEventsManager.Send(GameEvent.PlayerConnected, _newPlayer);
	}

	public void OnMatchPlayerDisconnected(Player _player)
	{
		UnityEngine.Debug.Log("<b>[SBJB2TEMatch] OnMatchPlayerDisconnected -> </b> " + _player.ID);

		// Notify to other game elements
		SBJB2TEEventsManager.Send(GameEvent.PlayerDisconnected, _player);

		// Remove player from the match
		RemovePlayer(_player);
	}

	public void Exit(bool _isMatchCompleted = false)
	{
		// An online exit leaves the scene only from the request callback, after the server accepts
		// the exit. If the request fails, the client stays where it is.
		if(IsOnline)
		{
			SparkExitMatch();
		}

		if(!IsOnline)
		{
			// Offline exits go back to "Menus" at once, through the warm-up flow when it is
			// enabled.
			if(GlobalManager.isLoaded && GlobalManager.Instance.IsWarmUpEnabled)
			{
				GlobalManager.Instance.LeaveWarmUp("Menus");
			}
			else
			{
				SceneManager.LoadScene("Menus");
			}
		}
	}

    private void SparkExitMatch()
	{
		UnityEngine.Debug.Log("<b>[SBJB2TEMatch] Sending PLAYER_MATCH_EXIT ....</b>");

		// Durable requests are kept by the GameSparks SDK and retried if the connection drops
		// before they are sent.
		new LogEventRequest()
			.SetEventKey("PLAYER_MATCH_EXIT")
			.SetDurable(true)
			.SetEventAttribute("MATCH_ID", MatchOnlineID)
			.Send((response) => 
			{				
				if (!response.HasErrors) 
				{
					UnityEngine.Debug.Log("Your EXIT message has been succesfully sent!");
					// Disconnects from GameSparks before loading "Menus", so the menu scene starts
					// without the match session.
					GS.Disconnect();
				    SceneManager.LoadScene("Menus");
				} 
				else 
				{
					
					UnityEngine.Debug.Log("ERROR sending your EXIT message!");
				}
			});
	}

	public void OnJoined()
	{
		// Offline matches don't notify any server on join.
		if(IsOnline)
		{
			SparkOnJoinedMatch();
		}
	}
	
	private void SparkOnJoinedMatch()
	{
		new LogEventRequest()
			.SetEventKey("PLAYER_MATCH_JOINED")
				.SetDurable(true)
				.SetEventAttribute("MATCH_ID", MatchOnlineID)
				.Send((response) => 
				      {				
			if (!response.HasErrors) {
				UnityEngine.Debug.Log("Your PLAYER_MATCH_JOINED message has been succesfully sent!");
			} else {
				
				UnityEngine.Debug.Log("ERROR sending your PLAYER_MATCH_JOINED message!");
			}
		});
	}
	
	public void ClearDealerCards()
    {
		// DealerHandValue is not recomputed here and keeps its last value until the next
		// AddDealerCard.
		m_vDealerCards.Clear();
	}
	
	public void AddDealerCard(Card _card)
	{	
        m_vDealerCards.Add(_card);
        // The dealer's hand value is recomputed from the full card list after each card.
        CalcDealerHandValue();
		UnityEngine.Debug.Log("Dealed card type " + SBJB2TEUtils.CardCharFromType(_card.Type) + " to dealer with ID " + NumberOfPlayersPlaying + ". Hand value = " + DealerHandValue);
	}

	//******************************
	// MATCH PLAYER ACTIONS
	//******************************

	// SENDS TO SERVER

	public void SendYourBet(int _iYourBet)
	{
		if(IsOnline)
		{
			// Set before sending and cleared in the response callback. It marks a bet or action
			// still in flight.
			IsOnlinePetitionPending = true;
			SparkSendYourBet(_iYourBet);
		}
		else if(OfflineServer.isLoaded && GlobalManager.isLoaded)
		{
			// Offline play uses the local user ID as a number, and int.Parse throws if MyID is not
			// numeric.
			int iMyID = int.Parse(GlobalManager.Instance.MyID);
			OfflineServer.Instance.SetPlayerBet(iMyID, _iYourBet);
		}
	}

    public void Hit(int _iPlayerIndex = 0)
	{
		if(IsOnline)
		{
			IsOnlinePetitionPending = true;
			SparkHit();
		}
		else if(OfflineServer.isLoaded)
		{
			Player oPlayer = GetPlayerByNumber(_iPlayerIndex);
			
			UnityEngine.Debug.Log("Player with character " + GlobalManager.Instance.GetCharacterInfo(oPlayer.Character).Name + " selects HIT with " + ((oPlayer.IsMainHandActive) ? "main" : "splitted") + " hand value " + oPlayer.GetHandValue(oPlayer.IsMainHandActive));
			
			// Offline, the card goes to the player at enumeration position _iPlayerIndex,
			// defaulting to the first player.
			OfflineServer.Instance.AssignCardToPlayer(_iPlayerIndex);
		}
	}
	
	public void Stand(int _iPlayerIndex = 0)
	{
		if(IsOnline)
		{
			Player oPlayer = GetPlayerByUserID(GlobalManager.Instance.MyID);
			
			// Standing on the main hand of a split switches to the split hand and requests a card
			// for it. SparkHit then sends HIT_SPLITTED, because the main hand is no longer active.
			// Only the final stand sends STAND to the server.
			if(oPlayer.TotalCardsInSplittedHand > 0 && oPlayer.IsMainHandActive) 
			{
				oPlayer.IsMainHandActive = false;
				Hit(0);
			}
			else if(oPlayer.TotalCardsInSplittedHand == 0 || oPlayer.TotalCardsInSplittedHand > 0 && !oPlayer.IsMainHandActive) 
			{
				IsOnlinePetitionPending = true;
				SparkStand();
			}
		}
        else if(OfflineServer.isLoaded) 
		{
			Player oPlayer = GetPlayerByNumber(_iPlayerIndex);
					
			// Offline, the same split handling applies: leaving the main hand deals the split hand
			// a card, and any other stand ends the turn.
			if(oPlayer.TotalCardsInSplittedHand > 0) 
			{
				if(oPlayer.IsMainHandActive) 
				{
					oPlayer.IsMainHandActive = false;
					OfflineServer.Instance.AssignCardToPlayer(_iPlayerIndex);
				}
				else 
				{
					OfflineServer.Instance.EndTurn();
				}
			}
			else 
			{
				OfflineServer.Instance.EndTurn();
			}
		}
	}
	
	public void Split(int _iPlayerIndex = 0)
	{
		if(IsOnline)
		{
			IsOnlinePetitionPending = true;
			SparkSplit();
		}
		else if(OfflineServer.isLoaded) 
		{
        	Player oPlayer = GetPlayerByNumber(_iPlayerIndex);
			// The bet doubles before the split. For example, a bet of 50 becomes 100, then the
			// split hand gets its first new card.
			OfflineServer.Instance.SetPlayerBet(_iPlayerIndex, oPlayer.Bet * 2);
			
			OfflineServer.Instance.Split(_iPlayerIndex);
			OfflineServer.Instance.AssignCardToPlayer(_iPlayerIndex);
		}
	}

	public void SendServerUpdateNotification()
	{
			SparkSendServerUpdateNotification();
	}

    public void Double(int _iPlayerIndex = 0)
	{
		if(IsOnline)
		{
			IsOnlinePetitionPending = true;
			SparkDouble();
		}
        else if(OfflineServer.isLoaded) 
		{
			Player oPlayer = GetPlayerByNumber(_iPlayerIndex);
            // Doubling sets the bet to twice its value, deals exactly one card and then marks the
            // player as standing. For example, a bet of 40 becomes 80.
            OfflineServer.Instance.SetPlayerBet(_iPlayerIndex, oPlayer.Bet * 2);
			
			OfflineServer.Instance.AssignCardToPlayer(_iPlayerIndex);
            oPlayer.IsStand = true;
		}
	}
	
	public void Insurance(int _iPlayerIndex = 0)
	{
		if(IsOnline) 
		{
			IsOnlinePetitionPending = true;
			SparkInsurance(true);
		}
		else if(OfflineServer.isLoaded) 
		{
			Player oPlayer = GetPlayerByNumber(_iPlayerIndex);
			
			// Insurance is half the bet, truncated by the int cast. For example, a bet of 25 gives
			// an insurance bet of 12.
			oPlayer.InsuranceBet = (int)(oPlayer.Bet * 0.5);
			
			OfflineServer.Instance.EndTurn();
			
			SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.INSURANCE, oPlayer.ID);
		}
	}
	
	public void RejectInsurance()
	{
		if(IsOnline)
		{
			// Only online matches send a refusal. Offline, rejecting insurance does nothing here.
			IsOnlinePetitionPending = true;
			SparkInsurance(false);
		}
	}
	
	public void Taunt(string _playerID = "0")
	{
		if(IsOnline) 
		{
			SparkTaunt();
		}
		else
		{
			// Offline taunts stay local and carry _playerID, which defaults to "0".
			SBJB2TEEventsManager.Send(GameEvent.PlayerTaunt, _playerID);
		}
	}
	
	public void SendChat(string _strText)
	{
		if(IsOnline)
		{
			SparkSendChat( _strText);
		}
	}

	public void CalcDealerHandValue()
    {
		DealerHandValue = SBJB2TEUtils.GetHandValue(DealerCards);
	}
	
	public bool IsPlayerIDPlayingRound( string _id)
	{
		// Returns false rather than throwing while the round list has not been assigned.
		return PlayersIDPlayingRound != null && PlayersIDPlayingRound.Contains( _id);
	}

	//******************************
	// SPARK
	//******************************

   
	#region Spark

	private void SparkSendYourBet(int _iYourBet)
	{
		new LogEventRequest()
			.SetEventKey("SET_BET")
			.SetDurable(true)
			.SetEventAttribute("MATCH_ID", MatchOnlineID)
			.SetEventAttribute("AMOUNT", _iYourBet)
			.Send((response) => 
			      {	
			IsOnlinePetitionPending = false;			
			if (!response.HasErrors) 
			{
				UnityEngine.Debug.Log("Your bet has been succesfully sent!");
			} 
			else 
			{
				UnityEngine.Debug.Log("ERROR sending your bet!");
			}
		});
	}
	
	private void SparkHit()
	{
		Player oPlayer = GetPlayerByUserID(GlobalManager.Instance.MyID);
		string strAction = "HIT";
		// The hit goes to the split hand once the split hand has cards and either the main hand is
		// no longer active or the main hand has reached 21 or more. For example, a main hand of 22
		// with split cards sends HIT_SPLITTED even while the main hand is still active.
		if((oPlayer.TotalCardsInSplittedHand > 0 && oPlayer.GetHandValue(true) >= 21) || (oPlayer.TotalCardsInSplittedHand > 0 && !oPlayer.IsMainHandActive)) 
		{
			strAction = "HIT_SPLITTED";
		}

		new LogEventRequest()
			.SetEventKey("PLAYER_ACTION")
			.SetDurable(true)
				.SetEventAttribute("MATCH_ID", MatchOnlineID)
				.SetEventAttribute("ACTION", strAction)
				.Send((response) => 
				      {	
			// The pending flag is cleared on both success and error, so a failed action doesn't
			// block later ones.
			IsOnlinePetitionPending = false;
			if (!response.HasErrors) 
			{
				UnityEngine.Debug.Log("Your action been succesfully sent!");
					// The turn timer resets only after the server accepts the action.
					ArenaManager.Instance.ResetCurrentPlayerTurnTimer();
			} 
			else 
			{				
				UnityEngine.Debug.Log("ERROR sending your action!");
			}
		});

	}
	
	private void SparkStand()
	{
		new LogEventRequest()
			.SetEventKey("PLAYER_ACTION")
				.SetDurable(true)
				.SetEventAttribute("MATCH_ID", MatchOnlineID)
				.SetEventAttribute("ACTION", "STAND")
				.Send((response) => 
				      {				
			IsOnlinePetitionPending = false;
			if (!response.HasErrors) {
				UnityEngine.Debug.Log("Your action been succesfully sent!");
					ArenaManager.Instance.ResetCurrentPlayerTurnTimer();
			} else {				
				UnityEngine.Debug.Log("ERROR sending your action!");
			}
		});
	}
	
	private void SparkSplit()
	{
		new LogEventRequest()
			.SetEventKey("PLAYER_ACTION")
				.SetDurable(true)
				.SetEventAttribute("MATCH_ID", MatchOnlineID)
				.SetEventAttribute("ACTION", "SPLIT")
				.Send((response) => 
				      {				
			IsOnlinePetitionPending = false;
			if (!response.HasErrors) {
				UnityEngine.Debug.Log("Your action been succesfully sent!");
					ArenaManager.Instance.ResetCurrentPlayerTurnTimer();
			} else {				
				UnityEngine.Debug.Log("ERROR sending your action!");
			}
		});
	}
	
	private void SparkSendServerUpdateNotification()
	{
		UnityEngine.Debug.Log("<b>[SBJB2TEMatch] Sending your UPDATE_15_SECONDS event!</b>");

		// Sent as-is, with no pending flag and no IsOnline check in SendServerUpdateNotification.
		new LogEventRequest()
			.SetEventKey("UPDATE_15_SECONDS")
				.SetDurable(true)
				.SetEventAttribute("MATCH_ID", MatchOnlineID)
				.Send((response) => 
				      {				
			if (!response.HasErrors) 
			{
				UnityEngine.Debug.Log("Your UPDATE_15_SECONDS been succesfully sent!");
			} 
			else 
			{				
				UnityEngine.Debug.Log("ERROR sending your UPDATE_15_SECONDS!");
			}
		});
	}
	
	private void SparkDouble()
	{
		new LogEventRequest()
			.SetEventKey("PLAYER_ACTION")
				.SetDurable(true)
				.SetEventAttribute("MATCH_ID", MatchOnlineID)
				.SetEventAttribute("ACTION", "DOUBLE")
				.Send((response) => 
				      {				
			IsOnlinePetitionPending = false;
			if (!response.HasErrors) {
				UnityEngine.Debug.Log("Your action been succesfully sent!");
					ArenaManager.Instance.ResetCurrentPlayerTurnTimer();
			} else {				
				UnityEngine.Debug.Log("ERROR sending your action!");
			}
		});
	}
	
	private void SparkInsurance(bool _bDecision)
	{
		new LogEventRequest()
			.SetEventKey("PLAYER_ACTION")
				.SetDurable(true)
				.SetEventAttribute("MATCH_ID", MatchOnlineID)
				.SetEventAttribute("ACTION", (_bDecision) ? "INSURANCE_YES" : "INSURANCE_NO")
				.Send((response) => 
				      {				
			IsOnlinePetitionPending = false;
			if (!response.HasErrors) 
			{
					UnityEngine.Debug.Log("Your action been succesfully sent!");
					ArenaManager.Instance.ResetCurrentPlayerTurnTimer();
				} 
			else 
			{				
				UnityEngine.Debug.Log("ERROR sending your action!");
			}
		});
	}
	
	private void SparkTaunt()
	{
		// Taunts set no pending flag, so they never block bets or actions.
		new LogEventRequest()
			.SetEventKey("PLAYER_TAUNT")
				.SetDurable(true)
				.SetEventAttribute("MATCH_ID", MatchOnlineID)
				.Send((response) => 
				      {				
			if (!response.HasErrors) {
				UnityEngine.Debug.Log("Your TAUNT been succesfully sent!");
			} else {				
				UnityEngine.Debug.Log("ERROR sending your TAUNT!");
			}
		});
	}
	
	private void SparkSendChat(string _strText)
	{
		// Chat uses its own pending flag, so a message in flight doesn't mark a game action as
		// pending.
		IsOnlineChatSendPending = true;
		
		new LogEventRequest()
			.SetEventKey("PLAYER_CHAT")
				.SetDurable(true)
				.SetEventAttribute("MATCH_ID", MatchOnlineID)
				.SetEventAttribute("TEXT", _strText)
				.Send((response) => 
				      {				

			IsOnlineChatSendPending = false;

			if (!response.HasErrors) 
			{
				UnityEngine.Debug.Log("Your chat has been succesfully sent!");
			} 
			else 
			{				
				UnityEngine.Debug.Log("ERROR sending your chat!");
			}
		});
	}

	#endregion
}

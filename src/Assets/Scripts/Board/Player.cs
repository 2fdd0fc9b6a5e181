/*
 * Holds one seat's blackjack state: identity, table slot, bet and coin amounts, round and match
 * results, and two card lists, a main hand and a split hand. Cards enter through AddCard, whose
 * flag picks the list, and hand values and blackjack checks are passed on to SBJB2TEUtils.
 * SitOnTable sets the slot and sends connect or disconnect events, with slot -1 meaning not
 * seated. ClearHand resets the per-round state and is also run by the constructor.
 */
using System.Collections.Generic;

public class Player
{
	#region Variables
	private List<Card> m_vMainHandCards = new List<Card>();
	private List<Card> m_vSplittedHandCards = new List<Card>();
	#endregion
	
	#region Constructors
	public Player(string _ID, string _DisplayName, SBJB2TECharacters _character = SBJB2TECharacters.DIETER)
	{
		ID = _ID;
		DisplayName = _DisplayName;
		Character = _character;

		// A new player starts at slot -1, so IsSitting stays false until SitOnTable gets a slot of
		// 0 or more.
		TableSlot = -1;
		ClearHand();
	}
	#endregion

	#region Properties
	public string ID { get; private set; }
	public string DisplayName { get; private set; }
	public SBJB2TECharacters Character { get; set; }
	public int TableSlot { get; private set; }
	public List<Card> MainHand { get { return m_vMainHandCards; } }
	public List<Card> SplittedHand { get { return m_vSplittedHandCards; } }
	public int TotalCardsInMainHand { get { return m_vMainHandCards.Count; } }
	public int TotalCardsInSplittedHand { get { return m_vSplittedHandCards.Count; } }
	public bool IsMainHandActive { get; set; }
	public int Bet { get; set; }
	public int Coins { get; set; }
	public bool IsStand { get; set; }
	public bool IsSitting { get { return TableSlot != -1; } }	
	public int InsuranceBet { get; set; }
	public SBJB2TEResultState RoundResult { get; set; }
	public SBJB2TEResultState MatchResult { get; set; }
	/// <summary>
	/// The count checks come first, so the index reads run only on exactly two main cards; a
	/// shorter hand returns false instead of throwing. A split is allowed once, while the split
	/// hand is empty, and only for two cards of the same Type.
	/// </summary>
	public bool CanSplit { get { return (TotalCardsInMainHand == 2) && (TotalCardsInSplittedHand == 0) && m_vMainHandCards[0].Type == m_vMainHandCards[1].Type; } }	
	#endregion

	#region Public Methods
	/// <summary>
	/// Bet and Coins are kept; only active-hand, stand, insurance, card and result state are reset.
	/// </summary>
	public void ClearHand()
	{
		IsMainHandActive = true;
        IsStand = false;   
        InsuranceBet = 0;
        
		ClearMainHand();
		ClearSplitHand();

		MatchResult = SBJB2TEResultState.UNDEFINED;
		RoundResult = SBJB2TEResultState.UNDEFINED;
	}
	public void ClearMainHand()
	{
		m_vMainHandCards.Clear();
	}
	public void ClearSplitHand()
	{
		m_vSplittedHandCards.Clear();
	}
	public void AddCard(Card _card, bool _bMainHand)
	{
		if(_bMainHand)
			m_vMainHandCards.Add(_card);
		else
			m_vSplittedHandCards.Add(_card);

		UnityEngine.Debug.Log("Dealed card type " + SBJB2TEUtils.CardCharFromType(_card.Type)
			+ " to player with ID " + ID + " at " + ((_bMainHand) ? "main" : "splitted") + " hand");
	}
	public Card GetCard(int _cardIndex, bool _bMainHand)
	{
		if(_bMainHand)
			return m_vMainHandCards[_cardIndex];
		else
			return m_vSplittedHandCards[_cardIndex];
	}
	public int GetHandValue(bool _bMainHand)
	{
		List<Card> hand = (_bMainHand) ? m_vMainHandCards : m_vSplittedHandCards;

		return SBJB2TEUtils.GetHandValue(hand);
	}
    public bool HasBlackjack()
    {
        // hand stays null unless the player is seated, on the main hand, holds exactly two main
        // cards and has not split, and that null is what HasBlackjack then receives.
        List<Card> hand = null;
        if(IsSitting &&
            IsMainHandActive &&
            m_vMainHandCards.Count == 2 && 
           m_vSplittedHandCards.Count == 0)
            hand = m_vMainHandCards;

        return SBJB2TEUtils.HasBlackjack(ref hand);
    }
	public void SitOnTable(int _iTableSlot)
	{
		// A negative slot means leaving: the disconnect event is sent while TableSlot still holds
		// the old slot, and only then is it reset to -1.
		if(_iTableSlot < 0)
		{
			SBJB2TEEventsManager.Send(GameEvent.PlayerDisconnected, this);
			TableSlot = -1;
		}
		else
		{
			// Note: pre-broadcast
			if(!IsSitting || ((IsSitting)&&(TableSlot != _iTableSlot)))
      {
          // This runs only when the slot changes, so sitting again in the same slot sends nothing.
          // The slot is stored before Send so listeners read the new value.
          TableSlot = _iTableSlot;
          SBJB2TEEventsManager.Send(GameEvent.PlayerConnected, this);    
      }
		}
	}
	#endregion
}

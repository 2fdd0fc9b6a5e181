/*
 * Builds and deals from a static 52-card deck in which each card is a two-character string of rank
 * then suit. The static constructor fills the deck in order, and Shuffle randomizes it in place.
 * GetNextCard deals from the top using a shared index, and reshuffles automatically once the last
 * card is dealt.
 */
using System;
using System.Linq;

public static class DeckModule
{
	/// <summary>
	/// Ten is written "X" so that every card string is exactly two characters.
	/// </summary>
	private static readonly string[]	RANKS	= new string[] {"A", "2", "3", "4", "5", "6", "7", "8", "9", "X", "J", "Q", "K"};
	private static readonly string[]	SUITS	= new string[] {"C", "D", "H", "S"};
	private static string[]				ms_cards = null;
	/// <summary>
	/// Index of the next card GetNextCard will hand out; Shuffle resets it to 0.
	/// </summary>
	private static int					ms_lastDealtCard = 0;
	
	static DeckModule()
	{
		// create the deck on initialisation
		InitModule();
	}
	
	public static void InitModule()
	{
		int iCardsNumber = RANKS.Length * SUITS.Length;
		ms_cards = new string[iCardsNumber];
		
		for(int iSuitIterator = 0; iSuitIterator < SUITS.Length; ++iSuitIterator)
		{
			// Cards are stored suit-major at suit*13+rank, so the deck starts AC..KC; for example,
			// QH lands at 2*13+11=37.
			for(int iRankIterator = 0; iRankIterator < RANKS.Length; ++iRankIterator)
				ms_cards[iSuitIterator * RANKS.Length + iRankIterator] = RANKS[iRankIterator] + SUITS[iSuitIterator];
		}

        UnityEngine.Debug.Log("Deck created: " + ToString());
	}
	
	public static void Shuffle(int _times = 3)
	{
        //Shuffle to randomize
        int iOtherCard;
        string strOtherCardData;

        for (int iShuffleIterator = 0; iShuffleIterator < _times; ++iShuffleIterator)
        {
            // Each pass swaps every position with a random index in [0, Length), since the max of
            // Random.Range(int,int) is exclusive; a card can swap with itself.
            for (int iCardIterator = 0; iCardIterator < ms_cards.Length; ++iCardIterator)
            {
                // random card in the deck
                iOtherCard = UnityEngine.Random.Range(0, ms_cards.Length);

                // Do the replacement
                strOtherCardData = ms_cards[iCardIterator];
                ms_cards[iCardIterator] = ms_cards[iOtherCard];
                ms_cards[iOtherCard] = strOtherCardData;
            }
        }
 		
		// After any shuffle, dealing restarts from the top.
		ms_lastDealtCard = 0;

        UnityEngine.Debug.Log("Deck suffled: " + ToString());
	}
	
	public static string GetNextCard()
	{
		if(ms_cards != null && 
		   ms_cards.Length > 0 && 
		   ms_lastDealtCard < ms_cards.Length)
		{
			// -> Dealt a card do the dealer
			string szCard = ms_cards[ms_lastDealtCard++];

            UnityEngine.Debug.Log("Next card from the deck is: " + szCard);

            // -> Shuffle the deck once every card has been dealt
            if (ms_lastDealtCard == ms_cards.Length)
                Shuffle();

            return szCard;
		}
		
		// -> No more cards or problem restarting
		return null;
	}

    public static string ToString()
    {
        string str = string.Empty;
        // The result starts with a space, e.g. " AC 2C ...".
        foreach (string card in ms_cards)
            str = str + " " + card;

        return str;
    }
}

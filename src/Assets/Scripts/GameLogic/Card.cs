/*
 * Holds a playing card's suit, rank type and face-up flag. A card is built either from enum values
 * or from a two-character text code. Its point value is worked out from the rank on every read.
 */
using UnityEngine;

public class Card 
{
	#region Constructors
	/////////////////////////////////////////////////////////////////////////////


	public Card(SBJB2TECardSuit _suit, SBJB2TECardType _type)
	{
        Suit = _suit;
        Type = _type;
        IsFaceUp = true;
	}

	public Card(string _strCard)
	{
        // Upper-casing first lets lower-case codes parse. The first character is read as the rank
        // and the second as the suit. Any other length only logs an error, which leaves Suit and
        // Type at their enum defaults while the card is still set face up.
        _strCard = _strCard.ToUpper();
        if (_strCard.Length == 2)
        {
            Type = SBJB2TEUtils.CardTypeFromChar(_strCard[0]);
            Suit = SBJB2TEUtils.CardSuitFromChar(_strCard[1]);
        }else
        {
            UnityEngine.Debug.LogError("<b>[Card] Error parsing from string: " + _strCard);
        }
        IsFaceUp = true;
	}
	#endregion
    #region Public Variables&Properties
    /////////////////////////////////////////////////////////////////////////////


    /// <summary>
    /// Gets the card is face up.
    /// </summary>
    public bool IsFaceUp
    {
        get;
        private set;
    }
    /// <summary>
    /// Gets the suit of the card.
    /// </summary>
    public SBJB2TECardSuit Suit
    {
        get;
        private set;
    }
    /// <summary>
    /// Gets the type of the card.
    /// </summary>
    public SBJB2TECardType Type
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the card value.
    /// </summary>
    public int Value
    {
        // Nothing is cached, so the value always matches the current Type.
        get { return GetCardValue(); }
    }

    #endregion


    #region Public Methods
    /////////////////////////////////////////////////////////////////////////////


    public void Flip()
    {
        // Toggles rather than sets, so two calls restore the original state.
        IsFaceUp = !IsFaceUp;
    }

    #endregion
    #region Private Methods
    /////////////////////////////////////////////////////////////////////////////


    /// <summary>
    /// Gets the card value.
    /// </summary>
    private int GetCardValue()
    {
        // Jack, queen and king all count as 10. Every other rank returns its enum's underlying
        // integer, so the enum numbering decides those values.
        if (Type == SBJB2TECardType.J || Type == SBJB2TECardType.Q || Type == SBJB2TECardType.K)
        {
            return 10;
        }
        return (int)Type;
    }


    #endregion


}

/*
 * Holds one leaderboard row: a player's id, name, country and rank, and optionally one score cell
 * per character. The cell scores are summed into TotalScore. The constructor builds the cells only
 * when asked. SetCharacterScore keeps TotalScore in step by swapping a cell's old score for the
 * new one.
 */
using System;
using GameSparks.Api.Responses;

public class SBJB2TERankCell
{
    #region Variables
    public int Score = -1;
    #endregion  
    
    #region Constructors
    public SBJB2TERankCell(SBJB2TECharacters _kCharacter)
    {
        Character = _kCharacter;

        // Starts at 0 rather than the field's -1, so the first SetCharacterScore subtracts nothing
        // from TotalScore.
        Score = 0;
    }
    #endregion      

    #region Properties
    public SBJB2TECharacters Character { get; private set; }

    #endregion      
}

public class SBJB2TERankEntry
{
    #region Variables
    public string UserId;
    public string UserName;

    public SBJB2TERankCell[] EntryCells;

    public long Rank = -1L;
    #endregion  
    
    #region Constructors
    public SBJB2TERankEntry(string _sUserId, string _sUserName, string _sCountry, long _lRank, bool _areCharactersDisplayed = false)
    {
        UserId = _sUserId;
        UserName = _sUserName;
        Country = _sCountry;
        Rank = _lRank;
        if(_areCharactersDisplayed)
        {
            SBJB2TECharacters[] _characters = (SBJB2TECharacters[])Enum.GetValues(typeof(SBJB2TECharacters));
            // One slot fewer than the enum has values, because TOTAL_CHARACTERS is skipped below;
            // every other character is stored at the index equal to its integer value.
            EntryCells = new SBJB2TERankCell[_characters.Length - 1];

            foreach(SBJB2TECharacters _ch in _characters)
            {
                if(SBJB2TECharacters.TOTAL_CHARACTERS.Equals(_ch))
                    continue;
                EntryCells[(int)_ch] = new SBJB2TERankCell(_ch);
            }
        }
    }
    #endregion      

    #region Properties
    public string Country { get; set; }
    /// <summary>
    /// The isLoaded guard and the null checks make this return false, instead of comparing, when
    /// either id is missing.
    /// </summary>
    public bool IsMyScore { get { return GlobalManager.isLoaded && GlobalManager.Instance.MyOnlineID != null && UserId != null && GlobalManager.Instance.MyOnlineID.Equals(UserId); } }

    public int TotalScore { get; set; }
    #endregion
    
    #region Public methods
    public void SetCharacterScore(SBJB2TECharacters _kCharacter, int _iScore)
    {
        if(_kCharacter == SBJB2TECharacters.TOTAL_CHARACTERS)
            UnityEngine.Debug.Log("<b>RankEntry.AddCharacterScore</b> Unknow character error!");

        // Cells exist only if the constructor was asked to build them. Example: a cell at 50 with
        // TotalScore 50, set to 30, gives 50 - 50 + 30 = 30.
        if(EntryCells[(int)_kCharacter] != null)
        {
            TotalScore -= EntryCells[(int)_kCharacter].Score;
            EntryCells[(int)_kCharacter].Score = _iScore;
            TotalScore += EntryCells[(int)_kCharacter].Score;
        }
        else
        {
            UnityEngine.Debug.Log("<b>RankEntry.AddCharacterScore</b> EntryCells weren't initialized!");
        }
    }
    #endregion
}

/*
 * Collects one page of leaderboard rows, filling each entry's scores from the server's GSData
 * before appending it to PageEntries.
 */
using System.Collections.Generic;
using GameSparks.Core;

public class SBJB2TERankList
{
    #region Properties
    public bool IsThereLowerPage;
    public bool IsThereUpperPage;

    public List<SBJB2TERankEntry> PageEntries;
    #endregion
  
    #region Variables
    public int CurrentPage = -1;
    public int TotalPages = -1;
    #endregion  
    
    #region Constructors
    public SBJB2TERankList()
    {
        // ACTUAL LIST PAGE
        PageEntries = new List<SBJB2TERankEntry>();
    }
    #endregion      
    
    #region Public methods
    public void AddEntry(SBJB2TERankEntry rankEntry, GSData leaderboardBaseData, string eventKey, string scoreID)
    {
        // NOTE:    Characters scores are retrieved only if they have been previously initialized
        if (rankEntry.EntryCells != null)
        {
            foreach(SBJB2TERankCell _cell in rankEntry.EntryCells)
            {
                if(_cell != null)
                {
                    // The key is scoreID, the character's enum name, an underscore and eventKey;
                    // for example scoreID "S", eventKey "E" and a character named N give "SN_E". A
                    // missing key leaves that cell's score unchanged.
                    string _strScoreID = scoreID + _cell.Character + "_" + eventKey;
                    // SCORE
                    if(leaderboardBaseData.ContainsKey(_strScoreID))
                        rankEntry.SetCharacterScore(_cell.Character, leaderboardBaseData.GetInt(_strScoreID) ?? 0);    
                }
            }
        }
        else if(leaderboardBaseData.ContainsKey(scoreID))
            rankEntry.TotalScore = leaderboardBaseData.GetInt(scoreID) ?? 0;

        // The entry is added even when no score key was found.
        PageEntries.Add(rankEntry);            
    }  
    #endregion
}

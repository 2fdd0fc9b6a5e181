/*
 * Sends game results to GameSparks as log events and reads leaderboards back, reporting every
 * outcome through SBJB2TEEventsManager events instead of return values. ReportScore routes wins
 * and defeats to a per-character counter event and the points leaderboard to a points event, which
 * on success requests the player's rank. Rank lists are paged through the shared m_lOffset: -1
 * asks for entries around the player, and 0 or more is an offset for a paged request.
 * RetrieveRankList resets it, ForwardRankList and RewindRankList shift it by one page, and a
 * response with shown entries sets it again from the first entry's rank. Requests are
 * asynchronous, so the offset only settles when a response arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class LeaderboardsGSImplementation : ILeaderboardsImplementation
{
    #region Variables
    /// <summary>
    /// -1 selects the around-me request in SparkRequestLeaderboard; 0 or more is used as the
    /// request offset.
    /// </summary>
    private long m_lOffset = -1L;
    #endregion
    
    #region Constructors
    public LeaderboardsGSImplementation()
    {
        
    }
    #endregion
    
    #region Public methods
    public void ReportScore(SBJB2TELeaderboards _kLeaderboard, object _data = null)
    {
        // _data is unboxed by cast: a character for wins and defeats, an int for the points
        // leaderboard, so a null _data throws here. Any other leaderboard value does nothing.
        switch(_kLeaderboard)
        {
            case SBJB2TELeaderboards.WINS_LEADERBOARD:
            case SBJB2TELeaderboards.DEFEATS_LEADERBOARD:
                SparkSubmitWorldChampionshipWin(_kLeaderboard, (SBJB2TECharacters)_data);
                break;
			case SBJB2TELeaderboards.SIMPLYBJ_LEADERBOARD:
                SparkSubmitSimplyBJ((int)_data);
                break;
        }
    }
    private void SparkSubmitWorldChampionshipWin(SBJB2TELeaderboards _kLeaderboard, SBJB2TECharacters _kCharacter)
    {
        // Get event shortcode
        string _strShortCode = null;
        // Only the two championship leaderboards get a short code; it is used both as the event
        // key suffix and as an attribute name.
        if(SBJB2TELeaderboards.WINS_LEADERBOARD.Equals(_kLeaderboard))
            _strShortCode = "WINS";
        else if(SBJB2TELeaderboards.DEFEATS_LEADERBOARD.Equals(_kLeaderboard))
            _strShortCode = "DEFEATS";

        // Get character string
        string _strCharacter = null;
        // TOTAL_CHARACTERS is rejected with an error log; any other value uses its enum name.
        // Example: a win for DIETER sends key SUBMIT_RANKED_WINS with attributes WINS and
        // DIETER_WINS, each set to 1.
        if(!SBJB2TECharacters.TOTAL_CHARACTERS.Equals(_kCharacter))
            _strCharacter = System.Enum.GetName(typeof(SBJB2TECharacters), _kCharacter);
        else
            Debug.LogError("ReportScore - Unknow player character");

        // With no short code or no character name the method returns without sending anything.
        if(string.IsNullOrEmpty(_strShortCode) || string.IsNullOrEmpty(_strCharacter))
        {
            return;
        }

        Debug.Log("<b>[SBJB2TEMatch] Sending SUBMIT_RANKED_WINS ....</b>");
        // Each report adds 1 to both the overall counter and the per-character counter, so one
        // call updates two values.
        new LogEventRequest().SetEventKey("SUBMIT_RANKED_" + _strShortCode)
                             .SetEventAttribute(_strShortCode, 1)
                             .SetEventAttribute(_strCharacter + "_" + _strShortCode, 1)
                             .SetDurable(true)
                             .Send((response) => {
                                 if (!response.HasErrors) {
                                     Debug.Log("Your SUBMIT_RANKED_WINS message has been succesfully sent!");
                                 }
                                 else {
                                     Debug.Log("ERROR sending your SUBMIT_RANKED_WINS message!");
                                 }
                             });
    }
    private void SparkSubmitSimplyBJ(int _score)
    {
        // Zero and negative scores are dropped and no request is made.
        if(_score <= 0)
        {
            Debug.Log("Ignored score submission, because score equals ZERO!");
            return;
        }

        Debug.Log("<b>[SBJB2TEMatch] Sending SUBMIT_RANKED_WINS ....</b>");
        new LogEventRequest().SetEventKey("SUBMIT_SIMPLYBJ_POINTS")
            .SetEventAttribute("POINTS", _score)
            .SetDurable(true)
            .Send((response) => {
                if (!response.HasErrors) {
                    Debug.Log("Your SUBMIT_RANKED_WINS message has been succesfully sent!");
                    // The rank is requested only after the points submission succeeded, and for
                    // the local player's online ID.
                    RetrievePlayerRank(SBJB2TELeaderboards.SIMPLYBJ_LEADERBOARD, GlobalManager.Instance.MyOnlineID);
                }
                else {
                    Debug.Log("ERROR sending your SUBMIT_RANKED_WINS message!");
                }
            });
    }
    public void RetrievePlayerRank(SBJB2TELeaderboards _kLeaderboard, string _userID)
    {
        // Get Leaderboard code
        string _strLeaderboardId = System.Enum.GetName(typeof(SBJB2TELeaderboards), _kLeaderboard);

        List<string> leaderboardIds = new List<string>();
        leaderboardIds.Add(_strLeaderboardId);

        // This if guards only the request below: when GlobalManager is not loaded or GameSparks is
        // unavailable or unauthenticated, nothing is sent and neither rank event fires.
        if(GlobalManager.isLoaded
            && GS.Available
            && GS.Authenticated)
        new LeaderboardsEntriesRequest().SetLeaderboards(leaderboardIds).SetPlayer(_userID).Send((response) => {

            // The defaults assume failure; _bError clears only once both a rank of 0 or more and a
            // non-empty country are found.
            int _rank = -1;
            string _strCountry = string.Empty;
            bool _bError = true;

            // Only the key equal to the leaderboard's enum name is read; its value is cast to a
            // list and just the first entry is used.
            foreach (string key in response.JSONData.Keys) {

                Debug.Log("Current key" + key);
                if(key.Equals(_strLeaderboardId))
                {
                    List<object> _entries = (List<object>)response.JSONData[key];
                    if (_entries.Count > 0) {

                        IDictionary<string, object> _rankJSON = (IDictionary<string, object>)_entries[0];

                        // Aqui hay que obtener ciertos parámetros de Entry para saber qué entrada se ha devuelto
                        foreach(string _entryKey in _rankJSON.Keys)
                        {
                            switch(_entryKey)
                            {
                                case "rank":
                                    // The rank is parsed from the value's text form, so any value
                                    // whose text is an integer is accepted.
                                    if (int.TryParse(_rankJSON["rank"].ToString(), out _rank))
                                        Debug.Log("Success requesting rank! Your rank is " + _rank);
                                    break;
                                case "country":
                                    _strCountry = _rankJSON["country"].ToString();
                                    Debug.Log("Success requesting country! Your country is " + _strCountry);
                                    break;
                            }
                        }

                        // An entry with a rank but no country still counts as a failure.
                        if(_rank >= 0 && !string.IsNullOrEmpty(_strCountry))
                        {
                            SBJB2TEEventsManager.Send(GameEvent.LeaderboardsGotPlayerRankSuccess, _userID, _rank, _strCountry);
                            _bError = false;
                        }
                    }
                }
            }

            // The failure event covers a missing key, an empty entry list, and a rank or country
            // that was not found.
            if(_bError)
            {
                Debug.LogError("Error requesting rank!");
                SBJB2TEEventsManager.Send(GameEvent.LeaderboardsGotPlayerRankFails);    
            }
        });
    }
    public void RetrieveRankList(SBJB2TELeaderboards _kLeaderboard)
    {
        // Back to -1, so the next request is centred on the player instead of a fixed offset.
        m_lOffset = -1L;

        SparkRequestLeaderboard(_kLeaderboard);
    }
    public void ForwardRankList(SBJB2TELeaderboards _kLeaderboard)
    {
        // Example: a page whose first rank is 11 leaves the offset at 10, and forward makes it 15
        // for the next request. If no response had set it yet, -1 becomes 4.
        m_lOffset += VISIBLE_ENTRIES_BY_PAGE;

        SparkRequestLeaderboard(_kLeaderboard);
    }
    public void RewindRankList(SBJB2TELeaderboards _kLeaderboard)
    {
        // Clamped at 0, so rewinding near the top asks for the first page; this also keeps it from
        // reaching -1 and switching to an around-me request. Example: 3 minus 5 gives -2, which
        // becomes 0.
        m_lOffset -= VISIBLE_ENTRIES_BY_PAGE;

        if(m_lOffset < 0L)
            m_lOffset = 0L;

        SparkRequestLeaderboard(_kLeaderboard);
    }
    #endregion
    
    #region Private methods
    private void SparkRequestLeaderboard(SBJB2TELeaderboards _kLeaderboard)
    {
        // Get Leaderboard code
        string _strLeaderboardId = System.Enum.GetName(typeof(SBJB2TELeaderboards), _kLeaderboard);

        // Get category code
        string _strCategory = null;
        // Only wins and defeats get a category; for the points leaderboard it stays null in the
        // logs and in the AddEntry calls.
        if(SBJB2TELeaderboards.WINS_LEADERBOARD.Equals(_kLeaderboard))
            _strCategory = "WINS";
        else if(SBJB2TELeaderboards.DEFEATS_LEADERBOARD.Equals(_kLeaderboard))
            _strCategory = "DEFEATS";

        Debug.Log("<b>[SBJB2TEMatch] REQUEST_" + _strLeaderboardId + "....</b>");
        // A negative offset chooses the around-me request; otherwise a paged
        // LeaderboardDataRequest starting at m_lOffset is used.
        if(m_lOffset < 0L)
        {
            // GET Leaderboard data
            new AroundMeLeaderboardRequest().SetLeaderboardShortCode(_strLeaderboardId)
                .SetDontErrorOnNotSocial(true)
                .SetEntryCount(INTERNAL_ENTRIES_BY_PAGE)
                         .Send((response) => {
                             // Character data is shown for every leaderboard except the points
                             // one, and this flag also picks the SUM- or MAX-POINTS tag passed to
                             // AddEntry.
                             bool _areCharactersDisplayed = (!SBJB2TELeaderboards.SIMPLYBJ_LEADERBOARD.Equals(_kLeaderboard));

                             if (!response.HasErrors) {
                                 int _totalEntries = 0;
                                 SBJB2TERankList _rankList = new SBJB2TERankList();

                                 if(SBJB2TELeaderboards.WINS_LEADERBOARD.Equals(_kLeaderboard)
                                    || SBJB2TELeaderboards.DEFEATS_LEADERBOARD.Equals(_kLeaderboard)
                                    || SBJB2TELeaderboards.SIMPLYBJ_LEADERBOARD.Equals(_kLeaderboard) /* ADD new leaderboard for TRAINING cases here! */
                                   )
                                 {
                                     // INTERNAL_ENTRIES_BY_PAGE (6) entries are requested but at
                                     // most VISIBLE_ENTRIES_BY_PAGE (5) are added, while
                                     // _totalEntries counts all of them, so a sixth entry shows
                                     // that another page follows.
                                     foreach (var _leaderboardEntry in response.Data) {
                                         if(_rankList.PageEntries.Count < VISIBLE_ENTRIES_BY_PAGE)
                                            _rankList.AddEntry(new SBJB2TERankEntry(_leaderboardEntry.UserId, 
                                                    _leaderboardEntry.UserName, 
                                                    _leaderboardEntry.Country, 
                                                    _leaderboardEntry.Rank ?? 0L, 
                                                    _areCharactersDisplayed), 
                                                _leaderboardEntry.BaseData, 
                                                _strCategory, 
                                                (_areCharactersDisplayed) ? "SUM-" : "MAX-POINTS");

                                         _totalEntries++;
                                     }
                                 }

                                 // HACK: Bug when ranking is empty -1 rank.. 
                                 if(_rankList.PageEntries.Count > 0)
                                 {
                                     // The offset is derived from the first shown entry's rank, so
                                     // rank 1 gives 0 and rank 11 gives 10. A missing rank was
                                     // stored as 0 and gives -1. With no shown entries the offset
                                     // stays -1.
                                     m_lOffset = _rankList.PageEntries[0].Rank - 1L;
                                 }
                                 // A lower page exists when the offset is above 0, and an upper
                                 // page when more entries arrived than were shown, for example 6
                                 // received and 5 shown.
                                 _rankList.IsThereLowerPage = (m_lOffset > 0L);
                                 _rankList.IsThereUpperPage = (_totalEntries > _rankList.PageEntries.Count);

                                 SBJB2TEEventsManager.Send(GameEvent.LeaderboardsGotRankListSuccess, response.LeaderboardShortCode, _rankList, _areCharactersDisplayed);
                                 Debug.Log("Your REQUEST_RANKED_" + _strCategory + " has been succesfully received with code: " + response.LeaderboardShortCode);
                             }
                             else {

                                 // HACK: GSData leaderboardShortCode = null... WORKAROUND not 100% fiable
                                 if(response.Errors.BaseData.ContainsKey("leaderboardShortCode") 
                                    && response.Errors.BaseData["leaderboardShortCode"].Equals("NO_ENTRY"))
                                 {
                                     // On NO_ENTRY the around-me request is repeated as a paged
                                     // request from offset 0, which takes the other branch and so
                                     // cannot come back here.
                                     Debug.Log("Leaderboard " + _strLeaderboardId + " hasn't got entries yet.");
                                     m_lOffset = 0L;
                                     SparkRequestLeaderboard(_kLeaderboard);
                                 }
                                 else
                                 {
                                     // Any other error is sent as a failure with the short code
                                     // from the response.
                                     Debug.Log("ERROR sending your AROUND_ME_REQUEST_"+ _strCategory +" message!");
                                     SBJB2TEEventsManager.Send(GameEvent.LeaderboardsGotRankListFails, response.LeaderboardShortCode);
                                 }
                             }
                         });
        }
        else
        {
            // GET Leaderboard data
            new LeaderboardDataRequest()
                .SetLeaderboardShortCode(_strLeaderboardId)
                .SetDontErrorOnNotSocial(true)
                .SetEntryCount(INTERNAL_ENTRIES_BY_PAGE)
                .SetOffset(m_lOffset)
                .Send((response) => {
                // Same flag and tag choice as in the around-me branch.
                bool _areCharactersDisplayed = (!SBJB2TELeaderboards.SIMPLYBJ_LEADERBOARD.Equals(_kLeaderboard));

                if (!response.HasErrors) {
                    int _totalEntries = 0;
                    SBJB2TERankList _rankList = new SBJB2TERankList();

                    if(SBJB2TELeaderboards.WINS_LEADERBOARD.Equals(_kLeaderboard)
                       || SBJB2TELeaderboards.DEFEATS_LEADERBOARD.Equals(_kLeaderboard)
                       || SBJB2TELeaderboards.SIMPLYBJ_LEADERBOARD.Equals(_kLeaderboard) 
                       /* ADD new leaderboard for TRAINING cases here! */
                       )
                    {
                        // Same 6-requested, 5-shown counting as in the around-me branch.
                        foreach (var _leaderboardEntry in response.Data) {
                            if(_rankList.PageEntries.Count < VISIBLE_ENTRIES_BY_PAGE)
                                _rankList.AddEntry(new SBJB2TERankEntry(_leaderboardEntry.UserId, 
                                        _leaderboardEntry.UserName, 
                                        _leaderboardEntry.Country, 
                                        _leaderboardEntry.Rank ?? 0L, 
                                        _areCharactersDisplayed), 
                                    _leaderboardEntry.BaseData,
                                    _strCategory,
                                    (_areCharactersDisplayed) ? "SUM-" : "MAX-POINTS");

                            _totalEntries++;
                        }
                    }

                    // HACK: Bug when ranking is empty -1 rank.. 
                    if(_rankList.PageEntries.Count > 0)
                    {
                        // Paged responses move the offset the same way, so ForwardRankList and
                        // RewindRankList always start from the first rank actually shown.
                        m_lOffset = _rankList.PageEntries[0].Rank - 1L;

                        _rankList.IsThereLowerPage = (m_lOffset > 0L);
                        _rankList.IsThereUpperPage = (_totalEntries > _rankList.PageEntries.Count);
                        
                        SBJB2TEEventsManager.Send(GameEvent.LeaderboardsGotRankListSuccess, response.LeaderboardShortCode, _rankList, _areCharactersDisplayed);
                    }
                    else
                    {
                        // With no shown entries the offset goes back to 0. The request is repeated
                        // only if entries arrived but none was added to the page; if none arrived,
                        // no event is sent at all.
                        m_lOffset = 0L;
                        if(_totalEntries > 0)
                            SparkRequestLeaderboard(_kLeaderboard);
                    }

                    Debug.Log("Your REQUEST_RANKED_" + _strCategory + " has been succesfully received with code: " + response.LeaderboardShortCode);
                }
                else {
                    // HACK: GSData leaderboardShortCode = null... WORKAROUND not 100% fiable
                    if(response.Errors.BaseData.ContainsKey("leaderboardShortCode") 
                       && response.Errors.BaseData["leaderboardShortCode"].Equals("NO_ENTRY"))
                    {
                        Debug.Log("Leaderboard " + _strLeaderboardId + " hasn't got entries yet.");
                        // Here NO_ENTRY is sent as a success with a null rank list, so listeners
                        // of the success event must accept null.
                        SBJB2TEEventsManager.Send(GameEvent.LeaderboardsGotRankListSuccess, response.LeaderboardShortCode, null, _areCharactersDisplayed);
                    }
                    else
                    {
                        Debug.Log("ERROR sending your LEADERBOARD_DATA_REQUEST_"+ _strCategory +" message!");
                        SBJB2TEEventsManager.Send(GameEvent.LeaderboardsGotRankListFails, response.LeaderboardShortCode);
                    }                
                }
            });
        }
    }
    #endregion
    
    #region Properties
    /// <summary>
    /// Page size shown to the player; the internal count asks for one more entry, which is only
    /// used to detect a following page.
    /// </summary>
    public static readonly int VISIBLE_ENTRIES_BY_PAGE = 5;
    private static readonly int INTERNAL_ENTRIES_BY_PAGE = (VISIBLE_ENTRIES_BY_PAGE + 1);   
    #endregion
}

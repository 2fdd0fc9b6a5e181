/*
 * Tracks progress toward the game's achievements and decides when each one is earned. Each Check
 * method compares the values passed to it against a fixed rule. When the rule is met, it sends
 * GameEvent.UnlockAchievement with the matching SBJB2TEAchievements value through
 * SBJB2TEEventsManager, and the platform unlock is left to whoever listens for that event. No
 * check records that it has already fired, so calling one again with qualifying input sends the
 * event again. CompletedCountries and CompletedCharacters hold per-segment completion for
 * THE_TRAVELLER and MASTER_WORLD, and both the constructor and ResetPersistentData rebuild them.
 */
using UnityEngine;

/// <summary>
/// Achievements progress.
/// </summary>
public class AchievementsProgress 
{
    #region Constructors
    /////////////////////////////////////////////////////////////////////////////////////////////


    public AchievementsProgress()
    {
        // CheckEnding writes into CompletedCharacters and CheckTheTraveller scans
        // CompletedCountries, so both arrays are created here rather than left null.
        ResetCompletedCountries();
        ResetCompletedCharacters();
    }


    #endregion
    #region Public Methods
    /////////////////////////////////////////////////////////////////////////////////////////////


    public void RegisterListeners()
    {
        SBJB2TEEventsManager.AddListener(GameEvent.LeaderboardsGotPlayerRankSuccess, OnGotPlayerRankSuccess);
    }
    public void UnregisterListeners()
    {
	        SBJB2TEEventsManager.RemoveListener(GameEvent.LeaderboardsGotPlayerRankSuccess, OnGotPlayerRankSuccess);
    }


    /// <summary>
    /// Raises the got player rank success event.
    /// </summary>
    /// <param name="gameEvent">Game event.</param>
    /// <param name="param">Parameter.</param>
    private bool OnGotPlayerRankSuccess(GameEvent gameEvent, object[] param)
    {
        // Events with fewer than two parameters are ignored. param[0] is cast to the online ID
        // string and param[1] to the rank, so other types in those slots throw
        // InvalidCastException.
        if (param.Length >= 2)
        {
            string targetOnlineID = (string) param[0];
            int rank = (int) param[1];

            // Only ranks reported for the local player count, and the check runs on the
            // AchievementsProgress held in SavedGameData rather than on this instance.
            if (targetOnlineID.Equals(GlobalManager.Instance.MyOnlineID))
            {
                GlobalManager.Instance.SavedGameData.AchievementsProgress.CheckRockStar(rank);
            }
        }
        // The handler returns false on every path, whether or not the rank was checked.
        return false;
    }


    /// <summary>
    /// Reset current game data.
    /// </summary>
    public void ResetPersistentData()
    {
        // Progress held here is cleared before SavedGameData is reinitialized and saved.
        ResetCompletedCountries();
        ResetCompletedCharacters();

        NumberOfWonMatches = 0;

        GlobalManager.Instance.SavedGameData.InitializeSinglePlayer();
        GlobalManager.Instance.SavedGameData.Save();
    }

    //UNBEATABLE -> straight number of wins in match
    public int NumberOfStraightWonRoundsInCurrentMatch { get; set; }
    /// <summary>
    /// Fires on five or more straight won rounds, e.g. 5 sends and 4 does not. The count comes from
    /// the argument; NumberOfStraightWonRoundsInCurrentMatch is not read.
    /// </summary>
    public void CheckUnbeatable(int _numberOfStraightWonRoundsInCurrentMatch)
    {
        if (_numberOfStraightWonRoundsInCurrentMatch >= 5)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.UNBEATABLE);
    }

    //TONY'S NIGHTMARE -> winning straight against Tony
    public void CheckTonysNightmare(int _numberOfStraightWonRoundsInCurrentMatch, int _numberOfRoundsInCurrentMatch)
    {
        // Equality means the streak covers every round of the match: 3 straight wins of 3 rounds
        // sends, 2 of 3 does not, and 0 of 0 also sends.
        if (_numberOfStraightWonRoundsInCurrentMatch == _numberOfRoundsInCurrentMatch)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.TONY_NIGHTMARE);
    }

    //KAMIKO'S REVENGE
    public void CheckKamikosRevenge(int _numberOfStraightWonRoundsInCurrentMatch, int _numberOfRoundsInCurrentMatch)
    {
        // Same rule as CheckTonysNightmare but sends KAMIKO_REVENGE; which of the two is called is
        // left to the caller.
        if (_numberOfStraightWonRoundsInCurrentMatch == _numberOfRoundsInCurrentMatch)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.KAMIKO_REVENGE);
    }

    //DANIEL RETURNS -> DESBLOQUEANDO a Paulo
    public void CheckDanielReturns()
    {
        // Depends only on the saved unlock state of PAULO, so it can be called at any point after
        // that unlock is recorded.
        if (GlobalManager.Instance.SavedGameData.IsCharacterUnlocked(SBJB2TECharacters.PAULO))
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.DANIEL_RETURNS);
    }

    //TONY RIZES -> DESBLOQUEANDO a Tony
    public void CheckTonyRises(int _playerCoins)
    {
        // Both conditions are required: TONY unlocked and at least 50000 coins, so 49999 coins
        // with TONY unlocked sends nothing.
        if (GlobalManager.Instance.SavedGameData.IsCharacterUnlocked(SBJB2TECharacters.TONY) && _playerCoins >= 50000)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.TONY_RISES);
    }

    //BROTHERHOOD Achievement
    public void CheckBrotherhood(int _numberOfRound, int _maxRounds)
    {
        // Sends when the round number passed in equals the maximum, e.g. round 7 of 7.
        if (_numberOfRound == _maxRounds)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.BROTHERHOOD);
    }


    //Achievement PERFECT
    public void CheckPerfect(int _numberOfRound)
    {
        // Sends only when the round number is exactly 1.
        if (_numberOfRound == 1)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.PERFECT);
    }


    //Achievement Lucky One
    //gana por blackjack cinco veces en un único juego.
    public int NumberOfBJInCurrentMatch { get; set; }
    public void CheckLuckyOne(int _numberOfBJInCurrentMatch)
    {
        // Five or more blackjacks in the count passed in; NumberOfBJInCurrentMatch itself is not
        // read here.
        if (_numberOfBJInCurrentMatch >= 5)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.LUCKY_ONE);
    }


    //Achievement Millionaire
    public void CheckMillionaire(int _playerCoins)
    {
        // Same 50000 coin threshold as CheckTonyRises, with no unlock requirement.
        if (_playerCoins >= 50000)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.MILLIONAIRE);
    }

    // Achievement The Traveller
    public bool[] CompletedCountries 
    {
        get;
        set;
    }
    public void ResetCompletedCountries()
    {
        // Enum.GetValues orders members by underlying value, so index i of CompletedCountries is
        // the i-th country in that order.
        SBJB2TECountry[] allCountryValues = (SBJB2TECountry[])System.Enum.GetValues(typeof(SBJB2TECountry));
        CompletedCountries = new bool[allCountryValues.Length];

        for (int i = 0; i < allCountryValues.Length; ++i)
        {
            // UNKNOWN starts as completed so it can never hold back THE_TRAVELLER.
            if (SBJB2TECountry.UNKNOWN.Equals(allCountryValues[i]))
                CompletedCountries[i] = true;
            else
                CompletedCountries[i] = false;
        }
    }
    public void CheckTheTraveller(bool[] _completedCountries)
    {
        // Starts true and stops at the first false entry, so an empty array counts as complete;
        // {true, true, false} stops at index 2 and sends nothing.
        bool bIsSegmentCompleted = true;

        foreach (bool completedCountry in _completedCountries)
        {
            if (completedCountry)
                continue;
            else
            { 
                bIsSegmentCompleted = false;
                break;
            }
        }

        if (bIsSegmentCompleted)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.THE_TRAVELLER);
    }


    //DEALEREST Achievement
    public int NumberOfWinsInCurrentSimplyBJMatch { get; set; }
    public void CheckDealerest(int _numberOfWinsInCurrentSimplyBJMatch)
    {
        if (_numberOfWinsInCurrentSimplyBJMatch >= 50)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.DEALEREST);
    }


    /// <summary>
    /// Gets and sets the number of won matches.
    /// </summary>
    public short NumberOfWonMatches { get; set; }
    public void IncreaseNumberOfWonMatches()
    {
        short NumberOfWonMatchesAux = NumberOfWonMatches;
        // Clamped to 0..100: 99 becomes 100 and is saved, while 100 stays 100.
        NumberOfWonMatches = (short)Mathf.Clamp(NumberOfWonMatches + 1, 0, 100);

        // The save is skipped when the clamp left the value unchanged.
        if (NumberOfWonMatchesAux != NumberOfWonMatches)
            GlobalManager.Instance.SavedGameData.Save();
    }

    //PRO GAMER
    public void CheckProGamer(int _numberOfWonMatches)
    {
        // The threshold equals the clamp ceiling in IncreaseNumberOfWonMatches, so the stored
        // count can reach it but never exceed it.
        if (_numberOfWonMatches >= 100)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.PRO_GAMER);
    }

    //RISKY GUY
    public int NumberOfDoubleDownWonRoundsInCurrentMatch { get; set; }
    public void CheckRiskyGuy(int _numberOfDoubleDownWonRoundsInCurrentMatch)
    {
        // Five or more double-down wins in the count passed in.
        if (_numberOfDoubleDownWonRoundsInCurrentMatch >= 5)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.RISKY_GUY);
    }

    //INSURED Achievement
    public int NumberOfInsuranceWonRoundsInCurrentMatch { get; set; }
    public void CheckInsured(int _numberOfInsuranceWonRoundsInCurrentMatch)
    {
        // Five or more insurance wins in the count passed in.
        if (_numberOfInsuranceWonRoundsInCurrentMatch >= 5)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.INSURED);
    }



    //MASTER WORLD 
    public bool[] CompletedCharacters 
    {
        get;
        set;
    }
    public void ResetCompletedCharacters()
    {       
        SBJB2TECharacters[] allCharactersValues = (SBJB2TECharacters[])System.Enum.GetValues(typeof(SBJB2TECharacters));
        CompletedCharacters = new bool[allCharactersValues.Length];

        for (int i = 0; i < allCharactersValues.Length; ++i)
        {
            // TOTAL_CHARACTERS, PAULO and TONY start as completed, so MASTER_WORLD depends only on
            // the endings of the remaining characters.
            if (SBJB2TECharacters.TOTAL_CHARACTERS.Equals(allCharactersValues[i]) || 
                SBJB2TECharacters.PAULO.Equals(allCharactersValues[i]) || SBJB2TECharacters.TONY.Equals(allCharactersValues[i]))
                CompletedCharacters[i] = true;
            else
                CompletedCharacters[i] = false;
        }
    }

    /// <summary>
    /// Check segment world achievements.
    /// </summary>
    public void CheckEnding(SBJB2TECharacters _myUserCharacter)
    {
        // Builds the member name from the character name in upper case plus "_ENDING", so PAULO
        // gives "PAULO_ENDING". Enum.Parse throws ArgumentException when no such member exists, so
        // the unlock below runs only for characters that have an ending achievement.
        SBJB2TEAchievements _achievement = (SBJB2TEAchievements)System.Enum.Parse(typeof(SBJB2TEAchievements), _myUserCharacter.ToString().ToUpper() + "_ENDING");
        if (System.Enum.IsDefined(typeof(SBJB2TEAchievements), _achievement))
        {            
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, _achievement);
            // Indexes by the character's underlying value, which matches the positions set in
            // ResetCompletedCharacters only while values run 0, 1, 2 in order. MASTER_WORLD is
            // then re-evaluated after every ending.
            CompletedCharacters[(int)_myUserCharacter] = true;
            CheckMasterWorld(CompletedCharacters);            
        }

    }

    /// <summary>
    /// Check the master world achievements.
    /// </summary>
    /// <param name="_completedCharacters">Completed segment list</param>
    public void CheckMasterWorld(bool[] _completedCharacters)
    {
        // Uses the same all-true scan as CheckTheTraveller; one false entry stops the loop and
        // nothing is sent.
        bool bIsSegmentCompleted = true;

        foreach (bool completedCharacter in _completedCharacters)
        {
            if (completedCharacter)
                continue;
            else
            { 
                bIsSegmentCompleted = false;
                break;
            }
        }

        if (bIsSegmentCompleted)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.MASTER_WORLD);
    }


    //Check Rock Star achievement
    public void CheckRockStar(int _myRank)
    {
		// Any rank of 10 or lower qualifies, including 0 or negative values.
		if (_myRank <= 10)
            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.ROCK_STAR);
    }


    #endregion
}

/*
 * Persistent singleton that bridges in-game achievement events to the platform's achievement
 * service and also holds the leaderboard service. Once GlobalManager reports it is loaded, the
 * first Update creates the leaderboard implementation and picks the Steam, Google Play or Game
 * Center achievement implementation from PlatformRunning. It then subscribes OnUnlockAchievement
 * to GameEvent.UnlockAchievement. Each unlock event's enum value is mapped to the platform's ID
 * string through the inspector-filled Achievements table and handed to the current implementation.
 * Later frames watch optional debug keys that submit test scores or send a test unlock.
 */
using System;
using UnityEngine;

public class GamersNetworkManager : MonoBehaviour
{
    #region Components
    ///////////////////////////////////////////////////////////////////////////////////        


    [Serializable]
    public class Achievement
    {
        /// <summary>
        /// Each entry maps one game achievement to its ID on each platform. Lookup returns the
        /// first entry whose GameID matches, so a later duplicate GameID is never used.
        /// </summary>
        public SBJB2TEAchievements GameID;
        public string GooglePlayID;
        public string GameCenterID;
        public string SteamID;
    }

    #endregion


    #region Members
    ///////////////////////////////////////////////////////////////////////////////////    
    [Header("Idenfiers")]
    public Achievement[] Achievements;

    /// <summary>
    /// A debug key left at KeyCode.None is disabled, because Update tests for None before polling
    /// input.
    /// </summary>
    [Header("Debug")]
    public Color ConsoleColor = Color.white;
    public KeyCode DebugLeaderboardWinsSubmitKeyCode = KeyCode.None;
    public KeyCode DebugLeaderboardDefeatsSubmitKeyCode = KeyCode.None;
    public KeyCode DebugLeaderboardSimplyBJSubmitKeyCode = KeyCode.None;
    public KeyCode DebugUnlockAchievementKeyCode = KeyCode.None;
    #endregion


    #region Properties & Static
    /// <summary>
    /// Gets a value indicating whether this instance is social user available.
    /// </summary>
    public bool IsSocialUserAvailable
    {
        get;
        private set;
    }
    /// <summary>
    /// Gets a value indicating whether this instance is user authenticated.
    /// </summary>
    public bool IsSocialUserAuthenticated
    {
        get;
        private set;
    }
    /// <summary>
    /// Gets the current achievements.
    /// </summary>
    public IAchievementsImplementation CurrentAchievements
    {
        get;
        private set;
    }
    /// <summary>
    /// Gets the current leader boards.
    /// </summary>
    public ILeaderboardsImplementation CurrentLeaderboards
    {
        get;
        private set;
    }

    private static GamersNetworkManager instance = null;
    public static GamersNetworkManager Instance
    {
        get { return instance; }
    }
    /// <summary>
    /// Becomes true in Start, after Awake has assigned the singleton.
    /// </summary>
    public static bool isLoaded = false;

    #endregion


    #region Main
    ///////////////////////////////////////////////////////////////////////////////////    

    void Awake()
    {
        // The first instance survives scene loads and any later copy destroys its own GameObject,
        // so Instance keeps pointing at the first one.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        SBJB2TEUtils.DebugWithColor(ConsoleColor, "<b>[GamersNetworkManager]</b> initialized");
        isLoaded = true;
    }

    public string GetAchievementIDByPlatform(SBJB2TEAchievements _kAchievement)
    {
        foreach (Achievement achievement in Achievements)
        {
            if (achievement.GameID.Equals(_kAchievement))
            {
                // The platform is read on each call. For any platform other than these three, the
                // method logs and keeps scanning, then ends with null.
                if (GlobalManager.Instance.PlatformRunning == SBJB2TEPlatformRunning.PC_STEAM)
                {
                    return achievement.SteamID;
                }
                else if (GlobalManager.Instance.PlatformRunning == SBJB2TEPlatformRunning.ANDROID)
                {
                    return achievement.GooglePlayID;
                }
                else if (GlobalManager.Instance.PlatformRunning == SBJB2TEPlatformRunning.IOS)
                {
                    return achievement.GameCenterID;
                }
                else
                {
                    Debug.Log("The achievement " + achievement.GameID + " is undefined for platform " + GlobalManager.Instance.PlatformRunning);
                }
            }
        }
        // Null when no entry has this GameID; OnUnlockAchievement treats null as unavailable on
        // this platform.
        return null;
    }


    /// <summary>
    /// Setup is retried on every frame until GlobalManager is loaded, and this flag is then cleared
    /// so it runs only once.
    /// </summary>
    private bool m_firstRun = true;
    void Update()
    {
        if (m_firstRun)
        {	
            if (GlobalManager.isLoaded)
            {    
                if (CurrentLeaderboards == null)
                {
                    CurrentLeaderboards = new LeaderboardsGSImplementation();
                    Debug.Log("<b>[LeaderboardsImplementation]</b> initialized");
                }           

                // On a platform other than PC_STEAM, ANDROID or IOS, no implementation is created
                // and CurrentAchievements stays null. The listener below is still added, and its
                // handler then only logs.
                if (CurrentAchievements == null)
                {
                    if (GlobalManager.Instance.PlatformRunning == SBJB2TEPlatformRunning.PC_STEAM)
                    {
                        CurrentAchievements = new AchievementsSteamImplementation();
                        Debug.Log("<b>[AchievementsImplementation][STEAM]</b> initialized");
                    }   
                    else if (GlobalManager.Instance.PlatformRunning == SBJB2TEPlatformRunning.ANDROID)
                    { 
                        CurrentAchievements = new AchievementsGooglePlayImplementation();
                        Debug.Log("<b>[AchievementsImplementation][GooglePlay]</b> initialized");
                    }   
                    else if (GlobalManager.Instance.PlatformRunning == SBJB2TEPlatformRunning.IOS)
                    { 
                        CurrentAchievements = new AchievementsGameCenterImplementation();
                        Debug.Log("<b>[AchievementsImplementation][iOS-GameCenter]</b> initialized");
                    }
                }

                // Added once, because m_firstRun is cleared immediately afterwards.
                SBJB2TEEventsManager.AddListener(GameEvent.UnlockAchievement, OnUnlockAchievement);

                m_firstRun = false;
            }

        }else
        {
            if (CurrentLeaderboards != null)
            {
                if (DebugLeaderboardWinsSubmitKeyCode != KeyCode.None && Input.GetKeyDown(DebugLeaderboardWinsSubmitKeyCode))
                    CurrentLeaderboards.ReportScore(SBJB2TELeaderboards.WINS_LEADERBOARD, SBJB2TEUtils.GetRandomCharacter());
                if (DebugLeaderboardDefeatsSubmitKeyCode != KeyCode.None && Input.GetKeyDown(DebugLeaderboardDefeatsSubmitKeyCode))
                    CurrentLeaderboards.ReportScore(SBJB2TELeaderboards.DEFEATS_LEADERBOARD, SBJB2TEUtils.GetRandomCharacter());
                if (DebugLeaderboardSimplyBJSubmitKeyCode != KeyCode.None && Input.GetKeyDown(DebugLeaderboardSimplyBJSubmitKeyCode))
                {
                    // Random.Range with int arguments excludes the upper bound, so the +1 makes
                    // 50000 reachable.
                    int money = UnityEngine.Random.Range(0, 50000 + 1);
                    int moneyIncrement = SBJB2TEUtils.GetCoinValue(SBJB2TECoinType.C50);
                    // Rounds money down to a multiple of the coin value, e.g. with an increment of
                    // 25, 1010 becomes 1000. The positive check avoids a modulo by zero.
                    if (moneyIncrement > 0)
                        money -= money % moneyIncrement;
                    CurrentLeaderboards.ReportScore(SBJB2TELeaderboards.SIMPLYBJ_LEADERBOARD, money);
                }
            }
            
            // Sends through the same event path as gameplay, so this key exercises
            // OnUnlockAchievement and the platform ID lookup.
            if (CurrentAchievements != null && DebugUnlockAchievementKeyCode != KeyCode.None && Input.GetKeyDown(DebugUnlockAchievementKeyCode))
            {	
                SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.UNBEATABLE);
            }            
        }
    }
    /// <summary>
    /// Raises the register achievement unlocked event.
    /// </summary>
    /// <param name="_gameEvent">Game event.</param>
    /// <param name="_param">Parameter.</param>
    private bool OnUnlockAchievement(GameEvent _gameEvent, object[] _param)
    { 
        if (CurrentAchievements != null)
        {
            // The event must carry exactly one parameter that is an SBJB2TEAchievements value; any
            // other shape is logged and dropped.
            if(_param.Length == 1 && _param[0] is SBJB2TEAchievements){

                string achievementID = GetAchievementIDByPlatform((SBJB2TEAchievements)_param[0]);

                if (achievementID != null)
                {
	                CurrentAchievements.UnlockAchievement(achievementID);
				}
				else
				{					
					Debug.Log("Missing unlock achievement because current achivement is undefined for current platform"); 
				}
			}
			else
			{					
				Debug.Log("Missing unlock achievement because achievement enum is undefined"); 
			}
		}
		else
        {
            Debug.Log("Missing unlock achievement because current achivement implementation is null"); 
        }

        // Returns false on every path.
        return false;
    }
    #endregion
}

/*
 * Keeps the game's global state in one MonoBehaviour that persists across scenes: settings, saved
 * data, the character table, the online and offline matches, and the GameSparks session. Awake
 * claims the singleton slot and loads settings. Start detects the platform and begins Google Play
 * sign-in. The first Update loads saved data and installs the GameSparks message listeners; every
 * later Update polls match details while the Arena scene is loaded, moves into an offline warm-up
 * game when matchmaking takes too long, and fetches the account ID. Server match data goes through
 * SparkGetUpdatedMatchInfo and SparkParseMatchData into m_OnlineMatch, which raises gameplay
 * events, and a server version check decides OnlineFeaturesEnabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UBS;
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.Api.Messages;
using UnityEngine.SceneManagement;

public class GlobalManager : MonoBehaviour
{
    // Ranked or single player
    [Header("Common")]
    [Tooltip("Max number of rounds on single player and ranked mode.")]
    public int RoundMax = 10;
    [Tooltip("Number of rounds on single player and ranked mode to discount from RoundMax to start the notification of \"N Left Rounds\".")]
    public int RoundsLeftDiscount = 3;

    [Header("Offline")]
    [Tooltip("Number of opponents on single player mode.")]
    public int SinglePlayerNumOpponents = 1;
    /// <summary>
    /// Awake sets this to false on the instance that becomes the singleton, so the Inspector value
    /// is replaced at runtime on every platform, not only on mobile.
    /// </summary>
    [Tooltip("If true then single player progress will be reset when you select \"Main Menu > Single Player\". [ANDROID|IOS] Always false")]
    public bool SinglePlayerCleanProgress = true;
    [Tooltip("First opponent on single player mode.")]
    public SBJB2TECharacters SinglePlayerFirstOpponentProgress = SBJB2TECharacters.TOTAL_CHARACTERS;
    [Tooltip("Test ending with selected character after select this one.")]
    public bool SinglePlayerTestEnding = false;

    /// <summary>
    /// OnlineMatchTimeLimit is in seconds. While a matchmaking request is pending and no match has
    /// arrived, Update adds each frame's deltaTime to m_fLastOnlineMatchTimer. Once the total
    /// passes this limit, IsWarmUpEnabled turns true and JoinWarmUp starts an offline game. At 5
    /// seconds and 60 frames per second, that is about 300 frames.
    /// </summary>
    [Header("Online")]
    // --------------------------------------------------
    // Online server settings
    // --------------------------------------------------

    [Tooltip("If an online match request reachs this time limit without response, then warmup mode'll be enabled. Warmup mode is the same as Simply Blackjack.")]
    public float OnlineMatchTimeLimit = 5f;

    // --------------------------------------------------
    // Event Configuration
    // --------------------------------------------------

    [Header("Event mode")]
    [Tooltip("Enables event mode")]
    public bool EventModeEnabled = false;
    [Tooltip("Event name")]
    public string EventName = "PAX";
    /// <summary>
    /// When EventModeEnabled is set, Start replaces this limit with the first line of e.txt under
    /// Application.dataPath. If the file is missing or that line is not an integer, the exception
    /// is logged and the Inspector value is kept.
    /// </summary>
    [Tooltip("Limit of how many games can play the player")]
    public int EventMatchesLimit = 2;

    // --------------------------------------------------
    // Valid for all mode games
    // --------------------------------------------------

    private const float LAST_ONLINE_DATA_UPDATE_MAX_TIME = 2f;
    /// <summary>
    /// Passed as the auto-close time of the waiting-for-players popup. When it runs out, the popup
    /// calls OnWaitingForPlayersTimeOut, which leaves the match and returns to the menus.
    /// </summary>
    private const float ONLINE_WAITING_FOR_PLAYERS_TIMEOUT = 15f;

    /// <summary>
    /// One shared popup serves every Show/Hide helper below, so only one text key is on screen at a
    /// time. Awake marks its GameObject DontDestroyOnLoad so the popup survives scene changes along
    /// with this manager.
    /// </summary>
    public PopupMessage PopupMessageWindow;
    public CheatsGUI CheatsWindow;

    /// <summary>
    /// Set by the first GlobalManager to run Awake. Any later copy, for example one placed in a
    /// scene that is loaded again, destroys itself, so Instance always points to the first one.
    /// </summary>
    private static GlobalManager instance = null;
    /// <summary>
    /// GameSparks user ID. It stays null until the AccountDetailsRequest sent from Update returns.
    /// </summary>
    private string m_MyID = null;
    /// <summary>
    /// Stays UNDEFINED on any platform that Start does not check for.
    /// </summary>
    private SBJB2TEPlatformRunning m_PlatformRunning = SBJB2TEPlatformRunning.UNDEFINED;
    /// <summary>
    /// Assigned in Start from a component on the same GameObject. Steam is only treated as
    /// available when Start finds this component initialised and reporting OK.
    /// </summary>
    private SteamScript m_Steam;

    /// <summary>
    /// Built by the MatchFoundMessage listener. Update polls the server for it, and
    /// SparkParseMatchData writes into it.
    /// </summary>
    private SBJB2TEMatch m_OnlineMatch = null;
    /// <summary>
    /// Created by OfflineServer for single-player and Simply Blackjack games, including warm-up.
    /// </summary>
    private SBJB2TEMatch m_OfflineMatch = null;
    /// <summary>
    /// CurrentMatch returns this field. It points to one of the two matches above or is null, and
    /// changes only through SwitchToOnlineMatch, SwitchToOfflineMatch and LeaveMatch.
    /// </summary>
    private SBJB2TEMatch m_ActiveMatch = null;

    /// <summary>
    /// The first Update does the one-time setup and returns early, so the polling logic starts on
    /// the second frame. This lets every Start method finish before saved data is loaded.
    /// </summary>
    private bool m_bFirstRun = true;
    /// <summary>
    /// Set on the first successful match-details response. Nothing in this class clears it again.
    /// </summary>
    private bool m_bOnlineDataIsInitialized = false;
    /// <summary>
    /// Set true by a successful match-details response. Update clears it about every
    /// LAST_ONLINE_DATA_UPDATE_MAX_TIME seconds so the next Arena frame asks the server again.
    /// </summary>
    private bool m_bOnlineDataIsUpdated = false;
    /// <summary>
    /// Adds up deltaTime whenever Update does not send a request. When it reaches
    /// LAST_ONLINE_DATA_UPDATE_MAX_TIME (2 seconds), the data is marked stale and the timer
    /// restarts. A successful response also resets it to 0, so in the Arena the server is asked
    /// roughly every 2 seconds.
    /// </summary>
    private float m_fLastOnlineDataUpdatedTimer = 0f;
    /// <summary>
    /// Allows at most one MatchDetailsRequest in flight. It is cleared by the response callback, or
    /// by the catch block if sending throws.
    /// </summary>
    private bool m_bIsOnlineDataUpdatePending = false;
    /// <summary>
    /// Set by SparkJoinMatch, and only while warm-up is not already running. Cleared only by
    /// LeaveMatch. While it is true, Update either counts toward warm-up or, once m_OnlineMatch
    /// exists, calls LeaveWarmUp("Arena").
    /// </summary>
    private bool m_bIsOnlineMatchPending = false;
    /// <summary>
    /// Counts seconds spent waiting for a match. Only LeaveMatch resets it, so IsWarmUpEnabled
    /// stays true across repeated join attempts until the match is left.
    /// </summary>
    private float m_fLastOnlineMatchTimer = 0f;

    /// <summary>
    /// Filled once in Awake. GetCharacterInfo reads it and returns null, with an error log, for any
    /// key not added there.
    /// </summary>
    private Dictionary<SBJB2TECharacters, CharacterInfo> m_vCharacterInfoDictionary = new Dictionary<SBJB2TECharacters, CharacterInfo>();
    /// <summary>
    /// Set at the end of Start. IsEditorOrVersionBeta reads it, and other classes can use it to
    /// tell whether Instance is ready.
    /// </summary>
    public static bool isLoaded = false;

    /// <summary>
    /// Makes Update request the minimum version only once after GameSparks reports authenticated.
    /// OnlineReconnect clears it so the check runs again after reconnecting.
    /// </summary>
    private bool m_bFirstMiniVerReqForOnlineRequested = false;
    /// <summary>
    /// Stays null until the server replies with all four version numbers.
    /// CheckToEnableOnlineFeatures treats null as incompatible.
    /// </summary>
    private BuildVersion m_MinimumVersionRequiredForOnline = null;

    /// <summary>
    /// MyOnlineID always returns the GameSparks ID. MyID returns "0" while the active match is
    /// offline, and offline lookups in this class, such as MyPlayerMatchState, search for the local
    /// player under that ID. Because MyID is "0" during an offline match, Update does not ask for
    /// account details then.
    /// </summary>
    public string MyOnlineID { get { return m_MyID; } }
    /// <summary>
    /// Returns the current user if an online game is running, zero otherwise.
    /// </summary>
	public string MyID { get { return CurrentMatch != null && !CurrentMatch.IsOnline ? "0" : m_MyID; } }
    public string MyUserName { get; set; }
    public SBJB2TECharacters MyUserCharacter { get; set; }
    public SBJB2TECountry MyLocation { get; set; }
    /// <summary>
    /// Null, with an error log, when MyUserCharacter has no entry in the character table, for
    /// example TOTAL_CHARACTERS. SparkSavePlayerSettings reads KeyName from it directly.
    /// </summary>
    public CharacterInfo MyUserCharacterInfo { get { return GetCharacterInfo(MyUserCharacter); } }
    public GameSettings Settings { get; private set; }

    /// <summary>
    /// Each access builds a new array. The keys are the language names SetSystemLanguage produces,
    /// and the values are the code names passed to Settings.SetCurrentLanguageAndCodeName.
    /// </summary>
    public KeyValuePair<string, string>[] SupportedLanguages
    {
        get
        {
            return new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("English", "en_EN"),
                new KeyValuePair<string, string>("Spanish", "es_ES"),
                new KeyValuePair<string, string>("German", "gr_GR"),
                new KeyValuePair<string, string>("French", "fr_FR"),
                new KeyValuePair<string, string>("Japanese", "ja_JA"),
                new KeyValuePair<string, string>("Korean", "ko_KO"),
                new KeyValuePair<string, string>("Italian", "it_IT"),
                new KeyValuePair<string, string>("Portuguese", "pt_PT"),
                new KeyValuePair<string, string>("Russian", "ru_RU"),
		        new KeyValuePair<string, string>("Turkish", "tr_TR")
            };
        }
    }

    public SBJB2TEPlatformRunning PlatformRunning { get { return m_PlatformRunning; } }
    /// <summary>
    /// True only between a successful match-details response and the next 2-second expiry, with no
    /// request in flight, and only after the first response has been handled.
    /// </summary>
    public bool IsOnlineDataUpdated { get { return m_bOnlineDataIsUpdated && !m_bIsOnlineDataUpdatePending && m_bOnlineDataIsInitialized; } }
    public int EventMatchesPlayed { get; set; }
    public SBJB2TEMatch CurrentMatch { get { return m_ActiveMatch; } }

    /// <summary>
    /// Makes the online match active unless the active match is already an online match with the
    /// same MatchOnlineID. Does nothing when no online match exists.
    /// </summary>
    public void SwitchToOnlineMatch()
    {
        if(m_OnlineMatch == null)
            return;

        bool bIsAlreadyUsingOnline = false;

        if (m_ActiveMatch != null)
        {
            // Compares server match IDs rather than references, so a different object for the same
            // server match does not replace the active one.
            bIsAlreadyUsingOnline = m_ActiveMatch.IsOnline
                && m_OnlineMatch.IsOnline
                && m_ActiveMatch.MatchOnlineID.Equals(m_OnlineMatch.MatchOnlineID);
        }

        if(!bIsAlreadyUsingOnline)
            m_ActiveMatch = m_OnlineMatch;
    }

    public void SwitchToOfflineMatch()
    {
        // This first check already assigns m_OfflineMatch whenever the active match is null or
        // differs from it. The rest of the method then finds the two equal. Afterwards
        // CurrentMatch is the offline match, and a null offline match clears the active one.
        if (m_ActiveMatch == null
            || !m_ActiveMatch.Equals(m_OfflineMatch))
            m_ActiveMatch = m_OfflineMatch;

        if(m_OfflineMatch == null)
            return;

        bool bIsAlreadyUsingOffline = false;

        if(m_ActiveMatch != null)
            bIsAlreadyUsingOffline = m_ActiveMatch.Equals(m_OfflineMatch);

        if(!bIsAlreadyUsingOffline)
            m_ActiveMatch = m_OfflineMatch;
    }

    /// <summary>
    /// Derived from the matchmaking timer. With the default 5-second limit, a timer of 5.01 gives
    /// true. It stays true until LeaveMatch resets the timer.
    /// </summary>
    public bool IsWarmUpEnabled { get { return m_fLastOnlineMatchTimer > OnlineMatchTimeLimit; } }

    public bool IsPlayerTurn ()
    {
        // Compares the server's PlayerTurn ID with MyID, so in an offline match the local player's
        // turn is the one whose ID is "0".
        return CurrentMatch != null 
            && !string.IsNullOrEmpty(CurrentMatch.PlayerTurn)
            && CurrentMatch.PlayerTurn.Equals(MyID);
    }

    public bool IsDealerTurn ()
    {
        // Player turn indices run from 0 to NumberOfPlayersPlaying - 1, and the next index means
        // the dealer. With 2 players, index 2 is the dealer's turn.
        return CurrentMatch != null
            && CurrentMatch.PlayerTurnIndex >= CurrentMatch.NumberOfPlayersPlaying;
    }

    public SavedGame SavedGameData { get; private set; }

    public static GlobalManager Instance { get { return instance; } }

    /// <summary>
    /// Gets or sets if intro must be launched the first time that we enter in main menu. *OBSOLUTE since build 1.1.0*
    /// </summary>
    public bool SkipIntro { get; set; }

    /// <summary>
    /// Gets or sets if "touch to begin" page must be launched the first time that we enter in main menu.
    /// </summary>
    public bool SkipPushButton { get; set; }

    public BuildVersion BuildVersion { get; set; }

    /// <summary>
    /// In a built player this is false until Start sets isLoaded, even for a beta build. The editor
    /// always counts.
    /// </summary>
    public bool IsEditorOrVersionBeta { get { return Application.isEditor || (!Application.isEditor && isLoaded && BuildVersion.BuildType.beta.Equals(BuildVersion.type)); } }

    public BuildVersion MinimumVersionRequiredForOnline { get { return m_MinimumVersionRequiredForOnline; } }

    public bool OnlineFeaturesEnabled { get; set; }

    /// <summary>
    /// Only the first instance sets up. Everything below is guarded by instance == null, so the
    /// character table's Add calls run once and never meet a duplicate key.
    /// </summary>
    void Awake ()
    {
        if(instance == null)
        {
            SinglePlayerCleanProgress = false;

            Settings = new GameSettings();
            // Settings are loaded here, before any Start runs, so other objects can read Settings
            // from their own Start.
            Settings.Load();

            if (m_Steam != null)
            {
                Destroy(m_Steam);
                m_Steam = null;
            }

            // Keeps the popup alive across scene loads. The popup has to be assigned in the
            // Inspector, because it is dereferenced here.
            DontDestroyOnLoad(PopupMessageWindow.gameObject);

            // Maps each character enum to its display name and home country. JoinSingleMatch uses
            // the country as the match location.
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.TONY, new CharacterInfo(SBJB2TECharacters.TONY, "Tony", SBJB2TECountry.USA_LAS_VEGAS));
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.PAULO, new CharacterInfo(SBJB2TECharacters.PAULO, "Don Santos", SBJB2TECountry.COLOMBIA));
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.MARK, new CharacterInfo(SBJB2TECharacters.MARK, "Mark", SBJB2TECountry.USA_WASHINGTON));
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.DANNY, new CharacterInfo(SBJB2TECharacters.DANNY, "Danny", SBJB2TECountry.CHINA));
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.SUNITA, new CharacterInfo(SBJB2TECharacters.SUNITA, "Sunita", SBJB2TECountry.ALBANIA));
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.LUKE, new CharacterInfo(SBJB2TECharacters.LUKE, "Luke", SBJB2TECountry.AUSTRALIA));
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.JULIAN, new CharacterInfo(SBJB2TECharacters.JULIAN, "Julian", SBJB2TECountry.SPAIN));
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.KAMI, new CharacterInfo(SBJB2TECharacters.KAMI, "Kamiko", SBJB2TECountry.JAPAN));
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.GREG, new CharacterInfo(SBJB2TECharacters.GREG, "Greg", SBJB2TECountry.SOUTH_AFRICA));
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.MARCEL, new CharacterInfo(SBJB2TECharacters.MARCEL, "Marcel", SBJB2TECountry.FRANCE));
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.DIETER, new CharacterInfo(SBJB2TECharacters.DIETER, "Dieter", SBJB2TECountry.GERMANY));
            m_vCharacterInfoDictionary.Add(SBJB2TECharacters.ANDRE, new CharacterInfo(SBJB2TECharacters.ANDRE, "Andre", SBJB2TECountry.USA_HAWAII));

            SkipIntro = false;
            SkipPushButton = false; // Disabled for mobile and steam
            // The local build version. CheckToEnableOnlineFeatures compares it with the server's
            // minimum.
            BuildVersion = BuildVersion.Load();
            // Keeps Update running while the window is unfocused, so the match polling and the
            // matchmaking timer keep advancing.
            Application.runInBackground = true;

            // The instance is published only after setup, so Instance never returns a
            // half-initialised manager.
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A later copy removes its whole GameObject, leaving the first instance as the only
            // manager.
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Online features start disabled until the server's minimum version has been checked.
        // Start then finds the platform, reads the event file, starts Google Play sign-in and
        // schedules a reminder notification.
        OnlineFeaturesEnabled = false;
        m_Steam = GetComponent<SteamScript>();

        // Windows counts as PC_STEAM only when a SteamScript component is present and reports both
        // initialised and OK; otherwise it is plain PC.
        if(Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (m_Steam != null 
                && m_Steam.IsSteamInitialized 
                && m_Steam.IsOk)
                m_PlatformRunning = SBJB2TEPlatformRunning.PC_STEAM;
            else
                m_PlatformRunning = SBJB2TEPlatformRunning.PC;
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
            m_PlatformRunning = SBJB2TEPlatformRunning.ANDROID;
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_PlatformRunning = SBJB2TEPlatformRunning.IOS;
        }
        else if(Application.platform == RuntimePlatform.PS4)
        {
            m_PlatformRunning = SBJB2TEPlatformRunning.PS4;
        }
        else if(Application.platform == RuntimePlatform.XboxOne)
        {
            m_PlatformRunning = SBJB2TEPlatformRunning.XONE;
        }

        if (EventModeEnabled)
        {
            // Read the matches limit from the file.
            try
            {
                using System.IO.TextReader file = new System.IO.StreamReader(Application.dataPath + "/e.txt");
                if (file != null)
                {
                    // int.Parse throws on a null or non-numeric line. The catch below logs that
                    // and keeps the Inspector value.
                    EventMatchesLimit = int.Parse(file.ReadLine());
                }
            }
            catch (System.Exception exc)
            {
                Debug.LogError("<b>Event mode Error!</b> " + exc.Message);
            }
        }

        Debug.Log("<b>[GlobalManager]</b> Game started running on <color=green>" + m_PlatformRunning.ToString() + "</color>");

        Debug.Log("<b>[GlobalManager]</b> <color=green>Google Play authenticating </color>");
        // Listen for auth calls and call the appropriate methods when we get the events
        Prime31.GPGManager.authenticationSucceededEvent += GPGManager_authenticationSucceededEvent;
        // Both handlers are subscribed before authenticate is called, so the sign-in result is
        // delivered to them.
        Prime31.GPGManager.authenticationFailedEvent += GPGManager_authenticationFailedEvent;

        // Create or open the GPGManager to start the auth process with Google Play Games
        Prime31.PlayGameServices.authenticate();
        Prime31.EtceteraAndroid.askForReview(3, 1, 1, "Please review our game", "We'd love to hear from you!", false);

        // Runs on every launch, so the pending reminder is replaced each time the game starts.
        ScheduleNotification();

        Debug.Log("<b>[GlobalManager]</b> GlobalManager loaded");
        // Marks the manager ready for code that checks GlobalManager.isLoaded.
        GlobalManager.isLoaded = true;
    }
    
    /// <summary>
    /// Cancelling every notification before scheduling leaves a single reminder pending. Each
    /// launch moves it forward, so it fires only if the game is not started again within the delay.
    /// </summary>
    void ScheduleNotification()
    {
        // Clean all the notifications first
        Prime31.EtceteraAndroid.cancelAllNotifications();

        // Schedule notification in 48 hours without vibration
        Prime31.EtceteraAndroid.scheduleNotification(new Prime31.AndroidNotificationConfiguration(172800, "Blackjack!", "We miss you at Super Blackjack Battle 2 Turbo Edition!", "We miss you at SBJB2TE") { vibrate = false});
    }

    void GameCenter_playerAuthenticatedEvent()
    {
        Debug.Log("<b>[GlobalManager]</b> <color=green>Game Center atuhenticated succesfully! </color>");
    }

    /// <summary>
    /// Android Callback - Authentication FAILED
    /// </summary>
    /// <param name="obj"></param>
    void GPGManager_authenticationFailedEvent(string obj)
    {
        Debug.Log("<b>[GlobalManager]</b> <color=red>Google Play authenticate FAILED!!! - " + obj + "</color>");
    }

    /// <summary>
    /// Android Callback - Authentication SUCCESED
    /// </summary>
    /// <param name="obj"></param>
    void GPGManager_authenticationSucceededEvent(string obj)
    {
        Debug.Log("<b>[GlobalManager]</b> <color=green>Google Play atuhenticated succesfully! </color>");
        // Prime31 log player info.
        Prime31.GPGPlayerInfo playerInfo = Prime31.PlayGameServices.getLocalPlayerInfo();
        Debug.Log("Player info -> " + playerInfo.playerId + " | " + playerInfo.name);
    }

    /// <summary>
    /// Reverses the achievement listener registration done on the first Update, then closes the
    /// GameSparks connection.
    /// </summary>
    void OnDestroy()
    {
        if (SavedGameData != null && SavedGameData.AchievementsProgress != null)
        {
            SavedGameData.AchievementsProgress.UnregisterListeners();
        }

        Debug.Log("<b>[GlobalManager] Destroying!</b>");
        GS.Disconnect ();
    }

    // Update is called once per frame
    void Update()
    {
        // Saved data is loaded and saved straight away, so the loaded data, or whatever Load
        // leaves in place, is written back before play. The achievement listeners are registered
        // here once, paired with OnDestroy.
        if (m_bFirstRun)
        {
            Debug.Log("[GlobalManager] FirstRun...");

            SavedGameData = new SavedGame();
            SavedGameData.Load();
            SavedGameData.Save();

            if (SavedGameData.AchievementsProgress != null)
            {
                SavedGameData.AchievementsProgress.RegisterListeners();
            }

            // Steam takes its player name and language from the Steam client, and Android and iOS
            // follow the device language. Other platforms keep the language stored in Settings.
            if (m_PlatformRunning == SBJB2TEPlatformRunning.PC_STEAM)
            {
                MyUserName = m_Steam.GetPlayerName();
                Debug.Log("<color=lime><b>STEAM player name: </b></color>" + MyUserName);

                m_Steam.CheckSteamLanguage();
            }
            else if (m_PlatformRunning == SBJB2TEPlatformRunning.ANDROID)
            {
                SetSystemLanguage();
            }
            else if (m_PlatformRunning == SBJB2TEPlatformRunning.IOS)
            {
                SetSystemLanguage();
            }

            // Each GameSparks message type has a single static Listener, so assigning it here
            // replaces any earlier handler. Once m_OnlineMatch is set, the next Update sees a
            // pending matchmaking request with a match present and calls LeaveWarmUp("Arena").
            MatchFoundMessage.Listener = (MatchFoundMessage message) =>
            {
                Debug.Log("<color=lime><b>MatchFoundMessage</b></color> received!!");
                ShowHideWaitingForMatchPopup(false);

                // These are the short codes SparkJoinMatch sends, mapped to the local match types.
                if (message.MatchShortCode.Equals("VS_UNRANKED"))
                {
                    m_OnlineMatch = new SBJB2TEMatch(message.MatchId, SBJB2TEMatchType.VS_UNRANKED);
                }
                else if (message.MatchShortCode.Equals("RANKED_MATCH"))
                {
                    m_OnlineMatch = new SBJB2TEMatch(message.MatchId, SBJB2TEMatchType.WORLD_CHAMPIONSHIP);
                }

                foreach (var participant in message.Participants)
                {
                    Debug.Log("<color=lime><b>Participant found</b></color> " + participant.DisplayName);

                    string charName = string.Empty;
                    GSData scriptData = participant.ScriptData;

                    if (scriptData != null)
                    {
                        charName = scriptData.GetString("character");
                        Debug.Log("<b>Character name:</b> " + charName);
                    }

                    Player player;

                    // A participant without a "character" value in ScriptData is seated as DIETER.
                    if (string.IsNullOrEmpty(charName))
                    {
                        player = new Player(participant.Id, participant.DisplayName, SBJB2TECharacters.DIETER);
                    }
                    else
                    {
                        player = new Player(participant.Id, participant.DisplayName, SBJB2TEUtils.CharacterStringToEnum(charName));
                    }

                    m_OnlineMatch.OnMatchPlayerConnected(player);
                }

                // OnJoined is called only after every participant in the message has been added.
                m_OnlineMatch.OnJoined();
            };

            // Compares the server's participant list with the local players in two passes: local
            // players missing from the message are disconnected, and participants with no local
            // player are added. For example, with local {A,B,C} and a message of {A,C,D}, B is
            // disconnected and D is connected. Messages that arrive before a match exists are
            // ignored.
            MatchUpdatedMessage.Listener = (MatchUpdatedMessage message) =>
            {
                if(m_OnlineMatch == null)
                    return;

                Debug.Log("<b>MatchUpdatedMessage</b> received!!");

                // check if any player has left the match
                foreach(var p in m_OnlineMatch.GetPlayers())
                {
                    bool didTheyLeave = true;

                    foreach(var participant in message.Participants)
                    {
                        if(p.ID.Equals(participant.Id))
                        {
                            didTheyLeave = false;
                            break;
                        }
                    }

                    if(didTheyLeave)
                        m_OnlineMatch.OnMatchPlayerDisconnected(p);
                }

                // check for new players joinig the match
                foreach(var participant in message.Participants)
                {
                    Player player = m_OnlineMatch.GetPlayerByUserID(participant.Id);

                    if(player == null)
                    {
                        Debug.Log("<b>New participant found</b> " + participant.DisplayName);

                        string charName = string.Empty;
                        GSData scriptData = participant.ScriptData;

                        if (scriptData != null)
                        {
                            charName = scriptData.GetString("character");
                            Debug.Log("<b>Character name:</b> " + charName);
                        }

                        if (string.IsNullOrEmpty(charName))
                        {
                            player = new Player(participant.Id, participant.DisplayName, SBJB2TECharacters.DIETER);
                        }
                        else
                        {
                            player = new Player(participant.Id, participant.DisplayName, SBJB2TEUtils.CharacterStringToEnum(charName));
                        }

                        m_OnlineMatch.OnMatchPlayerConnected(player);
                    }
                }
            };

            // If warm-up is already running, the player is asked whether to keep searching.
            // Otherwise matchmaking is abandoned and the game returns to the Menus scene.
            MatchNotFoundMessage.Listener = (MatchNotFoundMessage message) =>
            {
                Debug.Log("<b>MatchNotFoundMessage</b> received!!");

                if(IsWarmUpEnabled)
                {
                    ShowPopupWindow("NO_MATCH_FOUND_MESSAGE", OnNotMatchFoundMessagePopup, true, true);
                }
                else
                {
                    LeaveWarmUp("Menus");
                }
            };

            // Handles server script messages by their "Message" text. UPDATE forces a
            // match-details poll. TAUNT|name and CHAT|user|text become game events.
            ScriptMessage.Listener = delegate (ScriptMessage message)
            {
                // The whole message is upper-cased before splitting, so command matching ignores
                // case and the chat text reaches listeners in upper case. For example,
                // "chat|Ab|hi" gives user "ab" and text "HI".
                string msg = message.Data.GetString("Message").ToUpper();

                if(msg.Equals("UPDATE"))
                {
                    Debug.Log("<b>[GlobalManager] Server asks to update!</b>");
                    SparkGetUpdatedMatchInfo();
                }
                else if (msg.StartsWith("TAUNT"))
                {
                    // The taunt name is the second '|' field, turned back to lower case as an
                    // asset name.
                    string[] msgData = msg.Split('|');
                    string tauntAssetName = msgData[1].ToLower();

                    SBJB2TEEventsManager.Send(GameEvent.PlayerTaunt, tauntAssetName);
                }
                else if (msg.StartsWith("CHAT"))
                {
                    string[] msgData = msg.Split('|');
                    string userId = msgData[1].ToLower();
                    string strTexto = msgData[2];

                    SBJB2TEEventsManager.Send(GameEvent.ChatArrived, userId, strTexto);
                }
            };

            // Setup is done. Returning skips the polling logic until the next frame.
            m_bFirstRun = false;
            return;
        }

        // Sends the version request once, on the first frame where GameSparks reports
        // authenticated, whichever login path got there.
        if(!m_bFirstMiniVerReqForOnlineRequested
            && GS.Authenticated)
        {
            m_bFirstMiniVerReqForOnlineRequested = true;

            RequestMinimumVersionSupportedToPlayOnline();
        }

        if(m_OnlineMatch != null
            && m_OnlineMatch.IsOnline)
        {
            // A request is sent only when the data is stale, none is in flight, and the Arena
            // scene is both active and fully loaded.
            if(!m_bOnlineDataIsUpdated
                && !m_bIsOnlineDataUpdatePending
                && SceneManager.GetActiveScene().name.Equals("Arena")
                && SceneManager.GetActiveScene().isLoaded)
            {
                Debug.Log("<b>[GlobalManager] Asking for updated match info...</b>");
                SparkGetUpdatedMatchInfo();
            }
            else
            {
                // Time adds up here while a request is pending, outside the Arena, or while the
                // data is fresh. After 2 seconds the data is marked stale, so the next eligible
                // frame polls again.
                m_fLastOnlineDataUpdatedTimer += Time.deltaTime;

                if(m_fLastOnlineDataUpdatedTimer >= LAST_ONLINE_DATA_UPDATE_MAX_TIME)
                {
                    m_bOnlineDataIsUpdated = false;
                    m_fLastOnlineDataUpdatedTimer = 0f;
                }
            }
        }

        // While matchmaking is pending, the wait is timed into warm-up. As soon as a match object
        // exists, the warm-up game is left and the Arena is loaded for the online match.
        if(m_bIsOnlineMatchPending)
        {
            if(m_OnlineMatch == null)
            {
                if(!IsWarmUpEnabled)
                {
                    m_fLastOnlineMatchTimer += Time.deltaTime;

                    if(m_fLastOnlineMatchTimer > OnlineMatchTimeLimit)
                        JoinWarmUp();
                }
            }
            else
            {
                LeaveWarmUp("Arena");
            }
        }

        // No request is marked as in flight, so this sends again on each frame where the user is
        // authenticated and MyID is empty, until a response fills m_MyID. The display name is only
        // taken when no platform name was set.
        if(GS.Authenticated && string.IsNullOrEmpty(MyID))
        {
            new AccountDetailsRequest().Send((AccountDetailsResponse response) =>
            {
                m_MyID = response.UserId;

                if (string.IsNullOrEmpty(MyUserName))
                    MyUserName = response.DisplayName;
            });
        }
    }

    /// <summary>
    /// Accepting searches again for the match type chosen in the menus. The warm-up game keeps
    /// running, because matchmaking is still pending and IsWarmUpEnabled stays true. Any other
    /// answer leaves and returns to the Menus scene.
    /// </summary>
    void OnNotMatchFoundMessagePopup(PopupWindowAnswer _answer)
    {
        ClosePopupWindow("NO_MATCH_FOUND_MESSAGE");

        if(PopupWindowAnswer.ACCEPT.Equals(_answer))
        {
            if(MenusManager.isLoaded)
            {
                if(MenusManager.Instance.MatchTypeSelection == SBJB2TEMatchType.VS_UNRANKED)
                {
                    JoinVSUnrankedMatch();
                }
                else if(MenusManager.Instance.MatchTypeSelection == SBJB2TEMatchType.WORLD_CHAMPIONSHIP)
                {
                    JoinRankedMatch();
                }
            }
        }
        else
        {
            LeaveWarmUp("Menus");
        }
    }

    void OnNewPlayerOnline()
    {
    }

    /// <summary>
    /// Maps the device language to a display name (Basque counts as Spanish, anything unmapped as
    /// English). Settings change only when that name differs from the active localisation language.
    /// </summary>
    void SetSystemLanguage()
    {
        string strSystemLanguage = null;

        switch (Application.systemLanguage)
        {
            case SystemLanguage.Spanish:
            case SystemLanguage.SpanishLatin:
            case SystemLanguage.Basque:
                strSystemLanguage = "Spanish";
                break;
            case SystemLanguage.French:
                strSystemLanguage = "French";
                break;
            case SystemLanguage.German:
                strSystemLanguage = "German";
                break;
            case SystemLanguage.Portuguese:
                strSystemLanguage = "Portuguese";
                break;
            case SystemLanguage.Russian:
                strSystemLanguage = "Russian";
                break;
            case SystemLanguage.Japanese:
                strSystemLanguage = "Japanese";
                break;
            case SystemLanguage.Italian:
                strSystemLanguage = "Italian";
                break;
		    case SystemLanguage.Turkish:
			    strSystemLanguage = "Turkish";
			    break;
            case SystemLanguage.Korean:
                strSystemLanguage = "Korean";
                break;
            default:
                strSystemLanguage = "English";
                break;
        }

        if (!strSystemLanguage.Equals(I2.Loc.LocalizationManager.CurrentLanguage))
        {
            // Every name produced above is a key in SupportedLanguages, so the loop always finds a
            // match and stores its name and code.
            for (int i = 0; i < GlobalManager.Instance.SupportedLanguages.Length; i++)
            {
                if(strSystemLanguage.Equals(GlobalManager.Instance.SupportedLanguages[i].Key))
                {
                    GlobalManager.Instance.Settings.SetCurrentLanguageAndCodeName(GlobalManager.Instance.SupportedLanguages[i].Key, GlobalManager.Instance.SupportedLanguages[i].Value);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns null and logs an error for characters not added in Awake. Callers such as
    /// JoinSingleMatch handle the null themselves.
    /// </summary>
    public CharacterInfo GetCharacterInfo(SBJB2TECharacters _character)
    {
        if(m_vCharacterInfoDictionary.ContainsKey(_character))
        {
            return m_vCharacterInfoDictionary[_character];
        }
        
        Debug.LogError("<b>[GlobalManager] GetCharacterInfo ERROR!. Character not found</b> " + _character.ToString());
        return null;
    }

    public void SetMyCharacter(SBJB2TECharacters _character)
    {
        MyUserCharacter = _character;
    }

    public void SetMyLocation(SBJB2TECountry _location)
    {
        MyLocation = _location;
    }

    /// <summary>
    /// A negative _fForceAutoCloseTime, the default, means the popup is not closed automatically.
    /// </summary>
    public void ShowPopupWindow(string _strTextKey, PopupMessage.Callback _callback, bool _bCanCancel = false, bool _bCanAccept = false, bool _bHasEllipsis = false,
        float _fForceAutoCloseTime = -1f)
    {
        PopupMessageWindow.Show(_strTextKey, _callback, _bCanCancel, _bCanAccept, _bHasEllipsis, _fForceAutoCloseTime);
    }

    /// <summary>
    /// With a key, the popup closes only if it is still showing that key. The Hide helpers
    /// therefore never close a different popup that has replaced theirs. With no key, whatever is
    /// showing is closed.
    /// </summary>
    public void ClosePopupWindow(string _strTextKey = null)
    {
        if(PopupMessageWindow != null)
        {
            if(_strTextKey == null || _strTextKey.Equals(PopupMessageWindow.CurrentStrTextKey))
            {
                PopupMessageWindow.Close();
            }
        }
    }

    /// <summary>
    /// Reads activeInHierarchy, so it reports false while the popup's GameObject or any parent is
    /// inactive.
    /// </summary>
    public bool IsPopupOpened()
    {
        return PopupMessageWindow.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Returns an empty string, never null, when no popup is shown.
    /// </summary>
    public string GetPopupTextKey()
    {
        if(PopupMessageWindow != null && IsPopupOpened())
        {
            return PopupMessageWindow.TextKey;
        }

        return string.Empty;
    }

    /// <summary>
    /// Asks GameSparks for the online match's details and applies them on response. Calls made
    /// while a request is in flight return at once. The try block covers only building and sending;
    /// exceptions inside the callback happen later and are not caught here.
    /// </summary>
    public void SparkGetUpdatedMatchInfo()
    {
        if(m_bIsOnlineDataUpdatePending)
        {
            return;
        }

        // Set before sending, so a second call in the same frame, for example Update plus an
        // UPDATE script message, sends nothing.
        m_bIsOnlineDataUpdatePending = true;

        try
        {
            new MatchDetailsRequest().SetMatchId(m_OnlineMatch.MatchOnlineID)
                                     .SetDurable(true)
                                     .Send((MatchDetailsResponse response) =>
                                     {
                                         m_bIsOnlineDataUpdatePending = false;

                                         if (!response.HasErrors)
                                         {
                                             m_bOnlineDataIsUpdated = true;

											// In a ranked match, a response without an "opponents"
											// key while only one player remains in an unfinished
											// match makes the local player the winner. Because of
											// the else-if, such a response never has its matchData
											// parsed, even when the inner check does not declare a
											// win.
											if (!response.JSONData.ContainsKey("opponents") && CurrentMatch != null
                                                 && CurrentMatch.MatchType.Equals(SBJB2TEMatchType.WORLD_CHAMPIONSHIP))
                                             {
                                                 if(!CurrentMatch.MatchState.Equals(SBJB2TEMatchState.MATCH_FINISHED) && CurrentMatch.GetPlayers() != null && CurrentMatch.GetPlayers().Count == 1)
                                                 {
                                                     Debug.Log("[MATCH_FINISHED] You are alone, then you WIN!");
                                                     CurrentMatch.RankedWinnerId = MyOnlineID;
                                                     CurrentMatch.SetState("MATCH_FINISHED");
                                                 }
                                             }
                                             else if (response.JSONData.ContainsKey("matchData"))
                                             {
                                                 GSData serverData = response.JSONData["matchData"] as GSData;

                                                SparkParseMatchData(response.MatchId, serverData);
                                             }

                                             // Resetting the timer starts a new 2-second freshness
                                             // window from this response.
                                             m_bOnlineDataIsInitialized = true;
                                             m_fLastOnlineDataUpdatedTimer = 0f;
                                         }
                                         else
                                         {
                                             m_bOnlineDataIsUpdated = false;

                                             // An error while still authenticated only marks the
                                             // data stale, so Update retries. An error after
                                             // authentication was lost shows the
                                             // lost-authorization flow.
                                             if (!GS.Authenticated)
                                             {
                                                 OnOnlineLostAuthorization();
                                             }
                                         }
                                     });
        }
        catch
        {
            // Reached, for example, when m_OnlineMatch is null while building the request. Both
            // flags are cleared so Update can try again.
            Debug.LogWarning("<b>[GlobalManager] There was an ERROR while aksing for Update!</b>");
            m_bIsOnlineDataUpdatePending = false;
            m_bOnlineDataIsUpdated = false;
            return;
        }
    }

    /// <summary>
    /// Copies one server matchData snapshot into m_OnlineMatch. Seats, players in the round, turn,
    /// hands, dealer cards, bets, coins, winner and insurance are applied first, and the state
    /// comes last. Events are raised only for changes relative to the previous snapshot. A snapshot
    /// for any other match ID is rejected.
    /// </summary>
    public void SparkParseMatchData(string _matchId, GSData _matchDataJSON)
    {
        Debug.Log("<b>[GlobalManager] Update Match Data</b> MatchID " + _matchId);

        if(!m_OnlineMatch.MatchOnlineID.Equals(_matchId))
        {
            Debug.LogError("<b>[GlobalManager] ERROR!</b> MatchID " + _matchId + " doesn't match with current MatchID " + m_OnlineMatch.MatchOnlineID);
            return;
        }

        int roundNumber = 0;

        // An unparsable round number is logged and left at 0. The check below then keeps the
        // current NumRound.
        if (!int.TryParse(_matchDataJSON.BaseData["roundNumber"].ToString(), out roundNumber))
        {
            Debug.LogError("Malformed value for 'roundNumber': " + _matchDataJSON.BaseData["roundNumber"]);
        }

        if (roundNumber > 0)
        {
            m_OnlineMatch.NumRound = roundNumber;
        }

        // JSON numbers come out as boxed doubles, so playerTurnIndex is unboxed as double and
        // later truncated to int.
        List<object> serverTableSlots = _matchDataJSON.BaseData["tableSlots"] as List<object>;
        double playerTurnIndex = (double)_matchDataJSON.BaseData["playerTurnIndex"];
        string playerTurn = _matchDataJSON.BaseData["playerTurn"] as string;
        
        // The previous seat list is kept, so a player whose seat became empty can be unseated.
        List<string> lastTableSlots = m_OnlineMatch.TableSlots;
        int slotsIndex = 0;

        m_OnlineMatch.TableSlots = new List<string>();

        foreach (var tablePlayer in serverTableSlots)
        {
            string playerUserId = tablePlayer as string;

            // An empty or "null" slot is stored as "-1". If the previous list had a known player
            // at that index, that player is moved to seat -1. For example, previous ["A","B"] and
            // server [A, null] give ["A","-1"], with B unseated and A seated at 0.
            if(string.IsNullOrEmpty(playerUserId) || playerUserId.Equals("null"))
            {
                if(lastTableSlots != null   && slotsIndex < lastTableSlots.Count
                    && !lastTableSlots[slotsIndex].Equals("-1")
                    && m_OnlineMatch.HasPlayerByID(lastTableSlots[slotsIndex]))
                {
                    m_OnlineMatch.GetPlayerByUserID(lastTableSlots[slotsIndex]).SitOnTable(-1);
                }

                m_OnlineMatch.TableSlots.Add("-1");
                slotsIndex++;
                continue;
            }

            m_OnlineMatch.TableSlots.Add(playerUserId);

            if (m_OnlineMatch.HasPlayerByID(playerUserId))
            {
                Player player = m_OnlineMatch.GetPlayerByUserID(playerUserId);
                player.SitOnTable(slotsIndex);
            }

            slotsIndex++;
        }

        // Rebuilt from scratch on each update. Non-string entries become null.
        List<object> serverPlayersIDPlayingRound = _matchDataJSON.BaseData["playersPlayingRound"] as List<object>;

        m_OnlineMatch.PlayersIDPlayingRound = new List<string>();

        foreach (var playerUserIdInRun in serverPlayersIDPlayingRound)
        {
            m_OnlineMatch.PlayersIDPlayingRound.Add(playerUserIdInRun as string);
        }

        Debug.Log("PlayerTurn=" + playerTurn);

        if(serverPlayersIDPlayingRound != null)
        {
            Debug.Log("PlayersIDPlayingRound=" + serverPlayersIDPlayingRound.ToString());
        }

        // A NextPlayerTurn event is sent only when both the new and the previous turn are known
        // and differ. The first snapshot after joining sets the turn silently.
        string lastPlayerTurnWas = m_OnlineMatch.PlayerTurn;
        m_OnlineMatch.PlayerTurn = playerTurn;
        m_OnlineMatch.PlayerTurnIndex = (int)playerTurnIndex;

        if(!string.IsNullOrEmpty(playerTurn) && !string.IsNullOrEmpty(lastPlayerTurnWas) && !playerTurn.Equals(lastPlayerTurnWas))
        {
            SBJB2TEEventsManager.Send(GameEvent.NextPlayerTurn, playerTurn, lastPlayerTurnWas);
        }

        // An empty JSON object means no players have cards, so the current hands are left as they
        // are.
        string PlayerCardsJSON = ((GSData)_matchDataJSON.BaseData["playerCards"]).JSON;
        Debug.Log(PlayerCardsJSON);

        if(!PlayerCardsJSON.Equals("{}"))
        {
            AddPlayerCards(PlayerCardsJSON, true);
        }

        string playerSplittedCardJSON = ((GSData)_matchDataJSON.BaseData["playerSplittedCards"]).JSON;
        Debug.Log(playerSplittedCardJSON);

        if(!playerSplittedCardJSON.Equals("{}"))
        {
            AddPlayerCards(playerSplittedCardJSON, false);
        }

        List<object> dealerCards = _matchDataJSON.BaseData["dealerCards"] as List<object>;
        // Get last dealer cards
        List<Card> lastDealerCards = new List<Card>(m_OnlineMatch.DealerCards);
        m_OnlineMatch.ClearDealerCards();

        foreach (var card in dealerCards)
        {
            string cardString = card as string;
            if(string.IsNullOrEmpty(cardString))
            {
                continue;
            }

            Debug.Log("Dealer card: " + cardString);

            Card newCard = new Card(cardString);
            m_OnlineMatch.AddDealerCard(newCard);
        }

        // A dealer card counts as new when no previous card has the same Type and Suit, wherever
        // it sits. For example, previous [c1] and new [c1, c2] send one ASSIGNED_CARD with index
        // 1. The dealer is addressed by NumberOfPlayersPlaying, the index after the last player.
        for(int i = 0; i < m_OnlineMatch.DealerCards.Count; i++)
        {
            bool bCardWasAlreadyDealt = false;

            for (int j = 0; j < lastDealerCards.Count; j++)
            {
                if (m_OnlineMatch.DealerCards[i].Type == lastDealerCards[j].Type
                    && m_OnlineMatch.DealerCards[i].Suit == lastDealerCards[j].Suit)
                {
                    bCardWasAlreadyDealt = true;
                    break;
                }
            }

            if(bCardWasAlreadyDealt == false)
            {
                SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.ASSIGNED_CARD, m_OnlineMatch.NumberOfPlayersPlaying, i);
            }
        }

        string BETsJSON = ((GSData)_matchDataJSON.BaseData["bets"]).JSON;
        Debug.Log(BETsJSON);

        if(!BETsJSON.Equals("{}"))
        {
            // Bets for unknown player IDs are skipped. int.Parse throws on a non-numeric bet,
            // while coins below use TryParse and skip bad values.
            List<KeyValuePair<string, string>> bets = SBJB2TEUtils.JSONObjectToKeyValuePair(BETsJSON);

            foreach(var bet in bets)
            {
                if(!m_OnlineMatch.HasPlayerByID(bet.Key))
                    continue;

                Debug.Log("Player " + bet.Key + " <b>bet</b> " + bet.Value);
                m_OnlineMatch.GetPlayerByUserID(bet.Key).Bet = int.Parse(bet.Value);
            }
        }

        string playerCoinsJSON = ((GSData)_matchDataJSON.BaseData["playerCoins"]).JSON;
        Debug.Log(playerCoinsJSON);

        if(!playerCoinsJSON.Equals("{}"))
        {
            List<KeyValuePair<string, string>> coins = SBJB2TEUtils.JSONObjectToKeyValuePair(playerCoinsJSON);

            foreach(var coin in coins)
            {
                Debug.Log("Player " + coin.Key + " <b>coins</b> " + coin.Value);

                int playerCoinsBuffer = 0;

                if (int.TryParse(coin.Value, out playerCoinsBuffer) && m_OnlineMatch.HasPlayerByID(coin.Key))
                {
                    m_OnlineMatch.GetPlayerByUserID(coin.Key).Coins = playerCoinsBuffer;
                }
            }
        }

        // Overwritten on every snapshot; it is null when the key's value is not a string.
        m_OnlineMatch.RankedWinnerId = _matchDataJSON.BaseData["rankedWinner"] as string;

        string playerInsuranceJSON = ((GSData)_matchDataJSON.BaseData["playerInsurance"]).JSON;
        if(!playerInsuranceJSON.Equals("{}"))
        {
            List<KeyValuePair<string, string>> playerInsurance = SBJB2TEUtils.JSONObjectToKeyValuePair(playerInsuranceJSON);

            foreach(var insurance in playerInsurance)
            {
                if(!m_OnlineMatch.HasPlayerByID(insurance.Key))
                    continue;

                Debug.Log("Player " + insurance.Key + " <b>insurance</b> " + insurance.Value);

                // Insurance
                int insuranceBet = 0;
                if(!int.TryParse(insurance.Value, out insuranceBet))
                {
                    Debug.LogError("Malformed value for 'playerInsurance': " + insurance.Value);
                }

                // The INSURANCE notification is sent on every snapshot where a player's insurance
                // is above zero, not only the first time it appears.
                if(insuranceBet > 0)
                {
                    m_OnlineMatch.GetPlayerByUserID(insurance.Key).InsuranceBet = int.Parse(insurance.Value);
                    SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.INSURANCE, insurance.Key);
                }
            }
        }

        // The state is applied last, so anything reacting to the state change sees the seats,
        // hands and bets above already updated.
        string matchState = _matchDataJSON.BaseData["state"] as string;
        Debug.Log("MatchState=" + matchState);
        m_OnlineMatch.SetState(matchState);
    }

    /// <summary>
    /// For each player in the JSON object, this replaces the main or split hand with the '|'
    /// separated cards. It then raises ASSIGNED_CARD for each card not in the old hand, matched by
    /// Type and Suit. Players not in the match are skipped.
    /// </summary>
    void AddPlayerCards(string _JSONCards, bool _bMainHand)
    {
        List<KeyValuePair<string, string>> playerCards = SBJB2TEUtils.JSONObjectToKeyValuePair(_JSONCards);
        foreach(var playerCard in playerCards)
        {
            Player player = m_OnlineMatch.GetPlayerByUserID(playerCard.Key);
            if(player == null)
                continue;

            // The old hand is copied before clearing, so new cards can be detected afterwards.
            List<Card> lastCards = new List<Card>(_bMainHand ? player.MainHand : player.SplittedHand);

            if(_bMainHand)
            {
                Debug.Log("Player " + playerCard.Key + " has the following MAIN cards " + playerCard.Value);
                player.ClearMainHand();
            }
            else
            {
                Debug.Log("Player " + playerCard.Key + " has the following SPLITTED cards " + playerCard.Value);
                player.ClearSplitHand();
            }

            string[] cards = playerCard.Value.Split('|');
            foreach(var card in cards)
            {
                // Only two-character tokens are cards. For example, "ab|cd|" splits into "ab",
                // "cd" and an empty token, and the empty token is dropped.
                if(card.Length != 2)
                    continue;

                Card newCard = new Card(card);
                player.AddCard(newCard, _bMainHand);
            }

            List<Card> newCards = _bMainHand ? player.MainHand : player.SplittedHand;
            for (int i = 0; i < newCards.Count; i++)
            {
                bool bCardWasAlreadyDealt = false;

                for (int j = 0; j < lastCards.Count; j++)
                {
                    if (newCards[i].Type == lastCards[j].Type
                        && newCards[i].Suit == lastCards[j].Suit)
                    {
                        bCardWasAlreadyDealt = true;
                        break;
                    }
                }

                if(bCardWasAlreadyDealt == false)
                {
                    // When the local player's split hand gets its first new card, Hit(0) is called
                    // on the current match instead of raising an event, per the log message. Every
                    // other new card raises ASSIGNED_CARD with the player ID, card index and hand
                    // flag.
                    if(player.ID.Equals(MyID)
                        && !_bMainHand
                        && i == 0)
                    {
                        Debug.Log("Player " + player.ID + " has received the first card of splitted hand. <b>Forcing hit to receive the second card of main hand to do splitted hand animation</b>");
                        CurrentMatch.Hit(0);
                    }
                    else
                    {
                        SBJB2TEEventsManager.Send(GameEvent.GameplayPlayerNotification, SBJB2TEPlayerNotification.ASSIGNED_CARD, player.ID, i, _bMainHand);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clearing the guard makes Update send the minimum-version request again once GameSparks
    /// reports authenticated after the reconnect.
    /// </summary>
    public void OnlineReconnect()
    {
        m_bFirstMiniVerReqForOnlineRequested = false;

        Debug.Log("<b>[GlobalManager][Online] Reconnecting... </b>");
        GS.Reconnect();
    }

    public void RegisterPlayer (string _strUserName, string _strPassword)
    {
        SparkRegisterPlayer(_strUserName, _strPassword);
    }

    void SparkRegisterPlayer(string _strUserName, string _strPassword)
    {
        SparkRegisterPlayerInternal(_strUserName, _strPassword);
    }

    /// <summary>
    /// Authenticates with GameSparks using the Steam session ticket. On success it takes the Steam
    /// display name and starts the version check.
    /// </summary>
    void SparkSteamConnect()
    {
        string sessionTicket = m_Steam.GetHexEncodedTicket();

        Debug.Log("<b>[GlobalManager]</b> Spark Steam - Authenthicanting!");

        // GameSparks service.
        new SteamConnectRequest()
            .SetDoNotLinkToCurrentPlayer(false)
            .SetSessionTicket(sessionTicket)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("<b>[GlobalManager]</b> Steam - Authenthicated!");
                    MyUserName = response.DisplayName;

                    RequestMinimumVersionSupportedToPlayOnline();
                }
                else
                {
                    Debug.Log("<b>[GlobalManager]</b> Steam - NOTAUTHENTICATED");
                }
            });
    }

    /// <summary>
    /// Android sign-in requires Google Play Games to be signed in with a non-empty player ID and
    /// name. Otherwise the login error popup is shown and nothing is sent.
    /// </summary>
    void SparkAndroidConnect()
    {
        if(!Prime31.PlayGameServices.isSignedIn())
        {
            Debug.Log("<b>[GlobalManager]</b> Spark ANDROID - Can't connect - NOT SIGNED ON GPGS!");
            ShowHideLoginErrorPopup(true);
            return;
        }

        Debug.Log("<b>[GlobalManager]</b> Spark ANDROID - Authenthicanting!");
        Prime31.GPGPlayerInfo playerInfo = Prime31.PlayGameServices.getLocalPlayerInfo();

        Debug.Log("<b>[GlobalManager]</b> ANDROID Player info -> ID:" + playerInfo.playerId + " | NAME:" + playerInfo.name);

        if(string.IsNullOrEmpty(playerInfo.name) || string.IsNullOrEmpty(playerInfo.playerId))
        {
            Debug.Log("<b>[GlobalManager]</b> Spark ANDROID - Can't connect - Player info is NULL!!");
            ShowHideLoginErrorPopup(true);
            return;
        }

        MyUserName = playerInfo.name;

        // bForceDefaultRegister is true, so SparkRegisterPlayerInternal goes straight to the
        // GameSparks registration instead of routing back to SparkAndroidConnect.
        SparkRegisterPlayerInternal(playerInfo.playerId, "<ANDROID_ACCOUNT_PASSWORD>", playerInfo.name, true);
    }

    void SparkiOSConnect()
    {
        Debug.Log("<b>[GlobalManager]</b> Spark iOS - Authenthicanting!");
    }

    /// <summary>
    /// Without the force flag, Steam, Android and iOS go to their own connect paths and the
    /// credentials are not used. Otherwise a GameSparks registration is tried, falling back to a
    /// login when the account already exists. The display name defaults to the user name.
    /// </summary>
    void SparkRegisterPlayerInternal(string _strUserName, string _strPassword, string _strDisplayName = "", bool bForceDefaultRegister = false)
    {
        Debug.Log("<b>[GlobalManager]</b> Registering player ... " + _strUserName);

        if(!bForceDefaultRegister && m_PlatformRunning == SBJB2TEPlatformRunning.PC_STEAM)
        {
            SparkSteamConnect();
        }
        else if(!bForceDefaultRegister && m_PlatformRunning == SBJB2TEPlatformRunning.ANDROID)
        {
            SparkAndroidConnect();
        }
        else if(!bForceDefaultRegister && m_PlatformRunning == SBJB2TEPlatformRunning.IOS)
        {
            SparkiOSConnect();
        }
        else
        {
        // GameSparks service.
        RegistrationRequest newUserRequest = new RegistrationRequest();
        newUserRequest.SetDisplayName(string.IsNullOrEmpty(_strDisplayName) ? _strUserName : _strDisplayName)
            .SetUserName(_strUserName)
            .SetPassword(_strPassword)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("<b>[GlobalManager]</b> Default - Authenthicated!");
                    MyUserName = response.DisplayName;
                }
                else
                {
                    Debug.Log("<b>[GlobalManager]</b> Default - NOTAUTHENTICATED");

                    // NewPlayer false on a failed registration is taken to mean the account
                    // already exists, so the same credentials are used to log in. Success here
                    // does not start the version check; Update's one-time check does that once
                    // GS.Authenticated turns true.
                    if (response.NewPlayer.Value == false)
                    {
                        AuthenticationRequest areq = new AuthenticationRequest();
                        areq.SetUserName(_strUserName).SetPassword(_strPassword)
                            .Send((loginResponse) =>
                            {
                                if (!loginResponse.HasErrors)
                                {
                                    Debug.Log("<b>[GlobalManager]</b> Default - Authenthicated!");
                                    MyUserName = loginResponse.DisplayName;
                                }
                                else
                                {
                                    Debug.Log("<b>[GlobalManager]</b> Default - Error authenthicating!");
                                }
                            });
                    }
                }
            });
        }
    }

    /// <summary>
    /// Explicit credentials take priority. Without them, the platform's own sign-in is used. On PC
    /// without Steam, or on an undefined platform, nothing happens.
    /// </summary>
    public void LoginPlayer(string _strUserName = "", string _strPassword = "")
    {
        Debug.Log("<b>[GlobalManager] LoginPlayer to Server...</b>");

        if(!string.IsNullOrEmpty(_strUserName) && !string.IsNullOrEmpty(_strPassword))
        {
            SparkLoginPlayer(_strUserName, _strPassword);
        }
        else if(m_PlatformRunning == SBJB2TEPlatformRunning.PC_STEAM)
        {
            SparkSteamConnect();
        }
        else if(m_PlatformRunning == SBJB2TEPlatformRunning.ANDROID)
        {
            SparkAndroidConnect();
        }
        else if(m_PlatformRunning == SBJB2TEPlatformRunning.IOS)
        {
            SparkiOSConnect();
        }
    }

    /// <summary>
    /// On success, the minimum-version check starts straight away instead of waiting for Update.
    /// </summary>
    void SparkLoginPlayer(string _strUserName, string _strPassword)
    {
        Debug.Log("<b>[GlobalManager]</b> Logging player ... " + _strUserName);
        AuthenticationRequest areq = new AuthenticationRequest();
        areq.SetUserName(_strUserName).SetPassword(_strPassword)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("<b><color=green>[GlobalManager] Logged in!</color></b>");
                    RequestMinimumVersionSupportedToPlayOnline();
                }
                else
                {
                    Debug.Log("<b>[GlobalManager] ERROR Logging in!</b>");
                }
            });
    }

    /// <summary>
    /// Drops the GameSparks session completely and shows a popup that can only be accepted.
    /// </summary>
    public void OnOnlineLostAuthorization()
    {
        GS.Disconnect();
        GS.Reset();

        ShowPopupWindow("ONLINE_AUTHORIZATION_LOST", OnOnlineAuthorizationLostPopupCallback, false, true);
    }

    void OnOnlineAuthorizationLostPopupCallback(PopupWindowAnswer _answer)
    {
        PopupMessageWindow.Close();

        // The game returns to the menus only if a match was in progress.
        if(CurrentMatch != null)
        {
            SceneManager.LoadScene("Menus");
        }
    }

    public void JoinVSUnrankedMatch()
    {
        // The previous online match is cleared first, so Update's pending check waits for a new
        // MatchFoundMessage instead of treating the old match as found.
        m_OnlineMatch = null;
        SparkJoinMatch(false);
    }

    public void JoinRankedMatch()
    {
        m_OnlineMatch = null;
        SparkJoinMatch(true);
    }

    /// <summary>
    /// Sends the selected character to the server, then asks for a durable matchmaking request with
    /// skill 0 for the ranked or unranked short code.
    /// </summary>
    void SparkJoinMatch(bool _bRanked)
    {
        SavePlayerSettings();

        // During warm-up the pending flag is already set from the first attempt, and the timer is
        // not reset. The player stays in the warm-up game, and the waiting popup is not shown.
        if(!IsWarmUpEnabled)
        {
            m_bIsOnlineMatchPending = true;
        }

        new MatchmakingRequest()
            .SetSkill(0)
            .SetMatchShortCode(_bRanked ? "RANKED_MATCH" : "VS_UNRANKED")
            .SetDurable(true)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    if(!IsWarmUpEnabled)
                    {
                        ShowHideWaitingForMatchPopup(true);
                    }

                    Debug.Log("Waiting for a match! <b>(Ranked=" + _bRanked + ")</b>");
                }
                else
                {
                    Debug.Log("Math not found or error! ");
                }
            });
    }

    public void SavePlayerSettings()
    {
        SparkSavePlayerSettings();
    }

    /// <summary>
    /// Sends the character's KeyName as CHARACTER_NAME in the SET_PLAYER_SETTINGS event. It throws
    /// if the selected character has no entry in the table.
    /// </summary>
    void SparkSavePlayerSettings()
    {
        new LogEventRequest()
            .SetEventKey("SET_PLAYER_SETTINGS")
            .SetEventAttribute("CHARACTER_NAME", MyUserCharacterInfo.KeyName)
            .SetDurable(true)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("Your SET_PLAYER_SETTINGS been succesfully sent!");
                }
                else
                {
                    Debug.Log("ERROR sending your SET_PLAYER_SETTINGS!");
                }
            });
    }

    public void RequestMinimumVersionSupportedToPlayOnline()
    {
        SparkGetMinVersionSupported();
    }

    /// <summary>
    /// Reads the four version numbers from the event's ScriptData. If any is missing, or the
    /// request fails, online features are disabled and GameSparks is disconnected. The stored
    /// minimum is marked as a final build.
    /// </summary>
    void SparkGetMinVersionSupported()
    {
        new LogEventRequest()
            .SetEventKey("GET_MIN_GAME_VERSION_SUPPORTED")
            .Send((response) =>
            {
                if(!response.HasErrors)
                {
                    m_MinimumVersionRequiredForOnline = new BuildVersion();
                    int? major = response.ScriptData.GetInt("VERSION_MAJOR");
                    int? minor = response.ScriptData.GetInt("VERSION_MINOR");
                    int? build = response.ScriptData.GetInt("VERSION_BUILD");
                    int? revision = response.ScriptData.GetInt("VERSION_REVISION");

                    if(major.HasValue && minor.HasValue && build.HasValue && revision.HasValue)
                    {
                        m_MinimumVersionRequiredForOnline.major = major.Value;
                        m_MinimumVersionRequiredForOnline.minor = minor.Value;
                        m_MinimumVersionRequiredForOnline.build = build.Value;
                        m_MinimumVersionRequiredForOnline.revision = revision.Value;
                        m_MinimumVersionRequiredForOnline.type = BuildVersion.BuildType.final;

                        Debug.Log("<color=lime><b>Minimum Game Supported for Online: </b></color>" + m_MinimumVersionRequiredForOnline.ToLabelString());
                        CheckToEnableOnlineFeatures();
                    }
                    else
                    {
                        Debug.Log("<color=lime><b>Minimum Game Supported for Online: </b></color><color=red>ERROR! Disabling online! (version received was not complete)</color>");

                        OnlineFeaturesEnabled = false;
                        GS.Disconnect();
                    }
                }
                else
                {
                    Debug.Log("<color=lime><b>Minimum Game Supported for Online: </b></color><color=red>ERROR! Connection error!</color>");

                    OnlineFeaturesEnabled = false;
                    GS.Disconnect();
                }
            });
    }

    /// <summary>
    /// Compares the versions one field at a time, from major to revision. Online features are
    /// enabled only when the local version is at least the minimum. A missing version on either
    /// side counts as incompatible. The build type is not compared.
    /// </summary>
    public void CheckToEnableOnlineFeatures()
    {
        bool bIsCompatible = false;

        if(MinimumVersionRequiredForOnline != null
            && BuildVersion != null)
        {
            int[] myVersion = { BuildVersion.major, BuildVersion.minor, BuildVersion.build, BuildVersion.revision };
            int[] minimumVersion = { MinimumVersionRequiredForOnline.major, MinimumVersionRequiredForOnline.minor,
                                     MinimumVersionRequiredForOnline.build, MinimumVersionRequiredForOnline.revision };

            int i = 0;
            while (i < myVersion.Length - 1 && myVersion[i] == minimumVersion[i])
                i++;

            bIsCompatible = myVersion[i] >= minimumVersion[i];
        }
        
        OnlineFeaturesEnabled = bIsCompatible;

        if(bIsCompatible)
        {
            Debug.Log("<color=lime><b>Online features ENABLED</b></color>");
            SBJB2TEEventsManager.Send(GameEvent.OnlineFeaturesEnabled, m_MinimumVersionRequiredForOnline);
        }
        else
        {
            Debug.Log("<color=red><b>Online features DISABLED</b></color>");
            SBJB2TEEventsManager.Send(GameEvent.OnlineFeaturesDisabled);

            // Being incompatible also ends the GameSparks session and asks the player to update.
            // Accepting that popup returns to the menus.
            GS.Disconnect();

            ShowUpdateGameToEnableOnlineFeaturesPopup(true);
        }
    }

    /// <summary>
    /// Starts a single-player game: an OfflineServer is created if none is loaded, the next
    /// opponent is taken from the saved progress, and the match becomes active.
    /// </summary>
    public void JoinSingleMatch ()
    {
        if(!OfflineServer.isLoaded)
        {
            GameObject serverObj = new GameObject("OfflineServer");
            serverObj.AddComponent<OfflineServer>();
        }

        CharacterInfo opponentInfo = GetCharacterInfo(SavedGameData.GetNextSinglePlayerOpponent());
        m_OfflineMatch = OfflineServer.Instance.CreateMatch(SBJB2TEMatchType.SINGLE_PLAYER, SinglePlayerNumOpponents, opponentInfo);
        // Without opponent info, the match takes place in the player's own character's country.
        m_OfflineMatch.SetLocation(opponentInfo != null ? opponentInfo.Country : MyUserCharacterInfo.Country);

        // Scene loading finishes in a later frame, so the offline match is already active when the
        // Arena scene's objects start.
        SceneManager.LoadScene("Arena", LoadSceneMode.Single);
        SwitchToOfflineMatch();
    }

    public void JoinSimplyBJ ()
    {
        if(!OfflineServer.isLoaded)
        {
            GameObject serverObj = new GameObject("OfflineServer");
            serverObj.AddComponent<OfflineServer>();
        }

        // Simply Blackjack has no opponents, no opponent info, and uses the location stored for
        // the player.
        m_OfflineMatch = OfflineServer.Instance.CreateMatch(SBJB2TEMatchType.SIMPLY_BLACKJACK, 0, null);
        m_OfflineMatch.SetLocation(MyLocation);

        SceneManager.LoadScene("Arena", LoadSceneMode.Single);
        SwitchToOfflineMatch();
    }

    public void ReturnToMainMenu()
    {
        SceneManager.LoadScene("Menus");
    }

    public void ShowHideWaitingForPlayersPopup(bool _bShow)
    {
        if(_bShow)
        {
            ShowPopupWindow("WAITING_PLAYERS_MESSAGE", OnWaitingForPlayersTimeOut, false, false, true, ONLINE_WAITING_FOR_PLAYERS_TIMEOUT);
        }
        else
        {
            ClosePopupWindow("WAITING_PLAYERS_MESSAGE");
        }
    }

    /// <summary>
    /// Closes whatever popup is showing, drops the offline and active matches, shows the timeout
    /// message and loads the menus 3 seconds later. Invoke finds ReturnToMainMenu by its name, so
    /// renaming that method stops the return.
    /// </summary>
    void OnWaitingForPlayersTimeOut(PopupWindowAnswer _answer)
    {
        ClosePopupWindow();
        LeaveMatch();
        ShowConnectTimeoutPopup(true);
        Invoke("ReturnToMainMenu", 3f);
    }

    public void ShowHideWaitingForMatchPopup(bool _bShow)
    {
        if(_bShow)
        {
            ShowPopupWindow("WAITING_FOR_MATCH_MESSAGE", null, false, false, true);
        }
        else
        {
            ClosePopupWindow("WAITING_FOR_MATCH_MESSAGE");
        }
    }

    public void ShowHideConnectingToServerPopup(bool _bShow)
    {
        if(_bShow)
        {
            ShowPopupWindow("CONNECTING_SERVER_MESSAGE", null, false, false, true);
        }
        else
        {
            ClosePopupWindow("CONNECTING_SERVER_MESSAGE");
        }
    }

    public void ShowConnectTimeoutPopup(bool _bShow)
    {
        if(_bShow)
        {
            ShowPopupWindow("CONNECTING_SERVER_TIMEOUT_MESSAGE", (PopupWindowAnswer _answer) =>
            {
                ClosePopupWindow();
            }, false, true);
        }
        else
        {
            ClosePopupWindow("CONNECTING_SERVER_TIMEOUT_MESSAGE");
        }
    }

    /// <summary>
    /// Steam users get a different login message key, and hiding uses the same key so it only
    /// closes this popup.
    /// </summary>
    public void ShowHideLoginPlayerPopup(bool _bShow)
    {
        string key = "LOGIN_USER_MESSAGE";

        if(Instance.PlatformRunning == SBJB2TEPlatformRunning.PC_STEAM)
        {
            key = "LOGIN_STEAM_USER_MESSAGE";
        }

        if (_bShow)
        {
            ShowPopupWindow(key, null, false, false, true);
        }
        else
        {
            ClosePopupWindow(key);
        }
    }

    /// <summary>
    /// Accepting closes the popup and sends the menus back to the main menu after a short delay.
    /// </summary>
    public void ShowHideLoginErrorPopup(bool _bShow)
    {
        if(_bShow)
        {
            ShowPopupWindow("LOGING_ERROR_MESSAGE", (PopupWindowAnswer _answer) => {
                ClosePopupWindow();
                MenusManager.Instance.SetMenu(SBJB2TEMenus.MAIN_MENU, 0.05f);
            }, false, true, true);
        }
        else
        {
            ClosePopupWindow("LOGING_ERROR_MESSAGE");
        }
    }

    public void ShowLoadErrorPopup(bool _bShow)
    {
        if (_bShow)
        {
            ShowPopupWindow("LOAD_ERROR_MESSAGE", (PopupWindowAnswer _answer) => {
                ClosePopupWindow();
            }, false, true, false);
        }
        else
        {
            ClosePopupWindow("LOAD_ERROR_MESSAGE");
        }
    }

    public void ShowSaveErrorPopup(bool _bShow)
    {
        if (_bShow)
        {
            ShowPopupWindow("SAVE_ERROR_MESSAGE", _answer =>
            {
                // Accepting retries the save and leaves this popup open. Only the cancel answer
                // closes it here.
                if(PopupWindowAnswer.ACCEPT.Equals(_answer))
                {
                    SavedGameData.Save();
                }
                else
                {
                    ClosePopupWindow();
                }
            }, true, true, false);
        }
        else
        {
            ClosePopupWindow("SAVE_ERROR_MESSAGE");
        }
    }

    public void ShowUpdateGameToEnableOnlineFeaturesPopup(bool _bShow)
    {
        if (_bShow)
        {
            ShowPopupWindow("UPDATE_GAME_TO_ENABLE_ONLINE_FEATURES_MESSAGE", (PopupWindowAnswer _answer) => {
                ClosePopupWindow();
                SceneManager.LoadScene("Menus");
            }, false, true, false);
        }
        else
        {
            ClosePopupWindow("UPDATE_GAME_TO_ENABLE_ONLINE_FEATURES_MESSAGE");
        }
    }

    /// <summary>
    /// A result is reported only for a finished single-player match. The local player is looked up
    /// by MyID, which is "0" offline. Every other case returns UNDEFINED.
    /// </summary>
    public SBJB2TEResultState MyPlayerMatchState
    {
        get
        {
            if(CurrentMatch != null)
            {
                if(SBJB2TEMatchType.SINGLE_PLAYER.Equals(CurrentMatch.MatchType))
                {
                    if(SBJB2TEMatchState.MATCH_FINISHED.Equals(CurrentMatch.MatchState))
                    {
                        // Single Player
                        Player player = CurrentMatch.GetPlayerByUserID(MyID);
                        return player.MatchResult;
                    }
                }
            }

            return SBJB2TEResultState.UNDEFINED;
        }
    }

    /// <summary>
    /// Hides the waiting popups and starts an offline Simply Blackjack game. The matchmaking flag
    /// and timer are left as they are, so Update keeps waiting and switches to the online match
    /// when one is found.
    /// </summary>
    public void JoinWarmUp()
    {
        ShowHideWaitingForMatchPopup(false);
        ShowHideWaitingForPlayersPopup(false);
        
        // Internally switchs to offline match
        JoinSimplyBJ();
    }

    /// <summary>
    /// Resets matchmaking and drops the offline and active matches. m_OnlineMatch is kept, so
    /// LeaveWarmUp can still switch to it.
    /// </summary>
    public void LeaveMatch()
    {
        ShowHideWaitingForMatchPopup(false);
        ShowHideWaitingForPlayersPopup(false);

        m_bIsOnlineMatchPending = false;
        m_fLastOnlineMatchTimer = 0f;

        m_OfflineMatch = null;
        m_ActiveMatch = null;
    }

    /// <summary>
    /// Going to the Arena makes the found online match active and removes the warm-up
    /// OfflineServer. Any other target drops the online match and disconnects. The target scene is
    /// loaded in both cases.
    /// </summary>
    public void LeaveWarmUp(string targetScene)
    {
        LeaveMatch();

        if("Arena".Equals(targetScene))
        {
            // LeaveMatch has just cleared the active match, so this always activates m_OnlineMatch
            // when one exists.
            SwitchToOnlineMatch();

            GameObject serverObj = GameObject.Find("OfflineServer");
            if (serverObj != null)
            {
                Destroy(serverObj);
            }
        }
        else
        {
            m_OnlineMatch = null;

            GS.Disconnect();
        }
        
        SceneManager.LoadScene(targetScene, LoadSceneMode.Single);
    }
}

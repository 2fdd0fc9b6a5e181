/*
 * Runs the menu scene by showing one menu panel at a time and managing menu music, sign-in and the
 * online connection. Start picks the first menu: the configured StartupMenu on the first load in
 * the process, otherwise the single player dialog after a won or lost match, or the main menu.
 * SetMenu hands every switch to a coroutine that swaps music, removes a leftover OfflineServer
 * object and toggles the panels. Update creates the menu sound source on its first frame. After
 * that it polls the GameSparks connection while the online menu is open, then retries, prompts for
 * login or starts a match of the selected type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenusManager : MonoBehaviour {

    /// <summary>
    /// Counts consecutive checks that find GameSparks unavailable. The first check runs at once and
    /// the rest every ReconnectCheckTime, so at the default 2 seconds the tenth check, and the
    /// return to the main menu, comes after about 18 seconds.
    /// </summary>
    private const int MAX_RECONNECT_TIMES = 10;

    public GameObject[] LoginObjects;
    public GameObject[] HideObjectsBeforeLogin;

	public GameObject pushButtonMenu;
	public GameObject mainMenu;
	public GameObject playerSelectionMenu;
	public  GameObject singlePlayerMap;
	public  GameObject dialogSinglePlayer;
	public GameObject countrySelectionMenu;
	public GameObject onlineMenu;
	public GameObject options;
	public GameObject credits;
  public CrossFadeController CrossFader;

  public GameObject WelcomeText;
  public UnityEngine.UI.Text UsernameText;
  public UnityEngine.UI.Text PasswordText;

	public SBJB2TEMenus StartupMenu = SBJB2TEMenus.MAIN_MENU;
	public SBJB2TEMenus m_kCurrentMenu = SBJB2TEMenus.MAIN_MENU;
  private string EndingToCreditsMusicName = "SBJB2TE_End_3";

  public SBJB2TEMatchType MatchTypeSelection;

  private SoundSource m_MenusSoundSource = null;
  /// <summary>
  /// Set by the first MenusManager to wake. A later one leaves it pointing at the first.
  /// </summary>
  private static MenusManager instance = null;
  public static MenusManager Instance{
    get{
      return instance;
    }
  }

  public SoundSource MenusSoundSource{
    get{ return m_MenusSoundSource; }
  }

  //--------------------------------------
  //INITIALIZE
  //--------------------------------------
  void Awake(){
    if(instance == null){
      instance = this;
    }

    // Every panel starts hidden. Later, DelayedSetMenu turns on only the panel that matches the
    // requested menu.
    mainMenu.SetActive( false );
    playerSelectionMenu.SetActive( false );
    singlePlayerMap.SetActive( false );
    countrySelectionMenu.SetActive( false );
    onlineMenu.SetActive( false );
    options.SetActive( false );
    credits.SetActive( false );
    CrossFader.gameObject.SetActive( true );

  }

  void OnDestroy(){
    // Releases the source that the first Update created.
    SoundManager.Instance.DestroySoundSource(m_MenusSoundSource);
  }

	// Use this for initialization
	void Start (){
    foreach( GameObject _kCurrentObject in HideObjectsBeforeLogin ){
       _kCurrentObject.SetActive( false );
    }

    // Fades out here only when the fader is not already set to fade out by itself on start, so the
    // fade never runs twice.
    if( !CrossFader.FadeOutOnStart ){
      CrossFader.FadeOut();
    }

    SBJB2TEMenus _kMenuToStart = SBJB2TEMenus.MAIN_MENU;
    // isLoaded is static and outlives scene reloads. The inspector's StartupMenu is therefore used
    // only on the first load, and later loads mean a return from a match.
    if(!isLoaded){
      _kMenuToStart = StartupMenu;
      isLoaded = true;
    } else if (OfflineServer.isLoaded){
      SBJB2TEMenus _kMenu = SBJB2TEMenus.MAIN_MENU;
      switch(GlobalManager.Instance.MyPlayerMatchState)
      {
        case SBJB2TEResultState.WINNER:
        case SBJB2TEResultState.LOSER:
          _kMenu = SBJB2TEMenus.DIALOG_SINGLE_PLAYER;
          break;
      }
      
      if(_kMenu != SBJB2TEMenus.MAIN_MENU)
      {
        MatchTypeSelection = SBJB2TEMatchType.SINGLE_PLAYER;
      }
      _kMenuToStart = _kMenu;
    }

    // With a delay above zero, the switch waits until after the first Update has created the menu
    // sound source that DelayedSetMenu reads.
    SetMenu(_kMenuToStart,0.05f);
	}

  public void SetMenu( SBJB2TEMenus _kMenu , float _fDelay = 0.05f){
    StartCoroutine(DelayedSetMenu(_kMenu, _fDelay));
  }

  IEnumerator DelayedSetMenu( SBJB2TEMenus _kMenu , float _fDelay ){
    if(_fDelay > 0.0f)
    {
      yield return new WaitForSeconds(_fDelay);
    }

    // m_kCurrentMenu still holds the previous menu here. Going from the single player dialog to
    // credits plays the ending track once and stops the credits from looping.
    if( m_kCurrentMenu == SBJB2TEMenus.DIALOG_SINGLE_PLAYER && _kMenu == SBJB2TEMenus.CREDITS )
    {
      SoundManager.Instance.StopMusic(m_MenusSoundSource);
      SoundManager.Instance.PlayMusic(m_MenusSoundSource, Resources.Load<AudioClip>("Music/Endings/" + EndingToCreditsMusicName));
      credits.GetComponent<CreditsMenu>().PlayInLoop = false;
      CrossFader.FadeOut();
    }else
    {
      AudioSource _kCurrentAudio = MenusSoundSource.GetMusic();
      // Depends on the enum order: every menu value declared before CHARACTER_SELECTION gets
      // MenuMusic, and the rest get PlayerSelectionMusic.
      string _strMusicClip = (_kMenu < SBJB2TEMenus.CHARACTER_SELECTION) ? "MenuMusic" : "PlayerSelectionMusic";
      AudioClip music = ResourcesManager.Instance.GetAudio(_strMusicClip);
      // Restarts music only when the clip actually changes. When nothing is playing, it starts
      // MenuMusic whatever the target menu is.
      if( _kCurrentAudio != null && music != null && _kCurrentAudio.clip.name != music.name )
      {
        SoundManager.Instance.StopMusic(m_MenusSoundSource);
        SoundManager.Instance.PlayMusic(m_MenusSoundSource, _strMusicClip);
      }else if(_kCurrentAudio == null)
      {
        SoundManager.Instance.StopMusic(m_MenusSoundSource);
        SoundManager.Instance.PlayMusic(m_MenusSoundSource, "MenuMusic");
      }
      credits.GetComponent<CreditsMenu>().PlayInLoop = true;
  	}

    if( _kMenu == SBJB2TEMenus.MAIN_MENU ||
        _kMenu == SBJB2TEMenus.SINGLE_PLAYER_MAP
      )
    {
      // Leaving for the main menu or the map destroys any OfflineServer object still in the scene.
      GameObject GoOfflineServer = GameObject.Find("OfflineServer");
      if( GoOfflineServer != null ){
        Destroy(GoOfflineServer);
      }
    }

    //Test if this is the online menu then we need to check GS...
    if(_kMenu == SBJB2TEMenus.ONLINE){
      // Polling runs only while the online menu is current. Switching to any other menu stops it.
      StartGSConnectionChecking();
    }else{
      EndGSConnectionChecking();
    }

    pushButtonMenu.SetActive(     ( _kMenu == SBJB2TEMenus.PUSH_BUTTON )       ? true : false );
    mainMenu.SetActive(           ( _kMenu == SBJB2TEMenus.MAIN_MENU )         ? true : false );
    playerSelectionMenu.SetActive(( _kMenu == SBJB2TEMenus.CHARACTER_SELECTION ) ? true : false );
    singlePlayerMap.SetActive(    ( _kMenu == SBJB2TEMenus.SINGLE_PLAYER_MAP ) ? true : false );
    dialogSinglePlayer.SetActive( ( _kMenu == SBJB2TEMenus.DIALOG_SINGLE_PLAYER ) ? true : false );
    countrySelectionMenu.SetActive(( _kMenu == SBJB2TEMenus.MAP_SELECTION )    ? true : false );
    onlineMenu.SetActive(         ( _kMenu == SBJB2TEMenus.ONLINE )            ? true : false );
    options.SetActive(            ( _kMenu == SBJB2TEMenus.OPTIONS )           ? true : false );
    credits.SetActive(            ( _kMenu == SBJB2TEMenus.CREDITS )           ? true : false );

    if(_kMenu == SBJB2TEMenus.MAIN_MENU){
      // Resets the main menu to its root each time it is shown.
      mainMenu.GetComponent<MainMenu>().GoToRootMenu();
    }
	
    // Stored only after the switch, so the credits check above compares against the menu that was
    // showing before.
    m_kCurrentMenu = _kMenu;
  }

  //--------------------------------------
  //UPDATE
  //--------------------------------------
  private bool m_bFirstRun = true;

  void Update(){
    // First-frame setup. It marks the intro as skipped, starts the sound system if needed and
    // creates the menu sound source only if the sound system is ready.
    if(m_bFirstRun){
      if( GlobalManager.isLoaded ){
        GlobalManager.Instance.SkipIntro = true;
      }

      if( SoundManager.isLoaded && !SoundManager.Instance.IsInitialized ){
        SoundManager.Instance.Initialize();
      }

      if( SoundManager.Instance.IsInitialized )
      {
        m_MenusSoundSource = SoundManager.Instance.CreateSoundSource("[MenuSounds]", SoundLayer.UI, null);
      }

      m_bFirstRun = false;
      return;
    }

    
    if( IsReconnectCheckEnabled ){
      UpdateGSConnection();
    }
  }

  //--------------------------------------
  //UI ACTIONS
  //--------------------------------------
  public void OnLoginButtonClick(){
    GlobalManager.Instance.LoginPlayer(UsernameText.text, PasswordText.text);
  }

  public void OnRegisterButtonClick(){
    GlobalManager.Instance.RegisterPlayer(UsernameText.text, PasswordText.text);
  }

  public void OnOnlineMatchButtonClick(){
    // Guards against joining twice. UpdateGSConnection keeps calling this every frame while online
    // is ready, and only StartGSConnectionChecking clears the flag.
    if(!FindingMatch){
      GlobalManager.Instance.JoinVSUnrankedMatch(); 
      FindingMatch = true;
    }
  }

  public void OnRankedOnlineMatchButtonClick(){
    if(!FindingMatch){
      GlobalManager.Instance.JoinRankedMatch();
      FindingMatch = true;
    }
  }

  //--------------------------------------
  //GS CONNECTION
  //--------------------------------------
  [Header("GS")]
  public float ReconnectCheckTime = 2.0f;

  private float m_fReconnectCheckTimer;
  private bool m_bOnlineIsReady;

  /// <summary>
  /// Resets the timer to zero so the first availability check happens on the next Update, and
  /// resets the retry count.
  /// </summary>
  public void StartGSConnectionChecking(){ 
    Debug.Log("<b>[Online] Checking connection...");
    IsReconnectCheckEnabled = true;    
    FindingMatch = false;
    m_fReconnectCheckTimer = 0.0f;
    m_ReconnectTriedTimes = 0;
  }

  public void EndGSConnectionChecking(){
    IsReconnectCheckEnabled = false;
  }

  private bool IsReconnectCheckEnabled = false;
  private bool FindingMatch = false;
  private int m_ReconnectTriedTimes = 0;

  void UpdateGSConnection(){
    // Between checks, the last result stays in m_bOnlineIsReady. Once it is true, the match
    // request below fires every frame, held back only by FindingMatch.
    if( m_fReconnectCheckTimer > 0.0f ){
      m_fReconnectCheckTimer -= Time.deltaTime;
    }else{
      m_fReconnectCheckTimer = ReconnectCheckTime;
      m_bOnlineIsReady = OnlineCheckReconnectAuthenthicate();
    }

    //Test if results are ok, so then we can start finding a match...
    if( m_bOnlineIsReady ){
      if( MatchTypeSelection == SBJB2TEMatchType.VS_UNRANKED ){
        OnOnlineMatchButtonClick(); 
      }else if( MatchTypeSelection == SBJB2TEMatchType.WORLD_CHAMPIONSHIP ){
        OnRankedOnlineMatchButtonClick();
      }else{
        // Any other match type needs no matchmaking, so the popup closes and polling stops.
        CloseOnlinePopup(0.0f);
      }
    }
  }

  /// <summary>
  /// Returns true only when GameSparks is both available and authenticated. If it is unavailable,
  /// the method counts the try and reconnects, and after MAX_RECONNECT_TIMES tries it shows a
  /// timeout and goes to the main menu. If it is available but not authenticated, it either starts
  /// a login or shows an error, depending on the platform.
  /// </summary>
  public bool OnlineCheckReconnectAuthenthicate(){
    //Check if we are not connected and if doesnt try to connect again
    if( !GameSparks.Core.GS.Available ){
      // The count resets only on a successful check or when checking restarts, so failures that
      // are not back to back still add up.
      m_ReconnectTriedTimes++; 
      if( m_ReconnectTriedTimes >= MAX_RECONNECT_TIMES ){
        Debug.Log("<b>[MenusManager][Online] TIMEOUT Reconnecting!! Returning to main menu </b>");
        GlobalManager.Instance.ShowHideConnectingToServerPopup(false);
        GlobalManager.Instance.ShowConnectTimeoutPopup(true);
        EndGSConnectionChecking();
        SetMenu( SBJB2TEMenus.MAIN_MENU, 0.05f );
        return false;
      }

      GlobalManager.Instance.OnlineReconnect();
      GlobalManager.Instance.ShowHideConnectingToServerPopup(true);
    }else if( !GameSparks.Core.GS.Authenticated ){
      if( GlobalManager.Instance.PlatformRunning == SBJB2TEPlatformRunning.PC_STEAM
      || GlobalManager.Instance.PlatformRunning == SBJB2TEPlatformRunning.ANDROID
      || GlobalManager.Instance.PlatformRunning == SBJB2TEPlatformRunning.IOS ){
          // On these platforms login is attempted with empty username and password, and the login
          // popup is shown.
          GlobalManager.Instance.LoginPlayer(string.Empty, string.Empty);
          GlobalManager.Instance.ShowHideLoginPlayerPopup(true);  
      }else{
        GlobalManager.Instance.ShowHideLoginErrorPopup(true);  
        // Other platforms show the login error, and the popup is closed five seconds later.
        CloseOnlinePopup(5.0f);
      }
    }else{
      m_ReconnectTriedTimes = 0; 
      return true;
    }
    return false;
  }

  /// <summary>
  /// Polling stops at once, but the popup closes only after the delay has passed.
  /// </summary>
  private void CloseOnlinePopup(float _delay = 5.0f){
    StartCoroutine(DelayedClosePopup( _delay));
    EndGSConnectionChecking();
  } 

  private IEnumerator DelayedClosePopup( float _delay ){
    if(_delay > 0.0f)
    {
      yield return new WaitForSeconds(_delay);
    }

   GlobalManager.Instance.ClosePopupWindow(null);  
  }

  //----------------------------------------------
  //OTHER INFO
  public static bool isLoaded = false;
}

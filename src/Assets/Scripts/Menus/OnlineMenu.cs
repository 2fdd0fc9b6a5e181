using UnityEngine;

public class OnlineMenu : MonoBehaviour {
  public float ReconnectCheckTime = 2.0f;

  private float m_fReconnectCheckTimer;
  private bool m_bOnlineIsReady;

	// Use this for initialization
	void Start () {
	}

  void OnEnable(){
    Debug.Log("<b>[OnlineMenu][Online] Checking connection...");
    // The state is read immediately, but the next recheck waits a full ReconnectCheckTime.
    m_bOnlineIsReady = GameSparks.Core.GS.Available && GameSparks.Core.GS.Authenticated;
    m_fReconnectCheckTimer = ReconnectCheckTime;
  }
  
  // Update is called once per frame
  void Update () {
    if( m_fReconnectCheckTimer > 0.0f ){
      m_fReconnectCheckTimer -= Time.deltaTime;
    }else{
      m_fReconnectCheckTimer = ReconnectCheckTime;
      m_bOnlineIsReady = GameSparks.Core.GS.Available && GameSparks.Core.GS.Authenticated;
    }

    //Test if results are ok, so then we can start finding a match...
    if( m_bOnlineIsReady ){
      if( MenusManager.Instance.MatchTypeSelection == SBJB2TEMatchType.VS_UNRANKED ){
        MenusManager.Instance.OnOnlineMatchButtonClick(); 
      }else if( MenusManager.Instance.MatchTypeSelection == SBJB2TEMatchType.WORLD_CHAMPIONSHIP ){
        MenusManager.Instance.OnRankedOnlineMatchButtonClick();
      }
    }
	}
}

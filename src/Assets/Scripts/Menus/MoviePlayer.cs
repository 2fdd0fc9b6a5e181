/*
 * Finds the scene's MediaPlayerCtrl in Awake, forwards Play and Stop to it, and relays its end of
 * playback to a trigger event assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MoviePlayer : MonoBehaviour {

    private MediaPlayerCtrl m_mediaPlayerCtrl;
    public void Awake()
    {
      m_mediaPlayerCtrl = FindObjectOfType<MediaPlayerCtrl>();
      if(m_mediaPlayerCtrl != null)
      {
	    m_mediaPlayerCtrl.OnEnd+=OnEnd;
      }
    }

    // Use this for initialization
    void Start () {
	}

    public void Play()
    {
      Debug.Log("[MoviePlayer] Play movie...");
      // The volume follows the music setting only once GlobalManager is loaded; otherwise the
      // player keeps its current volume.
      if( GlobalManager.isLoaded && m_mediaPlayerCtrl != null )
      {
        m_mediaPlayerCtrl.SetVolume(GlobalManager.Instance.Settings.MusicVolume);
      }

      if(m_mediaPlayerCtrl != null)
      {
        m_mediaPlayerCtrl.Play();
      }
    }

    public void Stop(){
      if(m_mediaPlayerCtrl != null)
      {
        m_mediaPlayerCtrl.Stop();
      }
    }

    public EventTrigger.TriggerEvent OnMovieEndCallback;
	void OnEnd(){
		// Passes null as the event data, so listeners get no event details.
		OnMovieEndCallback.Invoke(null);
    }

	// Update is called once per frame
	void Update () {
	}
}

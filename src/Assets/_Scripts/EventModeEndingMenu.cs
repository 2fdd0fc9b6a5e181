/*
 * Runs an end-of-event screen where the player can leave an email address before an ending movie
 * plays. Awake creates a UI sound source, and the first Update starts the ending music on it.
 * Later frames show the send button only while the typed text passes CheckEmail. OnSendEmailButton
 * appends the address to emails.txt and sets m_bEmailSent; the next Update then hides the form,
 * stops the music and plays the movie. F12, or a call to OnMovieEnd, leaves the match and loads
 * scene 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//==============================================================================================================================
/**
 This class controls the flow of the game ending scene.
*/
public class EventModeEndingMenu : MonoBehaviour
{
	public Text m_emailText;
	public GameObject m_emailSentTextGO;
	public GameObject m_sendButtonGO;
	public GameObject m_inputFieldGO;
    public GameObject m_MovieGO;
    public MediaPlayerCtrl m_MediaPlayer;
    private bool m_bFirstRun = true;
    private bool m_bEmailSent = false;
    private SoundSource m_EventEndingSoundSource;

    void Awake()
    {
        //Initializes SoundManager if it isn't
        if ( SoundManager.isLoaded && !SoundManager.Instance.IsInitialized )
        {
            SoundManager.Instance.Initialize();
        }

        if (SoundManager.Instance.IsInitialized)
        {
            // The source is created only when the manager is initialized by this point; otherwise
            // the field stays null for the component's lifetime.
            m_EventEndingSoundSource = SoundManager.Instance.CreateSoundSource("[EventModeEndingSounds]", SoundLayer.UI, null);
        }

    }

    // Use this for initialization
    void Start () 
	{
	}

    void OnDestroy()
    {
        SoundManager.Instance.DestroySoundSource(m_EventEndingSoundSource);
    }

    // Update is called once per frame
    void Update () {
        if (m_bFirstRun)
        {
            // The first frame only starts the music and returns, so input and email checks begin
            // on the second frame.
            SoundManager.Instance.PlayMusic(m_EventEndingSoundSource, Resources.Load<AudioClip>("Music/Endings/SBJB2TE_End_4"));
            m_bFirstRun = false;
            return;
        }

        if ( Input.GetKeyDown( KeyCode.F12 ) )
        {
            GlobalManager.Instance.LeaveMatch();
            SceneManager.LoadScene(0);
        }

		if ( m_bEmailSent )
		{
            // Once the movie object is active, later frames skip this block, so the form is hidden
            // and the movie started only once.
            if ( !m_MovieGO.activeSelf ) // Check in case of pressing B
            {
			    m_emailSentTextGO.SetActive( true );
			    m_sendButtonGO.SetActive( false );
			    m_inputFieldGO.SetActive( false );

                m_EventEndingSoundSource.StopMusic();
                m_MovieGO.SetActive( true );
                m_MediaPlayer.Play();
            }
		}
		else                
		{
			bool bEnable = CheckEmail();
			m_sendButtonGO.SetActive( bEnable );
		}
	}

	bool CheckEmail()
	{
		// The '@' must be present and not the first character: "a@b" gives index 1 and passes,
		// "@b" gives 0 and fails, and text without '@' gives -1 and fails.
		if ( m_emailText.text.LastIndexOf('@') > 0 ) return true;
		return false;
	}

	public void OnSendEmailButton()
	{
		// Once an address is recorded, further clicks do nothing.
		if ( m_bEmailSent ) return;
		if ( CheckEmail() )
		{
			try
			{
                // The append flag adds one line per address to the end of the file, creating the
                // file if it does not exist.
                System.IO.TextWriter txtWtr = new System.IO.StreamWriter(Application.dataPath + "/emails.txt", true);
                if (txtWtr != null)
                {
                    txtWtr.WriteLine(m_emailText.text);
                    txtWtr.Close();
                }
            }
			catch ( System.Exception e )
			{
				Debug.LogError( "[EndingMenu] Error saving email! " + e.Message );
                // The failure replaces the confirmation text, but m_bEmailSent is still set below,
                // so the form closes and the movie plays as usual.
                m_emailSentTextGO.GetComponent<Text>().text = "ERROR SAVING EMAIL!! PLEASE CHECK WITH OUR STAFF!";
            }

			m_bEmailSent = true;
		}
	}

    public void OnMovieEnd()
    {
        GlobalManager.Instance.LeaveMatch();
        SceneManager.LoadScene(0);

    }
}

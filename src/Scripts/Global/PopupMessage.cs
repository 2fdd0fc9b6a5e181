/*
 * Drives a popup that stays across scene loads and shows localized text, optional Accept and
 * Cancel buttons, an animated ellipsis and an auto-close timer. Show activates it and stores the
 * key, callback and flags; the UI buttons and the A/B button events all reach the same callback
 * with ACCEPT, CANCEL or NONE. An answer only invokes the callback; the popup is hidden by Close,
 * which also drops the callback and stops the timer. Update counts the timer down and redraws the
 * dots once per second.
 */
using UnityEngine;

public class PopupMessage : MonoBehaviour {
	
	#region Public variables
	public GameObject CancelButton;
	public GameObject AcceptButton;
	public UnityEngine.UI.Text TextObject;
	#endregion

	#region Inner variables
	private string m_strTextKey = null;
	private bool m_bCanCancel = false;
	private bool m_bCanAccept = false;
	private string m_EllipsisValue = string.Empty;

	private PopupMessage.Callback m_ListenerCallback = null;	

	private bool m_bHasEllipsis = false;
	private float m_fEllipsisTimer = 0f;
    
    private float m_fForceAutoCloseTime = -1f;
    private bool m_bForceAutoCloseEnabled = false;
	#endregion
	
	#region Getters
    public string TextKey
	{
		get { return m_strTextKey; }
	}
	public string CurrentStrTextKey
	{
		get { return m_strTextKey; }
	}
	#endregion
	
	#region Delegates	
    public delegate void Callback(PopupWindowAnswer _answer);
	#endregion

	#region MonoBehaviour Methods
	void Awake() 
	{
		// The popup is kept across scene loads, so one instance and its state serve every scene.
		DontDestroyOnLoad(gameObject);
	}
	// Use this for initialization
	void Start () 
	{	
	}

	public void OnEnable()
	{
		// Listeners exist only while the object is active: Close deactivates it, which removes
		// them, and Show reactivates it.
		SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonA, OnPressedA);
		SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonB, OnPressedB);
	}
	public void OnDisable()
	{
		SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonA, OnPressedA);
		SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonB, OnPressedB);
	}
	 
	// Update is called once per frame
	void Update () 
	{
        // The timer is disarmed before ForceClose runs, so expiry fires once. ForceClose only
        // sends NONE and does not hide the popup.
        if(m_bForceAutoCloseEnabled && m_fForceAutoCloseTime > 0f)
        {
            m_fForceAutoCloseTime -= Time.deltaTime;
            if(m_fForceAutoCloseTime <= 0f)
            {
                m_bForceAutoCloseEnabled = false;
                m_fForceAutoCloseTime = -1f;

                ForceClose();
            }
        }

		// The key is null until the first Show, so no text is animated before that.
		if(CurrentStrTextKey != null)
		{
			if(m_bHasEllipsis)
			{
				m_fEllipsisTimer += Time.deltaTime;
		
				// One dot is added each second, and the fourth resets it, so the text cycles
				// through one, two and three dots and then none.
				if(m_fEllipsisTimer > 1f)
				{
					m_EllipsisValue += ".";
					m_fEllipsisTimer = 0f;

					// The text is localized again on each tick; when the lookup gives null or
					// empty, the raw key is shown instead.
					string _strText = I2.Loc.ScriptLocalization.Get(m_strTextKey);
					if(string.IsNullOrEmpty(_strText))
						_strText = m_strTextKey;

					if(m_EllipsisValue.Length > 3)
						m_EllipsisValue = string.Empty;

					TextObject.text = _strText + m_EllipsisValue;
				}
			}
		}
	}
	#endregion

	#region Public methods
	public void Show(string _strTextKey, Callback _callback, bool _bCanCancel = false, bool _bCanAccept = false, bool _bHasEllipsis = false, float _fForceAutoCloseTime = -1f)
	{
		// Activating runs OnEnable, which registers the A/B listeners for this showing.
		gameObject.SetActive(true);
		
		m_strTextKey = _strTextKey;
		m_ListenerCallback = _callback;
		m_bCanCancel = _bCanCancel;
		m_bCanAccept = _bCanAccept;
		m_bHasEllipsis = _bHasEllipsis;
        m_fForceAutoCloseTime = _fForceAutoCloseTime;
        // A time of 0 or less, including the default -1, leaves auto-close off.
        m_bForceAutoCloseEnabled = (m_fForceAutoCloseTime > 0f);

		CancelButton.SetActive(m_bCanCancel);
		AcceptButton.SetActive(m_bCanAccept);

        string _strText = I2.Loc.ScriptLocalization.Get(_strTextKey);
		if(string.IsNullOrEmpty(_strText))
			_strText = _strTextKey;

		TextObject.text = _strText;		
	}	
	public void Close()
	{
		// Once the callback is cleared, later button presses or a timer expiry cannot reach the
		// previous caller.
		m_ListenerCallback = null;
        m_bForceAutoCloseEnabled = false;
        m_fForceAutoCloseTime = -1f;

		gameObject.SetActive(false);
	}
	public void OnCancelPressed()
	{
		if (m_ListenerCallback != null) {
			m_ListenerCallback (PopupWindowAnswer.CANCEL);
		}
	}
	public void OnAcceptPressed()
	{
		if (m_ListenerCallback != null) {
			m_ListenerCallback (PopupWindowAnswer.ACCEPT);
		}
	}
    public void ForceClose()
    {
		if (m_ListenerCallback != null) {
			m_ListenerCallback (PopupWindowAnswer.NONE);
		}
    }
	#endregion

	#region Private Methods
	private bool OnPressedA(GameEvent gameEvent, object[] param)
	{
		// Button A counts only when Show enabled Accept, so a popup without that button ignores
		// it.
		if (m_bCanAccept)
			OnAcceptPressed ();
		
		return false;
	}
	private bool OnPressedB(GameEvent gameEvent, object[] param)
	{
		// Button B is ignored unless Show enabled Cancel.
		if (m_bCanCancel)
			OnCancelPressed ();
		
		return false;
	}
	#endregion
}

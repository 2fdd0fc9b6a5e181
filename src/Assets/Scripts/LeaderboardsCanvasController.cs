/*
 * Builds a leaderboard screen in Unity UI. Three tabs choose which leaderboard to show, and cells
 * cloned from template objects fill a grid of fixed columns (rank, name, country, total) plus an
 * optional strip of per-character columns. OnEnable subscribes to input and leaderboard events,
 * and the first Update opens the Wins tab. SetTab recolours the tabs, records
 * m_kCurrentLeaderboard, and then either asks GamersNetworkManager for a rank list or fills random
 * test rows. The success event handler clears the old cells, rebuilds the header and rows from the
 * received page, and shows the paging buttons. Left/right presses only set scroll fields, which
 * Update then animates.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsCanvasController : MonoBehaviour
{
	[Header("Tabs")]
	public GameObject TabWins;
	public GameObject TabDefeats;
	public GameObject TabSimplyBJ;
	public ScrollRect TabScrollRect;
	public Color tabBackgroundColorSelected = Color.white;
	/// <summary>
	/// Unselected tab colours default to white at half alpha.
	/// </summary>
	public Color tabBackgroundColorUnselected = new Color(Color.white.r, Color.white.g, Color.white.b, 0.5f);
	public Color tabTextColorSelected = Color.white;
	public Color tabTextColorUnselected = new Color(Color.white.r, Color.white.g, Color.white.b, 0.5f);
	/// <summary>
	/// Amount added to the current normalized x to form each frame's lerp target. OnPressedLeft and
	/// OnPressedRight set its sign.
	/// </summary>
	public float TabScrollStep = 0.05f;
	public float TabScrollSpeed = 5.0f;
	
	[Header("Cells")]
	public GameObject OddHeaderInstance;
	public GameObject EvenHeaderInstance;
	public GameObject OddCellInstance;
	public GameObject EvenCellInstance;
	/// <summary>
	/// Template used for every column of the row whose entry is flagged as the player's own score.
	/// </summary>
	public GameObject MyCellInstance;
	/// <summary>
	/// Layout anchor for the fixed columns. Row r sits r cell heights below it and column c sits c
	/// widths to its right. CleanCells never destroys it.
	/// </summary>
	public GameObject FirstConstantCellReference;
	/// <summary>
	/// Its parent holds the per-character cells and is resized to fit them. That parent's parent is
	/// kept by CleanCells when clearing the fixed-column container.
	/// </summary>
	public GameObject FirstDynamicCellReference;
	
	[Header("Buttons")]
	public GameObject RewindButton;
	public GameObject ForwardButton;
	
	[Header("Debug")]
	public bool DebugWithChars = false;
	
	private GameObject m_SelectedTab = null;
	private float m_fTabScrollStep = 0.0f;
	/// <summary>
	/// A speed of zero means the tab strip is idle. A non-zero value makes Update scroll it.
	/// </summary>
	private float m_fTabScrollSpeed = 0.0f;
	private float m_fTabScrollTimer = 0.0f;
	/// <summary>
	/// Written by SetTab and passed to the retrieve, rewind and forward calls.
	/// </summary>
	private SBJB2TELeaderboards m_kCurrentLeaderboard = SBJB2TELeaderboards.UNKNOWN;
	
	/// <summary>
	/// Defers opening the Wins tab to the first Update after enabling. OnDisable resets it so every
	/// reopening starts on Wins.
	/// </summary>
	private bool m_bFirstTime = true;
	
	public enum CellType
	{
		HEADER,
		MINE,
		ODD,
		EVEN
	}
	
	/// <summary>
	/// Templates are null-checked before being hidden, but both paging buttons must be assigned or
	/// this throws.
	/// </summary>
	private void Start()
    {
		if (OddHeaderInstance != null)
		{
            OddHeaderInstance.SetActive(false);
		}
		if (EvenHeaderInstance != null)
		{
			EvenHeaderInstance.SetActive(false);
		}
		if (OddCellInstance != null)
		{
			OddCellInstance.SetActive(false);
		}
		if (EvenCellInstance != null)
		{
			EvenCellInstance.SetActive(false);
		}
		if (MyCellInstance != null)
		{
			MyCellInstance.SetActive(false);
		}
		
		RewindButton.SetActive(false);
		ForwardButton.SetActive(false);
    }
    
    private void OnEnable()
	{
        // Each listener added here is removed again in OnDisable, so a disabled canvas stops
        // reacting to input and network results.
        SBJB2TEEventsManager.AddListener( GameEvent.PressedButtonY, OnPressedY, false );
        SBJB2TEEventsManager.AddListener( GameEvent.PressedButtonL, OnPressedButtonL, false );
        SBJB2TEEventsManager.AddListener( GameEvent.PressedButtonR, OnPressedButtonR, false );
        SBJB2TEEventsManager.AddListener( GameEvent.PressedLeft, OnPressedLeft, false );
        SBJB2TEEventsManager.AddListener( GameEvent.PressedRight, OnPressedRight, false );
		
		SBJB2TEEventsManager.AddListener( GameEvent.LeaderboardsGotRankListSuccess, OnLeaderboardsGotRankListSuccess, false);
		SBJB2TEEventsManager.AddListener( GameEvent.LeaderboardsGotRankListFails, OnLeaderboardsGotRankListFails, false);
    }

    private void OnDisable()
    {
        SBJB2TEEventsManager.RemoveListener( GameEvent.PressedButtonY, OnPressedY);
        SBJB2TEEventsManager.RemoveListener( GameEvent.PressedButtonL, OnPressedButtonL );
        SBJB2TEEventsManager.RemoveListener( GameEvent.PressedButtonR, OnPressedButtonR );
        SBJB2TEEventsManager.RemoveListener( GameEvent.PressedLeft, OnPressedLeft );
        SBJB2TEEventsManager.RemoveListener( GameEvent.PressedRight, OnPressedRight );
		
        SBJB2TEEventsManager.RemoveListener( GameEvent.LeaderboardsGotRankListSuccess, OnLeaderboardsGotRankListSuccess);
        SBJB2TEEventsManager.RemoveListener( GameEvent.LeaderboardsGotRankListFails, OnLeaderboardsGotRankListFails);
		
		// Clearing the selection makes the next SetTab(TabWins) count as a change even if Wins was
		// the last tab shown, so data is fetched again.
		m_bFirstTime = true;
		
		m_SelectedTab = null;
	}

	private void Update()
	{
		// Opening the first tab here rather than in OnEnable runs it once per enable, after Start
		// has hidden the templates.
		if (m_bFirstTime)
		{
			OpenTabWins();
			m_bFirstTime = false;
		}
		else if (m_fTabScrollSpeed != 0f)
		{
			// The target is recomputed from the current position every frame, so the strip moves
			// at a steady pace instead of settling. For example, with speed 5, a 0.016 s frame and
			// step 0.05, it moves 0.08 × 0.05 = 0.004 per frame. y is forced to 0.
			TabScrollRect.normalizedPosition = Vector2.Lerp(	TabScrollRect.normalizedPosition
																, new Vector2(TabScrollRect.normalizedPosition.x+m_fTabScrollStep, 0f)
																, m_fTabScrollSpeed * Time.deltaTime);
			
			TabScrollRect.horizontalNormalizedPosition = Mathf.Clamp(TabScrollRect.horizontalNormalizedPosition, 0f, 1f);
				
			m_fTabScrollTimer += Time.deltaTime;
			
			// Scrolling stops at either end of the strip, or once it has run longer than 0.95 ×
			// InputManager.HoldAxisTimeLimit seconds.
			if (TabScrollRect.horizontalNormalizedPosition == 0f
				|| TabScrollRect.horizontalNormalizedPosition == 1f
				|| m_fTabScrollTimer > InputManager.Instance.HoldAxisTimeLimit*0.95f)
			{
				m_fTabScrollTimer = 0f;
				m_fTabScrollSpeed = 0f;
			}
		}
    }
	
	private void CleanCells()
	{
		// Walks children from last to first so indices stay valid while removing. Every dynamic
		// cell except the reference one is destroyed.
		for (int i = FirstDynamicCellReference.transform.parent.childCount-1; i >= 0; i--)
		{
			GameObject cell = FirstDynamicCellReference.transform.parent.GetChild(i).gameObject;
			
			if (!cell.Equals(FirstDynamicCellReference))
			{
				Destroy(cell);
			}
		}
		
		for (int i = FirstConstantCellReference.transform.parent.childCount-1; i >= 0; i--)
		{
			GameObject cell = FirstConstantCellReference.transform.parent.GetChild(i).gameObject;
			
			// Besides its own reference cell, this keeps the dynamic cells' grandparent object,
			// which holds the per-character area when it sits in the same container.
			if (!cell.Equals(FirstConstantCellReference) && !cell.Equals(FirstDynamicCellReference.transform.parent.parent.gameObject))
			{
				Destroy(cell);
			}
		}
		
		RewindButton.SetActive(false);
		ForwardButton.SetActive(false);
	}
	
	private void TestWithRandomValues()
	{
		CleanCells();
		
		// Takes every enum value. FillHeader skips TOTAL_CHARACTERS, which is why the score array
		// below is one shorter than this list.
		SBJB2TECharacters[] vDisplayedCharacters = (SBJB2TECharacters[])System.Enum.GetValues(typeof(SBJB2TECharacters));
		if (DebugWithChars)
		{
			FillHeader(vDisplayedCharacters);
		}
		else
		{
			FillHeader();
		}
		
		// The integer Range excludes its upper bound, so 1 to 5 rows are made, with scores 0 to
		// 99.
		int iRows = Random.Range(1, 6);
				
		for (int iRow = 1; iRow <= iRows; iRow++)
		{
			if (DebugWithChars)
			{
				int[] vScoreByChar = new int[vDisplayedCharacters.Length - 1];
				int iTotalScore = 0;
				
				for (int i = 0; i < vScoreByChar.Length; i++)
				{
					vScoreByChar[i] = Random.Range(0, 100);
					iTotalScore += vScoreByChar[i];
				}
				
				// Row number doubles as rank. Only the character mode randomly marks a row as the
				// player's own.
				FillRow(iRow, iRow, "UserID" + iRow, "ES", iTotalScore, (Random.value > 0.5f), vScoreByChar);
			}
			else
			{
				FillRow(iRow, iRow, "UserID" + iRow, "ES", Random.Range(0, 100), false);
			}
		}
	}
	
	private void SetTab(GameObject _NextTab)
    {
		// Tabs are compared by GameObject name, and selecting the tab already shown does nothing.
		// Once a tab is accepted, the grid is refilled: either the rank list is requested from the
		// network or random rows are created.
		if (m_SelectedTab == null || !m_SelectedTab.name.Equals(_NextTab.name))
		{
			if (m_SelectedTab != null)
			{
				// Swaps sibling order with the previous tab so the new tab takes its slot in the
				// layout. With Wins at index 0 and Defeats at 1, choosing Defeats puts Defeats at
				// 0 and Wins at 1. The strip then scrolls back to its start.
				int iSelectedTabSiblingIndex = m_SelectedTab.transform.GetSiblingIndex();
				m_SelectedTab.transform.SetSiblingIndex(_NextTab.transform.GetSiblingIndex());
				_NextTab.transform.SetSiblingIndex(iSelectedTabSiblingIndex);
				
				TabScrollRect.horizontalNormalizedPosition = 0f;
			}
			
			m_SelectedTab = _NextTab;
			
			TabWins.GetComponent<Image>().color = TabWins.name.Equals(m_SelectedTab.name) ? tabBackgroundColorSelected : tabBackgroundColorUnselected;
			TabWins.GetComponentInChildren<Text>().color = TabWins.name.Equals(m_SelectedTab.name) ? tabTextColorSelected : tabTextColorUnselected;
			// A button icon is shown only on the tab that NextTab would open next: Wins shows it
			// on Defeats, Defeats on SimplyBJ, SimplyBJ on Wins.
			if (TabWins.name.Equals(m_SelectedTab.name))
			{
				TabWins.GetComponentInChildren<FixButtonIconRenderer>().ManualHide();
				TabDefeats.GetComponentInChildren<FixButtonIconRenderer>().ManualShow();
				TabSimplyBJ.GetComponentInChildren<FixButtonIconRenderer>().ManualHide();
				m_kCurrentLeaderboard = SBJB2TELeaderboards.WINS_LEADERBOARD;
			}
			
			TabDefeats.GetComponent<Image>().color = TabDefeats.name.Equals(m_SelectedTab.name) ? tabBackgroundColorSelected : tabBackgroundColorUnselected;
			TabDefeats.GetComponentInChildren<Text>().color = TabDefeats.name.Equals(m_SelectedTab.name) ? tabTextColorSelected : tabTextColorUnselected;
			if (TabDefeats.name.Equals(m_SelectedTab.name))
			{
				TabWins.GetComponentInChildren<FixButtonIconRenderer>().ManualHide();
				TabDefeats.GetComponentInChildren <FixButtonIconRenderer>().ManualHide();
				TabSimplyBJ.GetComponentInChildren<FixButtonIconRenderer>().ManualShow();
				m_kCurrentLeaderboard = SBJB2TELeaderboards.DEFEATS_LEADERBOARD;
			}
			
			TabSimplyBJ.GetComponent<Image>().color = TabSimplyBJ.name.Equals(m_SelectedTab.name) ? tabBackgroundColorSelected : tabBackgroundColorUnselected;
			TabSimplyBJ.GetComponentInChildren<Text>().color = TabSimplyBJ.name.Equals(m_SelectedTab.name) ? tabTextColorSelected : tabTextColorUnselected;
			if (TabSimplyBJ.name.Equals(m_SelectedTab.name))
			{
				TabWins.GetComponentInChildren<FixButtonIconRenderer>().ManualShow();
				TabDefeats.GetComponentInChildren <FixButtonIconRenderer>().ManualHide();
				TabSimplyBJ.GetComponentInChildren <FixButtonIconRenderer>().ManualHide();
				m_kCurrentLeaderboard = SBJB2TELeaderboards.SIMPLYBJ_LEADERBOARD;
			}
			
			// Paging buttons stay hidden until a success event reports which pages exist.
			RewindButton.SetActive(false);
			ForwardButton.SetActive(false);
			// Results come back asynchronously through the success/fail handlers. Without a loaded
			// network manager, random test rows are drawn instead.
			if (GamersNetworkManager.isLoaded && !SBJB2TELeaderboards.UNKNOWN.Equals(m_kCurrentLeaderboard))
			{
				GamersNetworkManager.Instance.CurrentLeaderboards.RetrieveRankList(m_kCurrentLeaderboard);
			}
			else
			{
				TestWithRandomValues();
			}
		}
    }
	
	public void OpenTabWins()
	{
		SetTab(TabWins);
	}
	
	public void OpenTabDefeats()
	{
		SetTab(TabDefeats);
	}
	
	public void OpenTabSimplyBJ()
	{
		SetTab(TabSimplyBJ);
	}
	
	public void NextTab()
	{
		// Case labels must match the tab objects' names exactly. Invoking the tab's button runs
		// the same onClick listeners as a real click. The order cycles Wins → Defeats → SimplyBJ →
		// Wins.
		switch(m_SelectedTab.name)
		{
			case "TabWins":
				TabDefeats.GetComponentInChildren<Button>().onClick.Invoke();
				break;
			case "TabDefeats":
				TabSimplyBJ.GetComponentInChildren<Button>().onClick.Invoke();
				break;
			case "TabSimplyBJ":
				TabWins.GetComponentInChildren<Button>().onClick.Invoke();
				break;
		}
	}
	
	internal void PreviousTab()
	{
		// Same cycle as NextTab in reverse: Wins → SimplyBJ → Defeats → Wins.
		switch(m_SelectedTab.name)
		{
			case "TabWins":
				TabSimplyBJ.GetComponentInChildren<Button>().onClick.Invoke();
				break;
			case "TabDefeats":
				TabWins.GetComponentInChildren<Button>().onClick.Invoke();
				break;
			case "TabSimplyBJ":
				TabDefeats.GetComponentInChildren<Button>().onClick.Invoke();
				break;
		}
	}
	
	public void PreviousPage()
	{
		// The new page arrives through OnLeaderboardsGotRankListSuccess, which rebuilds the grid.
		if (GamersNetworkManager.isLoaded)
		{
			GamersNetworkManager.Instance.CurrentLeaderboards.RewindRankList(m_kCurrentLeaderboard);
		}
	}
	
	public void NextPage()
	{
		if (GamersNetworkManager.isLoaded)
		{
			GamersNetworkManager.Instance.CurrentLeaderboards.ForwardRankList(m_kCurrentLeaderboard);
		}
	}
	
	public GameObject CreateConstantCell(GameObject _templateCell, bool _areCharactersDisplayed = true, int _rowIndex = 0, int _columnIndex = 0)
	{
		GameObject _cell = null;
		RectTransform _cellRt = null;
		
		RectTransform firstCellRt = FirstConstantCellReference.GetComponent<RectTransform>();
		float col1posX = firstCellRt.anchoredPosition.x;
		// With the reference at (10, -20), width 100 and height 30, row 2 column 3 lands at (10 +
		// 300, -20 - 60) = (310, -80).
		float rowPosY = firstCellRt.anchoredPosition.y - firstCellRt.rect.height * _rowIndex;
		float width = firstCellRt.rect.width;
		col1posX+=width * _columnIndex;
		
		if (_templateCell != null)
		{
			_cell = Instantiate(_templateCell);
		}
		else
		{
			Debug.Log("Template cell is undefined");
		}
		_cell.transform.SetParent(FirstConstantCellReference.transform.parent);
		_cellRt = _cell.GetComponent<RectTransform>();
		
		_cellRt.anchorMin = firstCellRt.anchorMin;
		_cellRt.anchorMax = firstCellRt.anchorMax;
		_cellRt.pivot = firstCellRt.pivot;
		_cellRt.anchoredPosition = new Vector2(col1posX, rowPosY);
		
		// Without character columns, each cell is widened by 27.5% of the reference width and
		// shifted so the wider columns still tile. With width 100 and base x 10, column 0 goes to
		// 37.5 and column 2 to 10 + 200 + 27.5 + 55 = 292.5, a pitch of 127.5.
		if (!_areCharactersDisplayed)
		{
			Rect _cellSize = _cell.GetComponent<RectTransform>().rect;
			float _widthPlus = _cellSize.width + width*0.275f;
			_cellRt.sizeDelta = new Vector2(_widthPlus, _cellSize.height);
			_cellRt.anchoredPosition = new Vector2(width*0.275f + _cellRt.anchoredPosition.x + width*0.275f*_columnIndex, _cellRt.anchoredPosition.y);
		}
		
		// SetParent keeps the world transform by default, which can change the clone's local
		// scale, so scale is reset before showing the cell.
		_cell.transform.localScale = Vector2.one;
		_cell.SetActive(true);
		
		return _cell;
	}
	
	private void FillHeader(SBJB2TECharacters[] _vDisplayedChars = null)
	{
		// Passing a character list turns on both the widened-free layout in CreateConstantCell and
		// the per-character header strip.
		bool _areCharactersDisplayed = _vDisplayedChars != null;
		RectTransform firstCellRt = FirstConstantCellReference.GetComponent<RectTransform>();
		float col1posX = firstCellRt.anchoredPosition.x;
		float rowPosY = firstCellRt.anchoredPosition.y;
		float width = firstCellRt.rect.width;
		
		GameObject _cell = null;
		RectTransform _rT = null;
		Text _text = null;
		
		int iCellIndex = 0;
		
		#region I2_TRANSLATE
		// The four fixed header cells come from EvenHeaderInstance in the order rank, name,
		// country, total. Only the child named TextHeader gets the cyan localized label, and every
		// other child is hidden.
		_cell = CreateConstantCell(EvenHeaderInstance, _areCharactersDisplayed, 0, iCellIndex++);
		for (int i = 0; i < _cell.transform.childCount; i++)
		{
			_text = _cell.transform.GetChild(i).gameObject.GetComponent<Text>();
			if (_text != null && "TextHeader".Equals(_text.gameObject.name))
			{
				_text.color = Color.cyan;
				_text.text = I2.Loc.LocalizationManager.GetTermTranslation("LEADERBOARD_HEADER_RANK");
			}
			else
			{
				_text.gameObject.SetActive(false);
			}
		}
		_cell = CreateConstantCell(EvenHeaderInstance, _areCharactersDisplayed, 0, iCellIndex++);
		for (int i = 0; i < _cell.transform.childCount; i++)
		{
			_text = _cell.transform.GetChild(i).gameObject.GetComponent<Text>();
			if (_text != null && "TextHeader".Equals(_text.gameObject.name))
			{
				_text.color = Color.cyan;
				_text.text = I2.Loc.LocalizationManager.GetTermTranslation("LEADERBOARD_HEADER_NAME");
			}
			else
			{
				_text.gameObject.SetActive(false);
			}
		}
		_cell = CreateConstantCell(EvenHeaderInstance, _areCharactersDisplayed, 0, iCellIndex++);
		for (int i = 0; i < _cell.transform.childCount; i++)
		{
			_text = _cell.transform.GetChild(i).gameObject.GetComponent<Text>();
			if (_text != null && "TextHeader".Equals(_text.gameObject.name))
			{
				_text.color = Color.cyan;
				_text.text = I2.Loc.LocalizationManager.GetTermTranslation("LEADERBOARD_HEADER_COUNTRY");
			}
			else
			{
				_text.gameObject.SetActive(false);
			}
		}
		_cell = CreateConstantCell(EvenHeaderInstance, _areCharactersDisplayed, 0, iCellIndex++);
		for (int i = 0; i < _cell.transform.childCount; i++)
		{
			_text = _cell.transform.GetChild(i).gameObject.GetComponent<Text>();
			if (_text != null && "TextHeader".Equals(_text.gameObject.name))
			{
				_text.color = Color.cyan;
				_text.text = I2.Loc.LocalizationManager.GetTermTranslation("LEADERBOARD_HEADER_TOTAL");
			}
			else
			{
				_text.gameObject.SetActive(false);
			}
		}
		#endregion
		if (null != _vDisplayedChars)
		{
			_rT = FirstDynamicCellReference.transform.parent.gameObject.GetComponent<RectTransform>();
			// Here width is still the fixed-column reference width, and the count includes
			// TOTAL_CHARACTERS even though that value gets no column.
			_rT.sizeDelta = new Vector2(width * _vDisplayedChars.Length, _rT.rect.height);
			firstCellRt = FirstDynamicCellReference.GetComponent<RectTransform>();
			col1posX = firstCellRt.anchoredPosition.x;
			rowPosY = firstCellRt.anchoredPosition.y;
			width = firstCellRt.rect.width;
			CharacterInfo _charInfo = null;
			foreach (SBJB2TECharacters _char in _vDisplayedChars)
			{
				if (SBJB2TECharacters.TOTAL_CHARACTERS.Equals(_char))
				{
					continue;
				}
				// If GlobalManager isn't loaded, _charInfo stays null and every character header
				// is blank.
				if (GlobalManager.isLoaded)
				{
					_charInfo = GlobalManager.Instance.GetCharacterInfo(_char);
				}
				_cell = Instantiate(EvenHeaderInstance);
				_cell.transform.SetParent(FirstDynamicCellReference.transform.parent);
				_rT = _cell.GetComponent<RectTransform>();
				_rT.anchorMin = firstCellRt.anchorMin;
				_rT.anchorMax = firstCellRt.anchorMax;
				_rT.pivot = firstCellRt.pivot;
				_rT.anchoredPosition = new Vector2(col1posX, rowPosY);
				
				_cell.transform.localScale = Vector2.one;
				
				_text = _cell.GetComponentInChildren<Text>();
				for (int i = 0; i < _cell.transform.childCount; i++)
				{
					_text = _cell.transform.GetChild(i).gameObject.GetComponent<Text>();
					if (_text != null && "TextHeader".Equals(_text.gameObject.name))
					{
						// Localize is turned off so localization does not replace the character
						// name written below.
						_text.gameObject.GetComponent<I2.Loc.Localize>().enabled = false;
						_text.color = Color.yellow;
						_text.text = (_charInfo != null ? _charInfo.Name : string.Empty);
					}
					else
					{
						_text.gameObject.SetActive(false);
					}
				}
				_cell.SetActive(true);
				
				// Each following character column sits one dynamic-reference width further right,
				// on the dynamic reference's own row.
				col1posX += width;
			}
		}
	}
	
	private void FillRow(int _iRowNumber, long _rank, string _sUserName, string _sCountry, int _iTotalScore, bool _bIsMyScore = false, int[] _vScoreByChar = null)
	{
		bool _areCharactersDisplayed = _vScoreByChar != null;
		RectTransform firstCellRt = FirstConstantCellReference.GetComponent<RectTransform>();
		float col1posX = firstCellRt.anchoredPosition.x;
		// Row numbers start at 1 because row 0 is the header, so row n sits n cell heights below
		// the reference.
		float rowPosY = firstCellRt.anchoredPosition.y - firstCellRt.rect.height * _iRowNumber;
		float width = firstCellRt.rect.width;
		
		GameObject _cell = null;
		RectTransform _rT = null;
		Text _text = null;
		
		int iCellIndex = 0;
		
		// The rank column uses the odd/even header templates, chosen by row-number parity, or
		// MyCellInstance for the player's row. The rank goes into the child named TextID.
		_cell = CreateConstantCell(_bIsMyScore ? MyCellInstance : (_iRowNumber % 2 == 0 ? EvenHeaderInstance : OddHeaderInstance), _areCharactersDisplayed, _iRowNumber, iCellIndex++);
		for (int i = 0; i < _cell.transform.childCount; i++)
		{
			_text = _cell.transform.GetChild(i).gameObject.GetComponent<Text>();
			if (_text != null && "TextID".Equals(_text.gameObject.name))
			{
				_text.text = _rank.ToString();
			}
			else
			{
				_text.gameObject.SetActive(false);
			}
		}
		// The player's template has several Text children, and only TextCell is kept. Other
		// templates just take the first Text found.
		_cell = CreateConstantCell(_bIsMyScore ? MyCellInstance : ( _iRowNumber % 2 == 0 ? EvenCellInstance : OddCellInstance), _areCharactersDisplayed, _iRowNumber, iCellIndex++);
		if (_bIsMyScore)
		{
			for (int i = 0; i < _cell.transform.childCount; i++)
			{
				_text = _cell.transform.GetChild(i).gameObject.GetComponent<Text>();
				if (_text != null && "TextCell".Equals(_text.gameObject.name))
				{
					_text.text = _sUserName;
				}
				else
				{
					_text.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			_text = _cell.GetComponentInChildren<Text>();
			if (_text != null)
			{
				_text.text = _sUserName;
			}
		}
		_cell = CreateConstantCell(_bIsMyScore ? MyCellInstance : ( _iRowNumber % 2 == 0 ? EvenCellInstance : OddCellInstance), _areCharactersDisplayed, _iRowNumber, iCellIndex++);
		if (_bIsMyScore)
		{
			for (int i = 0; i < _cell.transform.childCount; i++)
			{
				_text = _cell.transform.GetChild(i).gameObject.GetComponent<Text>();
				if (_text != null && "TextCell".Equals(_text.gameObject.name))
				{
					_text.text = _sCountry;
				}
				else
				{
					_text.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			_text = _cell.GetComponentInChildren<Text>();
			if (_text != null)
			{
				_text.text = _sCountry;
			}
		}
		
		// _text now refers to the country cell's text, or for the player's row to the last child
		// the loop visited. If it is active, it is replaced by a flag sprite loaded from Resources
		// under GS_Flags, falling back to "generic".
		if (_text != null && _text.gameObject.activeSelf)
		{
			Sprite _sp = Resources.Load<Sprite>("GS_Flags/" + _sCountry);
			if (_sp == null)
			{
				_sp = Resources.Load<Sprite>("GS_Flags/generic");
			}
			if (_sp != null)
			{
				GameObject _text_GameObject = _text.transform.gameObject;
				// DestroyImmediate is needed because a GameObject can hold only one Graphic. A
				// deferred Destroy would still leave the Text there when the Image is added.
				DestroyImmediate(_text);
				Image _img = _text_GameObject.AddComponent<Image>();
				_img.sprite = _sp;
				_img.SetNativeSize();
				Debug.Log("Replaced text " + _sCountry + " by sprite " + _sp.name + " on " + _iRowNumber + " row.");
			}
		}
		
		_cell = CreateConstantCell(_bIsMyScore ? MyCellInstance : ( _iRowNumber % 2 == 0 ? EvenCellInstance : OddCellInstance), _areCharactersDisplayed, _iRowNumber, iCellIndex++);
		if (_bIsMyScore)
		{
			for (int i = 0; i < _cell.transform.childCount; i++)
			{
				_text = _cell.transform.GetChild(i).gameObject.GetComponent<Text>();
				if (_text != null && "TextCell".Equals(_text.gameObject.name))
				{
					_text.text = _iTotalScore.ToString();
				}
				else
				{
					_text.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			_text = _cell.GetComponentInChildren<Text>();
			if (_text != null)
			{
				_text.text = _iTotalScore.ToString();
			}
		}
		
		if (null != _vScoreByChar)
		{
			_rT = FirstDynamicCellReference.transform.parent.gameObject.GetComponent<RectTransform>();
			// Width is again the fixed-column width when sizing the container, and then switches
			// to the dynamic reference's width for placing cells.
			_rT.sizeDelta = new Vector2(width * _vScoreByChar.Length, _rT.rect.height);
			firstCellRt = FirstDynamicCellReference.GetComponent<RectTransform>();
			col1posX = firstCellRt.anchoredPosition.x;
			rowPosY = firstCellRt.anchoredPosition.y - firstCellRt.rect.height * _iRowNumber;
			width = firstCellRt.rect.width;
			
			foreach (int _iScore in _vScoreByChar)
			{
				// Per-character cells use the same parity and player-row template choice as the
				// fixed columns.
				_cell = Instantiate(_bIsMyScore ? MyCellInstance : ( _iRowNumber % 2 == 0 ? EvenCellInstance : OddCellInstance));
				_cell.transform.SetParent(FirstDynamicCellReference.transform.parent);
				_rT = _cell.GetComponent<RectTransform>();
				_rT.anchorMin = firstCellRt.anchorMin;
				_rT.anchorMax = firstCellRt.anchorMax;
				_rT.pivot = firstCellRt.pivot;
				_rT.anchoredPosition = new Vector2(col1posX, rowPosY);
				
				_cell.transform.localScale = Vector2.one;
				
				if (_bIsMyScore)
				{
					for (int i = 0; i < _cell.transform.childCount; i++)
					{
						_text = _cell.transform.GetChild(i).gameObject.GetComponent<Text>();
						if (_text != null && "TextCell".Equals(_text.gameObject.name))
						{
							_text.text = _iScore.ToString();
						}
						else
						{
							_text.gameObject.SetActive(false);
						}
					}
				}
				else
				{
					_text = _cell.GetComponentInChildren<Text>();
					if (_text != null)
					{
						_text.text = _iScore.ToString();
					}
				}
				
				_cell.SetActive(true);
				
				col1posX += width;
			}
		}
	}
	
	private bool OnLeaderboardsGotRankListSuccess(GameEvent gameEvent, object[] param)
	{
		// Expects three parameters: the rank list at index 1 and the character-column flag at
		// index 2. Events with any other count are ignored and leave the grid as it was.
		if (3 == param.Length)
		{
			CleanCells();

			SBJB2TERankList _Leaderboard = (SBJB2TERankList)param[1];
			if (_Leaderboard != null)
			{
				bool _areCharactersDisplayed = (bool)param[2];
				if (_areCharactersDisplayed)
				{
					SBJB2TECharacters[] vDisplayedCharacters = (SBJB2TECharacters[])System.Enum.GetValues(typeof(SBJB2TECharacters));
					FillHeader(vDisplayedCharacters);
				}
				else
				{
					FillHeader();
				}

				// Row numbers run from 1 in page order, while the displayed rank comes from each
				// entry.
				for (int i = 0; i < _Leaderboard.PageEntries.Count; i++)
				{
					SBJB2TERankEntry _rankEntry = _Leaderboard.PageEntries[i];
					
					int[] vScoreByChar = null;
					// An entry without cells gets no per-character columns, even if the header
					// shows them.
					if (_rankEntry.EntryCells != null)
					{
						vScoreByChar = new int[_rankEntry.EntryCells.Length];
						for (int j = 0; j < _rankEntry.EntryCells.Length; j++)
						{
							SBJB2TERankCell _rankCell = _rankEntry.EntryCells[j];
							vScoreByChar[j] = _rankCell.Score;
						}
					}
					FillRow(i + 1, _rankEntry.Rank, _rankEntry.UserName, _rankEntry.Country, _rankEntry.TotalScore, _rankEntry.IsMyScore, vScoreByChar);
				}
				
				// Each paging button is shown only when the page reports a page on that side.
				RewindButton.SetActive(_Leaderboard.IsThereLowerPage);
				ForwardButton.SetActive(_Leaderboard.IsThereUpperPage);
			}
		}
		return false;
	}

	private bool OnLeaderboardsGotRankListFails(GameEvent gameEvent, object[] param)
	{
		// Only a single-parameter failure is logged. The grid is left as it was.
		if (1 == param.Length)
		{
			Debug.Log("<b>Leaderboard Short Code: " + param[0] + " fails!</b>");
		}
		
		return false;
	}
	
	private bool OnPressedY(GameEvent gameEvent, object[] param)
    {
        // Input is ignored while a GlobalManager popup is open.
        if (GlobalManager.isLoaded && GlobalManager.Instance.IsPopupOpened())
        {
            return false;
        }
        NextTab();
		return false;
	}
	
	private bool OnPressedButtonL(GameEvent gameEvent, object[] param)
    {
        if (GlobalManager.isLoaded && GlobalManager.Instance.IsPopupOpened())
        {
            return false;
        }
        // Presses are routed through the button's onClick, and only while the button is visible,
        // so paging follows the page flags.
        if (RewindButton.activeInHierarchy)
			RewindButton.GetComponent<Button>().onClick.Invoke();
		return false;
	}
	
	private bool OnPressedButtonR(GameEvent gameEvent, object[] param)
    {
        if (GlobalManager.isLoaded && GlobalManager.Instance.IsPopupOpened())
        {
            return false;
        }
        if (ForwardButton.activeInHierarchy)
			ForwardButton.GetComponent<Button>().onClick.Invoke();
		return false;
	}
	
	private bool OnPressedLeft(GameEvent gameEvent, object[] param)
    {
        if (GlobalManager.isLoaded && GlobalManager.Instance.IsPopupOpened())
        {
            return false;
        }
		// A press only starts a scroll when none is running, so repeated presses cannot reverse or
		// restart one. Left uses the negated step.
		if (m_fTabScrollSpeed == 0f)
		{
			m_fTabScrollSpeed = TabScrollSpeed;
			m_fTabScrollStep = TabScrollStep * -1;
		}
		
		return false;
	}
	
	private bool OnPressedRight(GameEvent gameEvent, object[] param)
    {
        if (GlobalManager.isLoaded && GlobalManager.Instance.IsPopupOpened())
        {
            return false;
        }

        // Mirrors OnPressedLeft with a positive step, and Update performs the motion.
        if (m_fTabScrollSpeed == 0f)
		{
			m_fTabScrollSpeed = TabScrollSpeed;
			m_fTabScrollStep = TabScrollStep;
		}
		
		return false;
	}
}

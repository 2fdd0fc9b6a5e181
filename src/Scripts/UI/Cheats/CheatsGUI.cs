/*
 * Draws a debug cheat panel with IMGUI that only shows in the editor or a beta version. The panel
 * opens and closes with the D key, the PressedBack event, or an on-screen button on standalone
 * builds. It has two states. MAIN chooses its sections from the match state: inside an unfinished
 * match it shows arena, online or offline cheats, and otherwise it shows global, leaderboard and
 * GameSparks cheats. ACHIEVEMENTS lists one unlock button per achievement.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using GameSparks.Core;

public class CheatsGUI : MonoBehaviour
{
	#region Constants
	/// <summary>
	/// MAIN is the sectioned cheat list; ACHIEVEMENTS is the achievement unlock list, entered from
	/// the leaderboard section.
	/// </summary>
	private enum State
	{
		MAIN,
		ACHIEVEMENTS
	};
	#endregion
	
	#region Properties
	public bool IsOpened { get; private set;}
	#endregion

	#region Inspector variables
	/// <summary>
	/// Fractions of the screen size used for the centred panel; for a 1920x1080 screen at 0.5 each,
	/// the panel is 960x540 at (480, 270).
	/// </summary>
	[Range(0f,1f)] public float percentageWidth = 0.5f;
	[Range(0f,1f)] public float percentageHeight = 0.5f;
	public Image background;

	// Fake params
	public SBJB2TECharacters m_currentCharacter;
	public int m_currentCoins;
	#endregion

	#region Auxiliar vars
	private State m_currentState = State.MAIN;
	#endregion

	#region Functions
	private void Awake()
	{
		// Keeps the panel alive across scene loads, so one instance serves the whole session;
		// background must be assigned in the inspector.
		DontDestroyOnLoad(gameObject);
		
		m_currentCoins = 1000;
		m_currentCharacter = SBJB2TEUtils.GetRandomCharacter();
		
		IsOpened = false;
		background.enabled = false;
	}

	public void OnEnable ()
	{
		SBJB2TEEventsManager.AddListener (GameEvent.PressedBack, OnToggleCheatsWithController);
	}

	private bool OnToggleCheatsWithController (GameEvent gameEvent, object[] param)
	{
		// Toggles on every PressedBack event, even outside the editor or beta gate, but nothing is
		// drawn unless that gate passes.
		IsOpened = !IsOpened;

		return false;
	}

	public void OnDisable()
	{
		SBJB2TEEventsManager.RemoveListener (GameEvent.PressedBack, OnToggleCheatsWithController);
	}

	private void Update()
	{
		if (!GlobalManager.isLoaded || !GlobalManager.Instance.IsEditorOrVersionBeta)
		{
			return;
		}

		// In MAIN, D toggles the panel. In ACHIEVEMENTS, D returns to MAIN only while the panel is
		// open, and the panel stays open.
		if (Input.GetKeyDown(KeyCode.D))
		{
			switch (m_currentState)
			{
			case State.MAIN:
				IsOpened = !IsOpened;
				break;
			case State.ACHIEVEMENTS:
				if (IsOpened)
				{
					m_currentState = State.MAIN;
				}
				break;
			}
		}	
		// The background is synced every frame so that the Close buttons and event toggles also
		// hide it.
		background.enabled = IsOpened;
	}
	
	private void OnGUI() 
	{
		if (!GlobalManager.isLoaded || !GlobalManager.Instance.IsEditorOrVersionBeta)
		{
			return;
		}

		float width = Screen.width * percentageWidth;
		float height = Screen.height * percentageHeight;

		// The open button only appears on standalone builds; other platforms rely on the key or
		// the back event.
		if (!IsOpened && PlatformUtils.IsBuildTarget(SBJB2TESupportedPlatforms.STANDALONE))
		{
			if (GUI.Button(new Rect((Screen.width / 2) - (width * 0.5f), 0, width, 20), "OPEN CHEATS"))
			{
				IsOpened = true;
			}
		}

		if (IsOpened)
		{
			if (m_currentState == State.MAIN)
			{
				GUILayout.BeginArea(new Rect((Screen.width / 2) - (width * 0.5f), (Screen.height / 2) - (height * 0.5f), width, height));
				// While a match is loaded and not finished, only match cheats are offered; the
				// account and network cheats appear otherwise.
				if (ArenaManager.isLoaded && GlobalManager.Instance.CurrentMatch != null && GlobalManager.Instance.CurrentMatch.MatchState != 
				    SBJB2TEMatchState.MATCH_FINISHED)
				{
					OnGUIArenaManagerCheats();
					
					if (GlobalManager.Instance.CurrentMatch.IsOnline)
					{
						OnGUIOnlineCheats();
					}
					else
					{
						OnGUIOfflineCheats();
					}
				}
				else
				{
					if (GlobalManager.isLoaded)
					{
						OnGUIGlobalManagerCheats();
					}
					
					if (GamersNetworkManager.isLoaded)
					{
						OnGUIGamersNetworkManagerCheats();
					}
					
					OnGUIGameSparksCheats();
				}
				// An empty label adds a spacer row before the close button.
				GUILayout.Label(string.Empty);
				if (GUILayout.Button("CLOSE CHEATS (KEY: D)"))
				{
					IsOpened = false;
				}
				GUILayout.EndArea();
			}
			else
			{
				GUILayout.BeginArea(new Rect((Screen.width / 2) - (width * 0.5f), (Screen.height / 2) - (height * 0.5f), width, height));
				// Buttons are built from the enum names each frame; clicking sends the unlock
				// event immediately.
				string[] names = Enum.GetNames(typeof(SBJB2TEAchievements));
				for (int i = 0; i < names.Length; ++i)
				{
					// "UNKNOWN" gets no button, but i still counts it, so each index stays aligned
					// with its name's position in the list.
					if (!names[i].Equals("UNKNOWN") && GUILayout.Button(names[i], GUILayout.Height(30)))
					{
						// The loop index is cast to the enum, so a button maps to its named value
						// only when enum values equal their declaration positions.
						SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, (SBJB2TEAchievements)i);
					}
				}

				if (GUILayout.Button("CLOSE ACHIEVEMENTS CHEATS (KEY: D)"))
				{
					m_currentState = State.MAIN;
				}
				GUILayout.EndArea();
			}
		}
	}
	
	private void OnGUIGlobalManagerCheats()
	{
		GUILayout.Label("GlobalManager");
		// The label shows the current flag value, so each click visibly flips it.
		if (GUILayout.Button("Single Player Test Ending: " + GlobalManager.Instance.SinglePlayerTestEnding, GUILayout.Height(30)))
		{
			GlobalManager.Instance.SinglePlayerTestEnding = !GlobalManager.Instance.SinglePlayerTestEnding;
		}
	}

	private void OnGUIGamersNetworkManagerCheats()
	{
		GUILayout.Label("GamersNetworkManager");
		if (GUILayout.Button("Submit a win+1 with " + SBJB2TEUtils.CharacterEnumToString(m_currentCharacter) + " to leaderboard WINS", 
		                     GUILayout.Height(30)))
		{
			// After reporting, a new random character is picked, and the button label shows it on
			// the next frame.
			GamersNetworkManager.Instance.CurrentLeaderboards.ReportScore(SBJB2TELeaderboards.WINS_LEADERBOARD, m_currentCharacter);
			
			// pick new params for the next score
			m_currentCharacter = SBJB2TEUtils.GetRandomCharacter();
		}
		
		if (GUILayout.Button("Submit a defeat+1 with " + SBJB2TEUtils.CharacterEnumToString(m_currentCharacter) + " to leaderboard DEFEATS", 
		                     GUILayout.Height(30)))
		{
			GamersNetworkManager.Instance.CurrentLeaderboards.ReportScore(SBJB2TELeaderboards.DEFEATS_LEADERBOARD, m_currentCharacter);
			
			// pick new params for the next score
			m_currentCharacter = SBJB2TEUtils.GetRandomCharacter();
		}
		
		if (GUILayout.Button("Submit " + m_currentCoins + " score to SIMPLY BJ leaderboard", GUILayout.Height(30)))
		{
			GamersNetworkManager.Instance.CurrentLeaderboards.ReportScore(SBJB2TELeaderboards.SIMPLYBJ_LEADERBOARD, m_currentCoins);
			
			// pick new params for the next score
			if (m_currentCoins < int.MaxValue)
			{
				m_currentCoins += 1000;
			}
		}

		if (GUILayout.Button("Open achievements cheats", GUILayout.Height(30)))
		{
			m_currentState = State.ACHIEVEMENTS;
		}
	}
	
	private void OnGUIArenaManagerCheats()
	{
		GUILayout.Label("ArenaManager");
		if (GUILayout.Button("Win Match (KEY: N)", GUILayout.Height(30)))
		{
			// Finds the local player by MyID in the current match and reports a win for them; the
			// next button reports a loss the same way.
			ArenaManager.Instance.OnPlayerWinMatch(GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID));
		}
		
		if (GUILayout.Button("Lost Match (KEY: N)", GUILayout.Height(30)))
		{
			ArenaManager.Instance.OnPlayerLostMatch(GlobalManager.Instance.CurrentMatch.GetPlayerByUserID(GlobalManager.Instance.MyID));
		}
		
		if (GUILayout.Button("Exit Match (KEY: Escape)", GUILayout.Height(30)))
		{
			// Leaves the current match, passing false to Exit.
			GlobalManager.Instance.CurrentMatch.Exit(false);
		}
	}
	
	private void OnGUIOfflineCheats()
	{
		GUILayout.Label("Offline");
		if (GUILayout.Button("Force My Player Initial BJ: " + OfflineServer.Instance.CheatForceMyPlayerInitialBJ, GUILayout.Height(30)))
		{
			OfflineServer.Instance.CheatForceMyPlayerInitialBJ = !OfflineServer.Instance.CheatForceMyPlayerInitialBJ;
		}
		
		if (GUILayout.Button("Force My Player Initial Split: " + OfflineServer.Instance.CheatForceMyPlayerInitialSplit, 
		                     GUILayout.Height(30)))
		{
			OfflineServer.Instance.CheatForceMyPlayerInitialSplit = !OfflineServer.Instance.CheatForceMyPlayerInitialSplit;
		}
		
		if (GUILayout.Button("Force Dealer Insurance: " + OfflineServer.Instance.CheatForceDealerInsurance, GUILayout.Height(30)))
		{
			OfflineServer.Instance.CheatForceDealerInsurance = !OfflineServer.Instance.CheatForceDealerInsurance;
		}
		
		if (GUILayout.Button("Force Dealer BJ: " + OfflineServer.Instance.CheatForceDealerBJ, GUILayout.Height(30)))
		{
			OfflineServer.Instance.CheatForceDealerBJ = !OfflineServer.Instance.CheatForceDealerBJ;
		}
		
		if (GUILayout.Button("Disable IA: " + OfflineServer.Instance.CheatForceCustomAIValues, GUILayout.Height(30)))
		{
			// Turning custom AI values on first sets both AI values to 1. Turning it off leaves
			// them as they were.
			if (OfflineServer.Instance.CheatForceCustomAIValues == false)
			{
				OfflineServer.Instance.AIDecisionEfficacy = 1;
				OfflineServer.Instance.AIBetEconomy = 1;
			}
			OfflineServer.Instance.CheatForceCustomAIValues = !OfflineServer.Instance.CheatForceCustomAIValues;
		}
	}
	
	private void OnGUIOnlineCheats()
	{
		GUILayout.Label("Online");
		if (GUILayout.Button("Send Server Update Notification (KEY: N)", GUILayout.Height(30)))
		{
			// Only offered for online matches, since the offline branch shows the OfflineServer
			// toggles instead.
			GlobalManager.Instance.CurrentMatch.SendServerUpdateNotification();
		}
	}

	private void OnGUIGameSparksCheats ()
	{
		GUILayout.Label("GameSparks");
		if (GUILayout.Button("Reset", GUILayout.Height(30)))
		{
			// Calls the GameSparks SDK directly, without going through GlobalManager.
			GS.Reset();
		}
		if (GUILayout.Button("Disconnect", GUILayout.Height(30)))
		{
			GS.Disconnect();
		}

		if (GUILayout.Button("Login - Tester One User", GUILayout.Height(30)))
		{
			// Logs in with fixed test accounts through GlobalManager, so two clients can use
			// different users.
			GlobalManager.Instance.LoginPlayer("testerone", "TESTER_ONE_PASSWORD");
		}
		
		if (GUILayout.Button("Login - Tester Two User", GUILayout.Height(30)))
		{
			GlobalManager.Instance.LoginPlayer("testertwo", "TESTER_TWO_PASSWORD");
		}
	}
	#endregion
}

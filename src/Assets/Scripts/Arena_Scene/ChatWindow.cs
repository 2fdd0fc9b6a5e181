/*
 * Chat input popup: the Send button is enabled only while text is shown. Enabling clears and
 * focuses the field and registers high-priority A and B button handlers. A or Send submits
 * non-empty text to the current match, starts ArenaManager's chat safe timer and hides the window.
 * B or Cancel only hides it, and hiding runs OnDisable, which removes both handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ChatWindow : MonoBehaviour {

		public InputField InputField;
		public Text InputText;

		public Button SendButton;
	
		// Use this for initialization
		void Start () {
		
		}
	
		// Update is called once per frame
		void Update () {
			// Checks the displayed Text component each frame, not InputField.text.
			if (InputText.text.Length == 0) {
				SendButton.interactable = false;
			} else {
				SendButton.interactable = true;
			}
		}

	void OnEnable() {
		InputField.text = string.Empty;
		InputField.ActivateInputField ();

		SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonA, OnPressedA, SBJB2TEEventsManager.Priority.High, false);
		SBJB2TEEventsManager.AddListener(GameEvent.PressedButtonB, OnPressedB, SBJB2TEEventsManager.Priority.High, false);
	}

	void OnDisable() {
		SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonA, OnPressedA);
		SBJB2TEEventsManager.RemoveListener(GameEvent.PressedButtonB, OnPressedB);
	}
	private bool OnPressedB(GameEvent gameEvent, object[] param) {
		OnCancelButton();
		return true;
	}
	private bool OnPressedA(GameEvent gameEvent, object[] param) {
		OnSendChatButton ();
		return true;
	}

	public void OnSendChatButton() {
		// Whitespace-only input passes this check and is sent.
		if (!string.IsNullOrEmpty (InputField.text)) {
			GlobalManager.Instance.CurrentMatch.SendChat(InputField.text);
			ArenaManager.Instance.SetChatWindowSafeTimer(); 
			CloseWindow();
		}
	}
	public void OnCancelButton() {
		CloseWindow ();
	}

	private void CloseWindow() {
		this.gameObject.SetActive (false);
	}
}

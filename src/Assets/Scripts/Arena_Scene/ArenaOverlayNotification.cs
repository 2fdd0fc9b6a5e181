/*
 * Drives the arena's UI overlay animations with DOTween. It scales notification labels and veil
 * images for end-of-match, new-round and earned-coins announcements, and slides a lateral
 * rounds-left banner. It also runs one-off tweens for stamps, dealt cards, coins, leaning, warning
 * text and a spinning wheel. The new-round flow has two stages: part one shows the round text and
 * opens the veil, and the completion of its label shrink starts part two, which shows the fight
 * text, closes the veil and calls the caller's callback. The two sequence fields are shared by the
 * end-match, new-round and earned-coins methods, and each call replaces them with fresh sequences.
 * Voices play on ArenaManager's sound source, and most texts come from I2 localization terms.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using I2.Loc;

public class ArenaOverlayNotification : MonoBehaviour {
	/// <summary>
	/// Latest label sequence; every method that uses it assigns a new DOTween sequence here.
	/// </summary>
	private Sequence m_SequenceNotificationText;
	private Sequence m_SequenceVeilImage;

	/// <summary>
	/// Base time for the round text: it grows and shrinks in a quarter each, and the shrink is
	/// delayed by a half. So 3.0 gives a 0.75 s grow, a 1.5 s delay and a 0.75 s shrink. It also
	/// sets the veil timing and the earned-coins timing.
	/// </summary>
	public float NewRoundAnimationRoundNDuration = 3.0f;
	public Ease NewRoundAnimationRoundNAnimation = Ease.InOutQuint;
	/// <summary>
	/// Only the fight text's grow and shrink (a quarter each, 0.5 s at 2.0) use this; the delay
	/// before the fight shrink still comes from NewRoundAnimationRoundNDuration.
	/// </summary>
	public float NewRoundAnimationFightDuration = 2.0f;
	public Ease NewRoundAnimationFightAnimation = Ease.OutBounce;
	
	/// <summary>
	/// Declaration order matters: the four BACKWARD values come before RIGHT_FORWARD, and
	/// FoldoutAnimations relies on a less-than comparison against RIGHT_FORWARD to tell them apart.
	/// </summary>
	public enum FoldoutDirection { RIGHT_BACKWARD, LEFT_BACKWARD, UP_BACKWARD, DOWN_BACKWARD, RIGHT_FORWARD, LEFT_FORWARD, UP_FORWARD, DOWN_FORWARD } 
	public FoldoutDirection TestFoldoutDirection = FoldoutDirection.DOWN_BACKWARD;
	public Ease TestEaseAnimation = Ease.InOutQuint;
	public float TestDuration = 5.0f;

	public Ease NewRoundVeilAnimation = Ease.InOutQuint;

	/// <summary>
	/// Duration and ease of the shrink in StampAnimation.
	/// </summary>
	public float BlackJackDuration     = 2.0f;
	public Ease  BlackJackEase		   = Ease.OutSine;
			
	/** MonoBehaviours Methods.
	 */
	private void Start() {
	}

	private void OnDestroy() {
	}
	
	private void Update(){ 
	}


	/** Animations.
	 */
	public void PlayEndMatchAnimation(GameObject _labelGO, GameObject _veilGO, SBJB2TEResultState MatchResult, TweenCallback _callback) {
		// Sets a hard-coded result text and pops the label in over a quarter of the round
		// duration, where it stays. It stretches the veil's Y scale from 0 to 10 over a fixed 5 s.
		Text userMessage = _labelGO.GetComponent<Text>();

		// Only WINNER and LOSER play a voice; TIER and any other state just set text.
		switch(MatchResult) {
			case SBJB2TEResultState.WINNER:
				userMessage.text = "YOU WIN";
				SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Voice_YouWin"), false, false);
				break;
			
			case SBJB2TEResultState.LOSER:
				userMessage.text = "YOU LOSE";
				SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Voice_YouLose"), false, false);
				break;

			case SBJB2TEResultState.TIER:
				userMessage.text = "TIE";
				break;
		
			default:
				userMessage.text = "ERROR: UNDEFINED STATE!!!";
				break;
		}
		

		// Text Section.
		_labelGO.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		
		// The label starts at scale zero so the tween grows it from nothing to full size.
		m_SequenceNotificationText = DOTween.Sequence();
		m_SequenceNotificationText.Append(_labelGO.transform.DOScale(1.0f, NewRoundAnimationRoundNDuration * 0.25f).SetEase(NewRoundAnimationRoundNAnimation));
	
		// Veil Section.
		_veilGO.SetActive(true);
		m_SequenceVeilImage = DOTween.Sequence();
		_veilGO.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		// OnComplete is on the veil sequence, so the callback fires when the 5 s stretch ends,
		// independent of the label timing.
		m_SequenceVeilImage.Append(_veilGO.transform.DOScaleY(10.0f, 5.0f).SetEase(NewRoundVeilAnimation)).OnComplete(_callback);
	}

	public void PlayNewRoundAnimation(GameObject _labelGO, GameObject _veilGO, int _iNumRound, TweenCallback _callback) {
		_PlayNewRoundNAnimationPart1(_labelGO, _veilGO, _iNumRound, _callback);
	}

	/// <summary>
	/// Plays the first-round voice for round 1. Round 10 gets the final-round voice only in
	/// single-player or world-championship matches; every other case gets the generic new-round
	/// voice.
	/// </summary>
	private void _PlayNewRoundNAnimationPart1(GameObject _labelGO, GameObject _veilGO, int _iNumRound, TweenCallback _callback) {
		if(_iNumRound == 1) {
			SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Voice_FirstRound"), false, false);
		}
		else if((_iNumRound == 10) &&
				(GlobalManager.Instance.CurrentMatch.MatchType == SBJB2TEMatchType.SINGLE_PLAYER ||
					GlobalManager.Instance.CurrentMatch.MatchType == SBJB2TEMatchType.WORLD_CHAMPIONSHIP)) {
			SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Voice_FinalRound"), false, false);
		}
		else {
			SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Voice_NewRound"), false, false);
		}
		
		// Display Round N
		Text userMessage = _labelGO.GetComponent<Text>();
		
		// Builds the round term, a space and the number, e.g. round 4 gives the term followed by "
		// 4". In single-player and world-championship matches with RoundMax 10: round 4 becomes "…
		// 4 / 10", round 10 the final-round term, and round 11 the tie-break term. When
		// GlobalManager is not loaded, the suffix branch is skipped and the number is compared
		// with RoundMax directly.
		userMessage.text = LocalizationManager.GetTermTranslation("OVERLAY_NOTIFICATION_ROUND") + " " + _iNumRound.ToString();
		if((SBJB2TEMatchType.SINGLE_PLAYER.Equals(GlobalManager.Instance.CurrentMatch.MatchType))
		|| (SBJB2TEMatchType.WORLD_CHAMPIONSHIP.Equals(GlobalManager.Instance.CurrentMatch.MatchType))) {
			
			if(GlobalManager.isLoaded && (_iNumRound < GlobalManager.Instance.RoundMax)) {
				userMessage.text += " / " + GlobalManager.Instance.RoundMax;
			}
			else if(_iNumRound == GlobalManager.Instance.RoundMax) {
				userMessage.text = LocalizationManager.GetTermTranslation("OVERLAY_NOTIFICATION_FINAL_ROUND");
			}
			else {
				userMessage.text = LocalizationManager.GetTermTranslation("OVERLAY_NOTIFICATION_TIE_BREAK");
			}
	
		}
		

		// Text Section.
		_labelGO.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		
		m_SequenceNotificationText = DOTween.Sequence();
		// Grow, then a shrink delayed by half the duration. The shrink's completion starts part
		// two, so the caller's callback only runs after the fight stage.
		m_SequenceNotificationText.Append(_labelGO.transform.DOScale(1.0f, NewRoundAnimationRoundNDuration * 0.25f).SetEase(NewRoundAnimationRoundNAnimation));
		m_SequenceNotificationText.Append(_labelGO.transform.DOScale(0.0f, NewRoundAnimationRoundNDuration * 0.25f).SetEase(NewRoundAnimationRoundNAnimation).OnComplete(() => { _PlayNewRoundFightAnimationPart2(_labelGO, _veilGO, _callback); } ).SetDelay(NewRoundAnimationRoundNDuration * 0.5f) );
	
		// Veil Section.
		m_SequenceVeilImage = DOTween.Sequence();
		_veilGO.SetActive(true);
		_veilGO.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		// The veil opens from Y scale 0 to 1 in the same quarter as the text and stays open until
		// part two closes it.
		m_SequenceVeilImage.Append(_veilGO.transform.DOScaleY(1.0f, NewRoundAnimationRoundNDuration * 0.25f).SetEase(NewRoundVeilAnimation));
	}

	/// <summary>
	/// The label arrives here at scale 0 after part one's shrink, so it regrows from nothing with
	/// the fight text. The callback is attached to the fight text's shrink.
	/// </summary>
	private void _PlayNewRoundFightAnimationPart2(GameObject _labelGO, GameObject _veilGO, TweenCallback _callback) {
		SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio("SFX_Voice_Fight"), false, false);

		// Display Fight
		Text userMessage = _labelGO.GetComponent<Text>();
		userMessage.text = LocalizationManager.GetTermTranslation("OVERLAY_NOTIFICATION_FIGHT");
		
		m_SequenceNotificationText = DOTween.Sequence();
		m_SequenceNotificationText.Append(_labelGO.transform.DOScale(1.0f, NewRoundAnimationFightDuration * 0.25f).SetEase(NewRoundAnimationFightAnimation));
		m_SequenceNotificationText.Append(_labelGO.transform.DOScale(0.0f, NewRoundAnimationFightDuration * 0.25f).SetEase(NewRoundAnimationFightAnimation).OnComplete(_callback).SetDelay(NewRoundAnimationRoundNDuration * 0.5f));

		// Veil Section.
		m_SequenceVeilImage = DOTween.Sequence();
		// The delay is set on the sequence itself. With the defaults, the veil waits 2.25 s into
		// part two and then closes over 1.5 s.
		m_SequenceVeilImage.Append(_veilGO.transform.DOScaleY(0.0f, NewRoundAnimationRoundNDuration * 0.5f).SetEase(NewRoundVeilAnimation)).SetDelay(NewRoundAnimationRoundNDuration * 0.75f);
	}

	
	public void PlayLateralDisplayAnimation(GameObject _targetGO, int _iRoundsLeft) {
		// Prefixes the rounds-left term with the count, e.g. 3 gives "3 " followed by the term.
		_PlayLateralDisplayAnimation(_targetGO, _iRoundsLeft + " " + LocalizationManager.GetTermTranslation("OVERLAY_NOTIFICATION_ROUNDS_LEFT") );
	}
	
	/// <summary>
	/// DOKill on the banner and on its child text stops any running slide or scroll, so a new call
	/// restarts cleanly. The text is reset to X 400. The banner slides to X 100 over 2 s, and only
	/// then is the new text set. The text scrolls linearly to -400 over 10 s, two loops, and the
	/// banner then slides back to -600.
	/// </summary>
	private void _PlayLateralDisplayAnimation(GameObject _targetGO, string displayedText) {
		float posX = -600f;
		
		RectTransform displayTransform2D = _targetGO.GetComponent<RectTransform>();
		if(displayTransform2D.DOKill() > 0){ 
			Debug.Log("Destroying current LateralDisplay.Display animation...");
		}
		
		Text roundLeftText = _targetGO.GetComponentInChildren<Text>();
		RectTransform textTransform2D = roundLeftText.gameObject.transform.GetComponent<RectTransform>();
		textTransform2D.anchoredPosition = new Vector2(400, textTransform2D.anchoredPosition.y);
		
		if(textTransform2D.DOKill() > 0){ 
			Debug.Log("Destroying current LateralDisplay.Text animation...");
		}

		displayTransform2D.DOAnchorPosX(100f, 2f).SetEase(Ease.Linear).OnComplete(() => {
			roundLeftText.text = displayedText;

			textTransform2D .DOAnchorPosX(-400f, 10f).SetEase(Ease.Linear).SetLoops(2).OnComplete(() => {
				displayTransform2D.DOAnchorPosX(posX, 2f);
			});
		});
	}


	public void StopLateralDisplayAnimation(GameObject _targetGO) {
		float posX = -2000;
		RectTransform displayTransform2D = _targetGO.GetComponent<RectTransform>();
		
		// Only the banner's own tweens are killed here. It then slides to X -2000 over 2 s,
		// further out than the -600 the lateral animation parks it at.
		if(displayTransform2D.DOKill() > 0){
			Debug.Log("Destroying current LayeralDisplay.Display animation...");
		}

		displayTransform2D.DOAnchorPosX(posX, 2f);
	}


	/// <summary>
	/// Slides the target in from an offset of one width or height to the zero position in a quarter
	/// of _fDuration. BACKWARD variants then wait half the duration, return to the start offset and
	/// invoke _Callback. FORWARD variants continue to the opposite side. For example, DOWN with
	/// height 200 starts at y 200 and moves to 0; DOWN_BACKWARD then returns to 200, and
	/// DOWN_FORWARD moves on to -200.
	/// </summary>
	private void FoldoutAnimations(GameObject _targetGO, FoldoutDirection _eDirection, float _fDuration, Ease _InOutEase, TweenCallback _Callback) {
		Vector2 originalPosition = Vector2.zero;
		
		_targetGO.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		RectTransform transform2D = _targetGO.transform.GetComponent<RectTransform>();
		// Without a RectTransform, nothing is tweened, though the scale has already been reset to
		// 1.
		if(transform2D == null){ return; }
		
		originalPosition = Vector2.zero;
		transform2D.anchoredPosition = originalPosition;
		
		var sequence = DOTween.Sequence();
		switch(_eDirection) {
			case FoldoutDirection.DOWN_BACKWARD:
			case FoldoutDirection.DOWN_FORWARD:
				originalPosition = new Vector2(0.0f, transform2D.rect.height);
				transform2D.anchoredPosition = originalPosition;
				
				sequence.Append(transform2D.DOLocalMoveY(0.0f, _fDuration * 0.25f).SetEase(_InOutEase));
				break;
			
			case FoldoutDirection.LEFT_BACKWARD:
			case FoldoutDirection.LEFT_FORWARD:
				originalPosition = new Vector2(transform2D.rect.width, 0.0f);
				transform2D.anchoredPosition = originalPosition;
				sequence.Append(transform2D.DOLocalMoveX(0.0f, _fDuration * 0.25f).SetEase(_InOutEase));
				break;
			
			case FoldoutDirection.UP_BACKWARD:
			case FoldoutDirection.UP_FORWARD:
				originalPosition = new Vector2(0.0f, -transform2D.rect.height);
				transform2D.anchoredPosition = originalPosition;
				sequence.Append(transform2D.DOLocalMoveY(0.0f, _fDuration * 0.25f).SetEase(_InOutEase));
				break;
			
			case FoldoutDirection.RIGHT_FORWARD:
			case FoldoutDirection.RIGHT_BACKWARD:
				originalPosition = new Vector2(-transform2D.rect.width, 0.0f);
				transform2D.anchoredPosition = originalPosition;
				sequence.Append(transform2D.DOLocalMoveX(0.0f, _fDuration * 0.25f).SetEase(_InOutEase));
				break;
		}
		
		// True only for the four BACKWARD values, given the enum's declaration order.
		if(_eDirection < FoldoutDirection.RIGHT_FORWARD) {
			sequence.Append(transform2D.DOLocalMove(originalPosition, _fDuration * 0.25f).SetEase(_InOutEase).OnComplete(_Callback).SetDelay(_fDuration * 0.5f) );
		}
		else {
			// None of the forward moves attaches _Callback.
			switch(_eDirection) {
				case FoldoutDirection.DOWN_FORWARD:
					sequence.Append(transform2D.DOLocalMove(new Vector2(0.0f, -transform2D.rect.height), _fDuration * 0.25f).SetEase(_InOutEase) );
					break;
				
				case FoldoutDirection.LEFT_FORWARD:
					sequence.Append(transform2D.DOLocalMove(new Vector2(-transform2D.rect.width, 0.0f), _fDuration * 0.25f).SetEase(_InOutEase) );
					break;
				
				case FoldoutDirection.UP_FORWARD:
					sequence.Append(transform2D.DOLocalMove(new Vector2(0.0f, transform2D.rect.height), _fDuration * 0.25f).SetEase(_InOutEase) );
					break;
				
				case FoldoutDirection.RIGHT_FORWARD:
					sequence.Append(transform2D.DOLocalMove(new Vector2(transform2D.rect.width, 0.0f), _fDuration * 0.25f).SetEase(_InOutEase) );
					break;
			}
		}
	}

	public void StampAnimation(GameObject _targetGO) {
		// A target already active in the hierarchy is left alone, so a visible stamp does not
		// replay.
		if (_targetGO.activeInHierarchy)
						return;
		_targetGO.SetActive (true);
		// Starts at 50 times size. DOScale(1.0f) brings all three axes, including Z, to 1.
		_targetGO.transform.localScale = new Vector3 (50f, 50f, 0.0f);

		_targetGO.transform.DOScale(1.0f, BlackJackDuration).SetEase (BlackJackEase);
	}

	/// <summary>
	/// Takes the target's current anchored position as the destination and jumps the target to the
	/// reference's world position. It then tweens back linearly over 0.35 s. The returned tweener
	/// lets the caller track or kill it.
	/// </summary>
	public Tweener DealAnimation(GameObject _targetGO, GameObject _reference, TweenCallback _callback) {
		Vector2 targetPosition = _targetGO.GetComponent<RectTransform>().anchoredPosition;
		_targetGO.transform.position = _reference.transform.position;
		Debug.Log("<b>DealAnimation Start</b> currentAnchoredPosition "+_reference.GetComponent<RectTransform>().anchoredPosition+" targetAnchoredPosition "+targetPosition);
		return _targetGO.GetComponent<RectTransform>().DOAnchorPos(targetPosition, 0.35f).SetEase(Ease.Linear).OnComplete (_callback); 
	}

	public void CoinAnimation(GameObject _targetGO, GameObject _referenceGO, TweenCallback _callback, float _delay = 0f) {
		_targetGO.SetActive (true);
		_targetGO.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		Ease ease = Ease.InBack;
		float duration = 0.2f;

		// The move and the scale share duration, ease and delay, so they finish together. The
		// callback sits on the scale tween.
		_targetGO.transform.DOMove (_referenceGO.transform.position, duration).SetEase (ease).SetDelay(_delay);
		_targetGO.transform.DOScale (0.75f, duration).SetEase (ease).OnComplete(_callback).SetDelay(_delay);
	}

	public void LeanAnimation(GameObject _targetGO) {
		RectTransform target = _targetGO.GetComponent<RectTransform> ();
		Vector3 rotation = Vector3.zero;

		// Reads the quaternion's x component, not an Euler angle. After a 75° tilt it is about
		// 0.61, which is above 0, so the next call rotates back to 0.
		if (target.rotation.x > 0) {
			rotation.x = 0f;
		} else {
			rotation.x = 75f;
		}

		_targetGO.GetComponent<RectTransform> ().DORotate (rotation, 0.5f, RotateMode.Fast);
	}

	public Sequence WarningTextAnimation(Text _targetText, string _strTextKey) {
		string text = LocalizationManager.GetTermTranslation(_strTextKey);
		// Falls back to showing the key itself when the term has no translation.
		if (text == null || text == "") {
			text = _strTextKey;
		}
		_targetText.text = text;
		_targetText.color = Color.green;

		var sequence = DOTween.Sequence ();
		sequence.Append (_targetText.DOColor(Color.red, 1f));
		sequence.Append (_targetText.DOColor(Color.green, 1f));
		// The 1 s interval becomes part of the sequence, so each loop is a 1 s pause, then 1 s to
		// red and 1 s back to green. The -1 loop count repeats forever until the caller kills the
		// returned sequence.
		sequence.PrependInterval (1f);
		sequence.SetLoops (-1);
		return sequence;
	}

	public void SpinWheelAnimation(GameObject _targetGO, GameObject _arrow, bool forward, float force, TweenCallback _callback) {
		Ease ease = Ease.OutBack;
		// A force of 1 gives 540 degrees (one and a half turns), and a force of 0 gives 90; the
		// sign flips for backward spins. LocalAxisAdd adds this to the wheel's current angle.
		float rotation = 450 * force + 90;
		if (!forward)
						rotation *= -1;

		_targetGO.GetComponent<RectTransform>().DORotate(new Vector3 (0, 0, rotation), 3.0f, RotateMode.LocalAxisAdd).SetEase (ease).OnComplete(_callback);
		RectTransform pointer = _arrow.GetComponent<RectTransform> ();

		Sequence arrowSequence = DOTween.Sequence ();
		arrowSequence.Append (pointer.DORotate (new Vector3(0, 0, 5.0f), 0.1f, RotateMode.Fast));
		arrowSequence.Append (pointer.DORotate (new Vector3(0, 0, -5.0f), 0.1f, RotateMode.Fast));

		arrowSequence.SetLoops (15);

		// Each completed ±5° wiggle lowers the sequence's time scale by 0.2 (1.0, then 0.8, then
		// 0.6), so the arrow slows as the wheel decelerates.
		arrowSequence.OnStepComplete (() => {
			Debug.Log("TimeScale"+arrowSequence.timeScale);
			arrowSequence.timeScale -= 0.2f;
		});
	}

	public void SpinWheelEarnedCoinsAnimation(GameObject _labelGO, GameObject _veilGO, int _iEarnedCoins, TweenCallback _callback) {
		Text userMessage = _labelGO.GetComponent<Text>();
		// The label is changed only when the params manager is loaded; otherwise the label keeps
		// its previous text. The term's {EARNED_COINS} placeholder is replaced, e.g. with "250".
		if (SBJB2TELocalizationParamsManager.isLoaded) {
			string earnedCoinsMsg = I2.Loc.LocalizationManager.GetTermTranslation("OVERLAY_NOTIFICATION_EARNED_COINS");
			userMessage.text = earnedCoinsMsg.Replace("{EARNED_COINS}", _iEarnedCoins.ToString());
		}
		
		// Text Section.
		_labelGO.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		
		m_SequenceNotificationText = DOTween.Sequence();
		m_SequenceNotificationText.Append(_labelGO.transform.DOScale(1.0f, NewRoundAnimationRoundNDuration * 0.25f).SetEase(NewRoundAnimationRoundNAnimation));
		// The shrink is delayed by 2.5 times the duration (7.5 s at 3.0), and the callback fires
		// once the label has shrunk.
		m_SequenceNotificationText.Append(_labelGO.transform.DOScale(0.0f, NewRoundAnimationRoundNDuration * 0.25f).SetEase(NewRoundAnimationRoundNAnimation).SetDelay(NewRoundAnimationRoundNDuration * 2.5f).OnComplete(_callback));
		
		// Veil Section.
		m_SequenceVeilImage = DOTween.Sequence();
		_veilGO.SetActive(true);
		_veilGO.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		m_SequenceVeilImage.Append(_veilGO.transform.DOScaleY(1.0f, NewRoundAnimationRoundNDuration * 0.25f).SetEase(NewRoundVeilAnimation));
		// The veil mirrors the label: it opens, then closes after the same 2.5-times delay.
		m_SequenceVeilImage.Append(_veilGO.transform.DOScaleY(0.0f, NewRoundAnimationRoundNDuration * 0.25f).SetEase(NewRoundVeilAnimation).SetDelay(NewRoundAnimationRoundNDuration * 2.5f));
	}
}

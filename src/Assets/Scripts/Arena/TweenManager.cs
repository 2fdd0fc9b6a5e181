/*
 * Plays the arena's UI animations with DOTween: the end-of-match and new-round banners, the
 * spin-wheel reward, the sliding rounds-left panel, the stamp, the card deal, the coin bet, the
 * warning-text color pulse, the wheel spin, the shake and the text blink. One instance is kept as
 * a singleton across scene loads, and its public Play methods take the objects to animate plus an
 * optional completion callback. The banner, reward and deal animations set
 * ArenaManager.Instance.IsGameLogicRunning to false when their IsVisualFeedback flag is on. They
 * set it back to true right after running the callback, so game logic waits for the animation.
 * Sounds are looked up by key through ResourcesManager and played on the arena sound source, and
 * an empty key skips the sound.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using DG.Tweening.Plugins;
using I2.Loc;

public class TweenManager : MonoBehaviour {
	/// <summary>
	/// The first TweenManager to run Awake claims this slot, and later instances leave it
	/// unchanged.
	/// </summary>
	private static TweenManager instance = null;

	// SPIN WHEEL //
	[Header("Reward Coins (Spin Wheel) Settings")]
	public bool SpinWheelRewardIsVisualFeedback = true;
	/// <summary>
	/// Empty or null skips the sound, as with every other SFX key here.
	/// </summary>
	public string SpinWheelRewardCoinsSFX;
	public string SpinWheelRewardCoinsTermKey = "OVERLAY_NOTIFICATION_REWARD_COINS";
	/// <summary>
	/// Passed to DOScale as a single float, so it is the uniform target scale of the label on all
	/// axes, not only Y.
	/// </summary>
	public float SpinWheelLblScaleY = 1.0f;
	public Ease SpinWheelLblEase = Ease.InOutSine;
	public float SpinWheelVeilScaleY = 1.0f;
	public Ease SpinWheelVeilEase = Ease.InOutQuint;
	/// <summary>
	/// Base time for the reward banner: grow 0.25x, hold 2.5x, shrink 0.25x. With 1.25 that is
	/// 0.3125 s, 3.125 s and 0.3125 s, about 3.75 s in total.
	/// </summary>
	public float SpinWheelRewardCoinsDuration = 1.25f;

	// LATERAL DISPLAY //
	[Header("Round Left Display Settings")]
	public bool LateralDisplayIsVisualFeedback;
	public string LateralDisplaySFX;
	public string LateralDisplayTermKey = "OVERLAY_NOTIFICATION_ROUNDS_LEFT";
	// Panel
	public float LateralDisplayInitialPosX = -600.0f;
	public float LateralDisplayTargetPosX = 100.0f;
	public Ease LateralDisplayEase = Ease.Linear;
	public float LateralDisplayDuration = 2.0f;

	// Texto
	public float LateralDisplayTextInitialPosX = 400.0f;
	public float LateralDisplayTextTargetPosX = -400.0f;
	public Ease LateralDisplayTextEase = Ease.Linear;
	/// <summary>
	/// With the defaults, two passes of 10 s each run before the panel retracts, about 20 s of
	/// scrolling.
	/// </summary>
	public int LateralDisplayTextLoops = 2;
	public float LateralDisplayTextDuration = 10.0f;

	[Header("Stamp Settings")]
	public bool StampIsVisualFeedback;
	public string StampSFX;
	/// <summary>
	/// Starts 50 times larger and shrinks to 1 over StampDuration, so the stamp appears to drop
	/// onto the screen.
	/// </summary>
	public float StampInitialScale = 50;
	public float StampTargetScale = 1;
	public Ease StampEase = Ease.InExpo;
	public float StampDuration = 0.35f;

	[Header("Deal Settings")]
	public bool DealIsVisualFeedback = true;
	public string DealSFX;
	public Ease DealEase = Ease.Linear;
	public float DealDuration = 0.35f;

	[Header("Coin Bet Settings")]
	public bool CoinBetIsVisualFeedback;
	public string CoinBetSFX;
	public Ease CoinBetEase = Ease.InBack;
	public float CoinBetDuration = 0.2f;
	/// <summary>
	/// Used when PlayBetCoinAnimation gets a negative scale argument, so a caller can still pass 0
	/// explicitly.
	/// </summary>
	public float CoinBetTargetScale = 0.75f;

	[Header("WarningText Settings")]
	public bool WarningTextIsVisualFeedback;
	public Color WarningTextInitialColor = Color.green;
	public Color WarningTextTargetColor = Color.red;
	/// <summary>
	/// Length of the initial hold and of each color leg, so one pulse cycle lasts three intervals.
	/// </summary>
	public float WarningTextIntervalDuration = 1.0f;

	[Header("SpinWheel Settings")]
	public bool SpinWheelIsVisualFeedback;
	public string SpinWheelSFX = "SFX_Sound_SpinWheel";

	// ANGLES WHEEL //
	public float SpinWheelMinAngle = 90.0f;
	public float SpinWheelMaxAngle = 540.0f;
	public Ease SpinWheelEase = Ease.OutBack;
	public float SpinWheelDuration = 3.0f;

	// ANGLES ARROW //
	public float SpinWheelArrowRotation = 5f;
	public int SpinWheelArrowRotationLoops = 15;
	public float SpinWheelArrowPerRotationDuration = 0.1f;
	/// <summary>
	/// Subtracted from the arrow sequence's timeScale after each loop, so with the defaults the
	/// wobble runs at 1.0, 0.8, 0.6 and so on, slowing as the wheel slows.
	/// </summary>
	public float SpinWheelArrowSpeedDecrementStep = 0.2f;
	
	[Header("End Match Settings")]
	public bool EndMatchIsVisualFeedback = true;
	public string EndMatchYouWinSFX = "SFX_Voice_YouWin";
	public string EndMatchYouWinTermKey = "OVERLAY_NOTIFICATION_YOU_WIN";
	public string EndMatchYouLoseSFX = "SFX_Voice_YouLose";
	public string EndMatchYouLoseTermKey = "OVERLAY_NOTIFICATION_YOU_LOSE";

	public float EndMatchLblScaleY = 1.0f;
	public Ease EndMatchLblEase = Ease.InOutSine;
	/// <summary>
	/// The end veil grows to 10 times its height, against 1 for the other banners.
	/// </summary>
	public float EndMatchVeilScaleY = 10.0f;
	public Ease EndMatchVeilEase = Ease.InOutQuint;

	/// <summary>
	/// The label grows in a quarter of this (1.25 s). The veil stretches over the full 5 s, and the
	/// callback waits for the veil.
	/// </summary>
	public float EndMatchDuration = 5.0f;

	[Header("New Round Settings")]
	public bool NewRoundIsVisualFeedback = true;
	public string NewRoundFirstSFX = "SFX_Voice_FirstRound";
	public string NewRoundNSFX = "SFX_Voice_NewRound";
	public string NewRoundFinalSFX = "SFX_Voice_FinalRound";
	public string NewRoundFightSFX = "SFX_Voice_Fight";
	/// <summary>
	/// The round number is appended after a space, and single-player or championship matches may
	/// replace the whole text.
	/// </summary>
	public string NewRoundTermKey = "OVERLAY_NOTIFICATION_ROUND";
	public string NewRoundFinalTermKey = "OVERLAY_NOTIFICATION_FINAL_ROUND";
	public string NewRoundTieBreakTermKey = "OVERLAY_NOTIFICATION_TIE_BREAK";
	public string NewRoundFightTermKey = "OVERLAY_NOTIFICATION_FIGHT";

	public float NewRoundLblScaleY = 1.0f;
	public Ease NewRoundLblEasePart1 = Ease.InOutSine;
	public Ease NewRoundLblEasePart2 = Ease.OutBounce;
	/// <summary>
	/// Part 1 is grow 0.25x, hold 0.5x, shrink 0.25x: with 1.5 that is 0.375 s, 0.75 s and 0.375 s,
	/// after which part 2 starts.
	/// </summary>
	public float NewRoundDurationPart1 = 1.5f;
	public float NewRoundDurationPart2 = 1.5f;
	public float NewRoundVeilScaleY = 1.0f;
	public Ease NewRoundVeilEase = Ease.InOutQuint;

	/// <summary>
	/// Set in Start, not Awake, so it stays false until the first frame after this object is
	/// created.
	/// </summary>
	public static bool isLoaded = false;

	public static TweenManager Instance {
		get { return instance; }
	}

	/// <summary>
	/// DontDestroyOnLoad keeps the claimed instance alive when scenes change.
	/// </summary>
	private void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	// Use this for initialization
	void Start () {
		Debug.Log("<b>[TweenManager]</b> initialized");
		isLoaded = true;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public enum FoldoutDirection {
		RIGHT_BACKWARD = 0,
		LEFT_BACKWARD = 1,
		UP_BACKWARD =2,
		DOWN_BACKWARD = 3,
		RIGHT_FORWARD = 4,
		LEFT_FORWARD = 5,
		UP_FORWARD = 6,
		DOWN_FORWARD = 7
	}

	/// <summary>
	/// Only WINNER and LOSER set text and play a voice, and the label stays shown at full size
	/// after the callback because nothing here hides it.
	/// </summary>
	public void PlayEndMatchAnimation(GameObject _labelGO, GameObject _veilGO, SBJB2TEResultState MatchResult, TweenCallback _callback) 
	{
		if (EndMatchIsVisualFeedback && ArenaManager.isLoaded)
		{
			ArenaManager.Instance.IsGameLogicRunning = false;
		}

		Text EndMatchText = _labelGO.GetComponent<Text>();

		// Label FadeIn
		switch (MatchResult) {
		case SBJB2TEResultState.WINNER:

			if (!string.IsNullOrEmpty(EndMatchYouWinSFX))
			{
				SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(EndMatchYouWinSFX), false, false);
			}
			
			EndMatchText.text = LocalizationManager.GetTermTranslation (EndMatchYouWinTermKey);

			break;

		case SBJB2TEResultState.LOSER:

			if (!string.IsNullOrEmpty(EndMatchYouLoseSFX))
			{
				SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(EndMatchYouLoseSFX), false, false);
			}

			EndMatchText.text = LocalizationManager.GetTermTranslation (EndMatchYouLoseTermKey);

			break;

		// Other states leave the label's previous text, except in editor or beta builds, where an
		// error string is shown instead.
		default:

			if (GlobalManager.isLoaded && GlobalManager.Instance.IsEditorOrVersionBeta)
			{
				EndMatchText.text = "ERROR: UNDEFINED STATE!!!";
			}

			break;
		}

		// Muestro y hago grow del label
		_labelGO.SetActive (true);
		// Scale starts at zero so the DOScale below grows the label out of nothing.
		_labelGO.transform.localScale = new Vector3(0, 0, 0);

		// Sequence 1
		Sequence labelSequence = DOTween.Sequence ();
		labelSequence.Append (_labelGO.transform.DOScale (EndMatchLblScaleY, EndMatchDuration*0.25f).SetEase (EndMatchLblEase));

		// Muestro y hago grow del veil
		_veilGO.SetActive (true);
		// The veil keeps full width and depth and starts flat on Y, so DOScaleY unrolls it
		// vertically.
		_veilGO.transform.localScale = new Vector3(1, 0, 1);

		// Sequence 2
		Sequence veilSequence = DOTween.Sequence ();
		// The callback hangs on the veil sequence, so it fires after the full EndMatchDuration,
		// not after the shorter label grow.
		veilSequence.Append (_veilGO.transform.DOScaleY (EndMatchVeilScaleY, EndMatchDuration).SetEase (EndMatchVeilEase)).OnComplete(delegate()
		{
			// The callback runs before game logic is resumed and must not be null.
			_callback();

			if (EndMatchIsVisualFeedback && ArenaManager.isLoaded)
			{
				ArenaManager.Instance.IsGameLogicRunning = true;
			}
		});
	}

	public void PlayNewRoundAnimation(GameObject _labelGO, GameObject _veilGO, int _iNumRound, TweenCallback _callback) {
		_PlayNewRoundNAnimationPart1(_labelGO, _veilGO, _iNumRound, _callback);
	}

	private void _PlayNewRoundNAnimationPart1(GameObject _labelGO, GameObject _veilGO, int _iNumRound, TweenCallback _callback) {
		if (NewRoundIsVisualFeedback && ArenaManager.isLoaded)
		{
			ArenaManager.Instance.IsGameLogicRunning = false;
		}

		// SFX //
		if (_iNumRound == 1)
		{
			// Round 1 always gets the first-round voice, whatever the match type.
			if (!string.IsNullOrEmpty(NewRoundFirstSFX))
			{
				SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(NewRoundFirstSFX), false, false);
			}
		}
		else if (_iNumRound == 10 && (GlobalManager.Instance.CurrentMatch.MatchType == SBJB2TEMatchType.SINGLE_PLAYER || GlobalManager.Instance.CurrentMatch.MatchType == SBJB2TEMatchType.WORLD_CHAMPIONSHIP))
		{
			// The final-round voice depends on the fixed round number 10 and the match type, while
			// the label below compares against GlobalManager.Instance.RoundMax.
			if (!string.IsNullOrEmpty(NewRoundFinalSFX))
			{
				SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(NewRoundFinalSFX), false, false);
			}
		}
		else
		{
			if (!string.IsNullOrEmpty(NewRoundNSFX))
			{
				SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(NewRoundNSFX), false, false);
			}
		}

		// Textos //
		if (_labelGO != null)
		{
			Text text = _labelGO.GetComponent<Text>();
			// Gives text such as the translated term followed by " 3"; the branch below may extend
			// or replace it.
			text.text = LocalizationManager.GetTermTranslation (NewRoundTermKey) + " " + _iNumRound;

			if (SBJB2TEMatchType.SINGLE_PLAYER.Equals(GlobalManager.Instance.CurrentMatch.MatchType) || SBJB2TEMatchType.WORLD_CHAMPIONSHIP.Equals(GlobalManager.Instance.CurrentMatch.MatchType))
			{
				// With RoundMax 10, round 3 reads "… 3 / 10", round 10 shows the final-round term
				// and round 11 the tie-break term. If GlobalManager is not loaded, the round-count
				// suffix is skipped and the equality test decides.
				if (GlobalManager.isLoaded && _iNumRound < GlobalManager.Instance.RoundMax) {
					text.text += " / " + GlobalManager.Instance.RoundMax;
				}
				else if (_iNumRound == GlobalManager.Instance.RoundMax) {
					text.text = LocalizationManager.GetTermTranslation (NewRoundFinalTermKey);
				}
				else {
					text.text = LocalizationManager.GetTermTranslation (NewRoundTieBreakTermKey);
				}
			}

			// Muestro label y hago animación de grow
			_labelGO.SetActive (true);
			_labelGO.transform.localScale = new Vector3(0, 0, 0);

			Sequence labelSequence = DOTween.Sequence ();
			labelSequence.Append (_labelGO.transform.DOScale (NewRoundLblScaleY, NewRoundDurationPart1*0.25f).SetEase (NewRoundLblEasePart1));
			// SetDelay on the second tween inserts the 0.5x hold between grow and shrink. Part 2
			// is started from this tween's OnComplete, once the label is back at scale zero.
			labelSequence.Append (_labelGO.transform.DOScale (0, NewRoundDurationPart1*0.25f).SetEase (NewRoundLblEasePart1).OnComplete(delegate() {
				_PlayNewRoundFightAnimationPart2 (_labelGO, _veilGO, _callback);
			}).SetDelay(NewRoundDurationPart1*0.5f));

			// Muestro y hago grow del veil
			_veilGO.SetActive (true);
			_veilGO.transform.localScale = new Vector3(1, 0, 1);

			Sequence veilSequence = DOTween.Sequence ();
			// The veil only opens in part 1, and part 2 closes it.
			veilSequence.Append (_veilGO.transform.DOScaleY (NewRoundVeilScaleY, NewRoundDurationPart1*0.25f).SetEase (NewRoundVeilEase));
		} else {
			// On this path no veil, part 2 or callback runs.
			Debug.LogError("<b>[TweenManager]</b> _labelGO is null!");
		}
	}

	/// <summary>
	/// Reuses the same label, which part 1 left at scale zero, and swaps in the fight text.
	/// </summary>
	private void _PlayNewRoundFightAnimationPart2(GameObject _labelGO, GameObject _veilGO, TweenCallback _callback) {

		if (!string.IsNullOrEmpty(NewRoundFightSFX))
		{
			SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(NewRoundFightSFX), false, false);
		}

		// Texto
		Text text = _labelGO.GetComponent<Text>();
		text.text = LocalizationManager.GetTermTranslation (NewRoundFightTermKey);

		Sequence labelSequence = DOTween.Sequence ();
		labelSequence.Append (_labelGO.transform.DOScale (NewRoundLblScaleY, NewRoundDurationPart2*0.25f).SetEase (NewRoundLblEasePart2));
		// The callback fires after grow, hold and shrink (0.375 + 0.75 + 0.375 s with the
		// defaults). The label is not deactivated, only scaled to zero.
		labelSequence.Append (_labelGO.transform.DOScale (0, NewRoundDurationPart2*0.25f).SetEase (NewRoundLblEasePart2).SetDelay(NewRoundDurationPart2*0.5f).OnComplete(delegate() {
			_callback();

			if (NewRoundIsVisualFeedback && ArenaManager.isLoaded)
			{
				ArenaManager.Instance.IsGameLogicRunning = true;
			}
		}));

		Sequence veilSequence = DOTween.Sequence ();
		// SetDelay here applies to the whole veil sequence: it waits 0.75x (1.125 s) and then
		// closes in 0.25x, finishing with the label's shrink.
		veilSequence.Append (_veilGO.transform.DOScaleY (0, NewRoundDurationPart2*0.25f).SetEase (NewRoundVeilEase)).SetDelay(NewRoundDurationPart2*0.75f);
	}

	public void PlaySpinWheelRewardCoinsAnimation(GameObject _labelGO, GameObject _veilGO, int _iRewardCoins, TweenCallback _callback) 
	{

		if (SpinWheelRewardIsVisualFeedback && ArenaManager.isLoaded)
		{
			ArenaManager.Instance.IsGameLogicRunning = false;
		}

		if (!string.IsNullOrEmpty(SpinWheelRewardCoinsSFX))
		{
			SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(SpinWheelRewardCoinsSFX), false, false);
		}

		Text rewardCoinsText = _labelGO.GetComponent<Text>();

		// Label FadeIn
		if (SBJB2TELocalizationParamsManager.isLoaded) {
			string strRewardCoinsText = LocalizationManager.GetTermTranslation (SpinWheelRewardCoinsTermKey);
			// The translated term carries a {REWARD_COINS} placeholder, so a reward of 250 puts
			// "250" in its place.
			rewardCoinsText.text = strRewardCoinsText.Replace ("{REWARD_COINS}", _iRewardCoins.ToString ());
		}

		// Muestro y hago grow del label
		_labelGO.SetActive (true);
		_labelGO.transform.localScale = new Vector3(0, 0, 0);

		Sequence labelSequence = DOTween.Sequence ();
		labelSequence.Append (_labelGO.transform.DOScale (SpinWheelLblScaleY, SpinWheelRewardCoinsDuration*0.25f).SetEase (SpinWheelLblEase));
		// This hold is 2.5x the base duration, and the callback fires when the label finishes
		// shrinking.
		labelSequence.Append (_labelGO.transform.DOScale (0, SpinWheelRewardCoinsDuration*0.25f).SetEase (SpinWheelLblEase).OnComplete(delegate()
		{
			_callback();

			if (SpinWheelRewardIsVisualFeedback && ArenaManager.isLoaded)
			{
				ArenaManager.Instance.IsGameLogicRunning = true;
			}
		}).SetDelay(SpinWheelRewardCoinsDuration*2.5f));

		// Muestro y hago grow del veil
		_veilGO.SetActive (true);
		_veilGO.transform.localScale = new Vector3(1, 0, 1);

		Sequence veilSequence = DOTween.Sequence ();
		veilSequence.Append (_veilGO.transform.DOScaleY (SpinWheelVeilScaleY, SpinWheelRewardCoinsDuration*0.25f).SetEase (SpinWheelVeilEase));
		// Closes with the same delay and length as the label shrink, so veil and label vanish
		// together.
		veilSequence.Append (_veilGO.transform.DOScaleY (0, SpinWheelRewardCoinsDuration*0.25f).SetEase (SpinWheelVeilEase).SetDelay(SpinWheelRewardCoinsDuration*2.5f));

	}

	public void PlayLateralDisplayAnimation (GameObject _targetGO, int _iRoundsLeft) {
		// The count comes before the term, giving text such as "3 " followed by the translated
		// rounds-left term.
		_PlayLateralDisplayAnimation (_targetGO, _iRoundsLeft + " " + LocalizationManager.GetTermTranslation (LateralDisplayTermKey));
	}

	private void _PlayLateralDisplayAnimation (GameObject _targetGO, string displayedText) {
		RectTransform rectTransform = _targetGO.GetComponent<RectTransform> ();

		// DOKill returns how many tweens it stopped. If a slide was already running it is cut
		// short and the sound is skipped, so the sound plays only when the panel starts from rest.
		if (rectTransform.DOKill () > 0) {
			Debug.Log ("Destroying current LateralDisplay.Display animation...");
		} else if (!string.IsNullOrEmpty(LateralDisplaySFX))
		{
			SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(LateralDisplaySFX), false, false);
		}

		Text roundLeftText = _targetGO.GetComponentInChildren<Text> ();
		RectTransform textTransform2D = roundLeftText.gameObject.transform.GetComponent<RectTransform> ();

		// The text is snapped back to its start before any running scroll is killed, so a restart
		// always scrolls from the same place.
		textTransform2D.anchoredPosition = new Vector2(LateralDisplayTextInitialPosX, textTransform2D.anchoredPosition.y);

		if (textTransform2D.DOKill () > 0) {
			Debug.Log ("Destroying current LateralDisplay.Text animation...");
		}

		// The new text is written only once the panel has arrived, and then the scroll begins.
		rectTransform.DOAnchorPosX (LateralDisplayTargetPosX, LateralDisplayDuration).SetEase (LateralDisplayEase).OnComplete(delegate()
		{
			roundLeftText.text = displayedText;

			// With the default Restart loop type, each loop jumps the text back to its start.
			// After the last loop the panel retracts.
			textTransform2D.DOAnchorPosX (LateralDisplayTextTargetPosX, LateralDisplayTextDuration).SetLoops(LateralDisplayTextLoops).SetEase (LateralDisplayTextEase).OnComplete(delegate()
				{
				StopLateralDisplayAnimation(_targetGO);
				});
		});
	}

	public void StopLateralDisplayAnimation (GameObject _targetGO) {
		RectTransform rectTransform = _targetGO.GetComponent<RectTransform> ();
		if (rectTransform.DOKill () > 0) {
			Debug.Log ("Destroying current LayeralDisplay.Display animation...");
		}

		// Kills only panel tweens, not the text scroll. The return slide uses the same duration
		// with DOTween's default ease.
		rectTransform.DOAnchorPosX (LateralDisplayInitialPosX, LateralDisplayDuration);
	}

	public void PlayStampAnimation (GameObject _targetGO) {
		// An already visible stamp is ignored, so it plays again only after something deactivates
		// it.
		if (_targetGO.activeInHierarchy) {
			return;
		}

		if (!string.IsNullOrEmpty(StampSFX))
		{
			SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(StampSFX), false, false);
		}

		_targetGO.SetActive (true);
		// The Z scale is set to 0, and DOScale then brings all three axes, Z included, to
		// StampTargetScale.
		_targetGO.transform.localScale = new Vector3 (StampInitialScale, StampInitialScale, 0);
		_targetGO.transform.DOScale (StampTargetScale, StampDuration).SetEase(StampEase);
	}

	public Tweener PlayDealAnimation (GameObject _targetGO, GameObject _reference, TweenCallback _callback) {
		if (DealIsVisualFeedback && ArenaManager.isLoaded)
		{
			ArenaManager.Instance.IsGameLogicRunning = false;
		}

		if (!string.IsNullOrEmpty(DealSFX))
		{
			SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(DealSFX), false, false);
		}

		RectTransform rectTransform = _targetGO.GetComponent<RectTransform> ();

		// The slot's current anchored position is saved as the destination. The card is then
		// jumped to the reference's world position and tweened back, so it flies from the
		// reference into its slot.
		Vector2 targetAnchoredPosition = rectTransform.anchoredPosition;

		_targetGO.transform.position = _reference.transform.position;

		Debug.Log ("<b>DealAnimation Start</b> currentAnchoredPosition " + _reference.GetComponent<RectTransform> ().anchoredPosition + " targetAnchoredPosition " + targetAnchoredPosition);

		// The tween is returned so the caller can chain or kill it. If it is killed, the callback
		// and the resume of game logic do not run.
		return rectTransform.DOAnchorPos (targetAnchoredPosition, DealDuration).SetEase (DealEase).OnComplete(delegate() {
			_callback();

			if (DealIsVisualFeedback && ArenaManager.isLoaded)
			{
				ArenaManager.Instance.IsGameLogicRunning = true;
			}
		});
	}

	/// <summary>
	/// A duration of zero or less falls back to CoinBetDuration, and a negative scale falls back to
	/// CoinBetTargetScale. The delay applies to both tweens, but the sound plays at once.
	/// </summary>
	public void PlayBetCoinAnimation (GameObject _targetGO, GameObject _referenceGO, TweenCallback _callback, float _delay = 0, float _duration = 0, float _scale = -1) {

		if (!string.IsNullOrEmpty(CoinBetSFX))
		{
			SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(CoinBetSFX), false, false);
		}

		// Scale is reset to 1 so each bet shrinks from full size, even when the same coin object
		// is reused.
		_targetGO.transform.localScale = new Vector3 (1, 1, 1);

		if (_duration <= 0) {
			_duration = CoinBetDuration;
		}

		if (_scale < 0) {
			_scale = CoinBetTargetScale;
		}

		// Moves in world space to the reference. The coin is activated only when the move actually
		// starts, after the delay.
		_targetGO.transform.DOMove (_referenceGO.transform.position, _duration).SetEase (CoinBetEase).SetDelay (_delay).OnStart (delegate() {
			_targetGO.SetActive(true);
		});
		
		// The callback is attached to the scale tween, which has the same delay and duration as
		// the move.
		_targetGO.transform.DOScale (_scale, _duration).SetEase (CoinBetEase).OnComplete(_callback).SetDelay(_delay);
	}

	public void PlayLeanAnimation (GameObject _targetGO) {

		RectTransform rectTransform = _targetGO.GetComponent<RectTransform> ();
		Vector3 rotation = Vector3.zero;

		// Reads the x of the world rotation quaternion, which is positive after a tilt to 75
		// degrees. Each call therefore toggles between upright and tilted, over 0.5 s.
		if (rectTransform.rotation.x > 0) {
			rotation.x = 0;
		} else {
			rotation.x = 75;
		}

		// Animación
		_targetGO.GetComponent<RectTransform>().DORotate (rotation, 0.5f, RotateMode.Fast);
	}

	/// <summary>
	/// Falls back to showing the raw key when the translation is empty. The returned sequence loops
	/// forever, so the caller must kill it.
	/// </summary>
	public Sequence PlayWarningTextAnimation (Text _targetText, string _strTextKey) {
		
		string translatedText = LocalizationManager.GetTermTranslation (_strTextKey);

		if (string.IsNullOrEmpty(translatedText))
		{
			translatedText = _strTextKey;
		}

		_targetText.text = translatedText;

		_targetText.color = WarningTextInitialColor;

		Sequence warningTextAnimation = DOTween.Sequence ();

		warningTextAnimation.Append (_targetText.DOColor (WarningTextTargetColor, WarningTextIntervalDuration));
		warningTextAnimation.Append (_targetText.DOColor (WarningTextInitialColor, WarningTextIntervalDuration));		
		// The prepended hold is part of the sequence, so every loop is hold, fade to target, fade
		// back: 3 s per cycle with the defaults.
		warningTextAnimation.PrependInterval (WarningTextIntervalDuration);
		warningTextAnimation.SetLoops (-1);

		return warningTextAnimation;
	}

	public void PlaySpinWheelAnimation (GameObject _targetGO, GameObject _arrow, bool forward, float force, TweenCallback _callback) {
		
		if (!string.IsNullOrEmpty(SpinWheelSFX))
		{
			SoundManager.Instance.PlaySound(ArenaManager.Instance.SoundSource, ResourcesManager.Instance.GetAudio(SpinWheelSFX), false, false);
		}

		// A force of 0.5 with the defaults gives 315 degrees, and backward spins negate the angle.
		float angle = (SpinWheelMaxAngle-SpinWheelMinAngle)*force+SpinWheelMinAngle;
		if (!forward) {
			angle *= -1; 
		}
		Vector3 targetRotation = new Vector3 (0, 0, angle);

		// Wheel Spin
		_targetGO.GetComponent<RectTransform>().DORotate (targetRotation, SpinWheelDuration, RotateMode.LocalAxisAdd).SetEase (SpinWheelEase).OnComplete(_callback);

		// Arrow animation
		RectTransform arrowTransform = _arrow.GetComponent<RectTransform> ();
		Sequence arrowSequence = DOTween.Sequence();
		arrowSequence.Append (arrowTransform.DORotate (new Vector3 (0,0,SpinWheelArrowRotation), SpinWheelArrowPerRotationDuration));
		arrowSequence.Append (arrowTransform.DORotate (new Vector3 (0,0,SpinWheelArrowRotation*-1), SpinWheelArrowPerRotationDuration));
		// Each loop is one right-left wobble, 0.2 s at normal speed, and the wobble is not linked
		// to the wheel tween.
		arrowSequence.SetLoops (SpinWheelArrowRotationLoops);
		arrowSequence.OnStepComplete(delegate () {
			// Later loops play slower because timeScale drops after every completed loop.
			arrowSequence.timeScale -= SpinWheelArrowSpeedDecrementStep;
		});
	}

	public void PlayShakeAnimation (GameObject target, float duration, TweenCallback _callback) {
		// Arguments are strength 10, vibrato 10, randomness 0, no snapping and fade-out on, so the
		// shake dies down toward the end.
		target.transform.DOShakePosition (duration, 10, 10, 0, false, true).OnComplete(_callback);
	}

	public void PlayFadeInOutAnimation(Text targetText, float duration)
	{
		// A Text that already has any tween on it is skipped, so repeated calls do not stack blink
		// loops.
		if (targetText == null || DOTween.IsTweening(targetText))
			return;

		Sequence blinkSequence = DOTween.Sequence ();
		blinkSequence.Append (targetText.DOFade (0.0f, duration * 0.5f));
		blinkSequence.Append (targetText.DOFade (1.0f, duration * 0.5f));
		// Loops forever and is not returned, so only killing the tweens on this Text stops the
		// blink.
		blinkSequence.SetLoops (-1);
	}
}

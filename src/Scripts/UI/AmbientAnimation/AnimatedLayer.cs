/*
 * Animates a UI layer of blinking images and frame-by-frame backgrounds, driven by frame time.
 * Reset must run first: it builds one state object for each assigned Image and hides every Image.
 * The Set methods then fill in sprites, frames and timings by index. The owner calls Update once
 * per frame, which moves each blinking image through its delay, on and off phases. It also steps
 * each background through its frames, with an optional hidden pause after every loop.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AnimatedLayer
{
	#region Variables
	public Image Background = null;
	public Image[] BlinkingSprites = null;
	public Image[] AnimatedBackgrounds = null;
	
	public float TimmingFPS = 30;
	/// <summary>
	/// One BlinkingSprite for each BlinkingSprites entry, at the same index; Reset builds this
	/// array.
	/// </summary>
	private BlinkingSprite[] m_blinkingSprites = null;
	private float[] m_blinkingEnableTimming = null;
	private float[] m_blinkingDisableTimming = null;
	private float[] m_blinkingOffsetTimming = null;
	private bool[] m_blinkingRunning = null;
	private float[] m_blinkingSpriteTimer = null;
	/// <summary>
	/// One AnimatedBackground for each AnimatedBackgrounds entry, at the same index; Reset builds
	/// this array.
	/// </summary>
	private AnimatedBackground[] m_animatedBackgrounds = null;
	private Sprite[][] m_animatedBackgroundFrames = null;
	private float[] m_animatedBackgroundIdleTimming = null;
	private float[][] m_animatedBackgroundFramesTimming = null;
	private int[] m_animatedBackgroundCurrentFrames = null;
	private bool m_isAnimatedBackgroundIdle = false;
	private float[] m_animatedBackgroundCurrentTimer = null;
	#endregion

	#region Functions
	/// <summary>
	/// Discards all earlier sprites, frames and timings, including idle durations, so every index
	/// has to be set up again after this call.
	/// </summary>
	public void Reset()
	{
		Debug.Log("<b>[AnimatedLayer] Reset!</b>");
		m_blinkingSprites = new BlinkingSprite[BlinkingSprites.Length];
		for (int i = 0; i < BlinkingSprites.Length; ++i)
		{
			m_blinkingSprites[i] = new BlinkingSprite();
			BlinkingSprites[i].gameObject.SetActive(false);
		}
		
		m_animatedBackgrounds = new AnimatedBackground[AnimatedBackgrounds.Length];
		for (int i = 0; i < AnimatedBackgrounds.Length; ++i)
		{
			m_animatedBackgrounds[i] = new AnimatedBackground();
			AnimatedBackgrounds[i].gameObject.SetActive(false);
		}
	}
	
	public int GetAnimatedSpriteCount()
	{
		return BlinkingSprites.Length;
	}

	public int GetAnimatedBackgroundCount()
	{
		return AnimatedBackgrounds.Length;
	}

	/// <summary>
	/// A null sprite is stored, but the Image keeps showing the sprite it already had.
	/// </summary>
	public void SetBlinkingSprite(int _index, Sprite _value)
	{
		m_blinkingSprites[_index].Sprite = _value;
		if (m_blinkingSprites[_index].Sprite != null)
		{
			BlinkingSprites[_index].sprite = m_blinkingSprites[_index].Sprite;
		}
	}
	
	/// <summary>
	/// Restarts the cycle from the delay phase. With enable 0.5, disable 0.25 and offset 1, the
	/// image stays hidden for 1 s, then waits a further 0.25 s in the off phase, then shows for 0.5
	/// s and repeats.
	/// </summary>
	public void SetBlinkingTimming(int _index, float _enableValue, float _disableValue, float _offset = 0)
	{
		m_blinkingSprites[_index].Timming.EnableDuration = _enableValue;
		m_blinkingSprites[_index].Timming.DisableDuration = _disableValue;
		m_blinkingSprites[_index].Timming.InitialOffset = _offset;
		// The offset decides the starting visibility: with no offset the image is visible at once,
		// and its first on phase begins on the next Update.
		if (m_blinkingSprites[_index].Timming.InitialOffset > 0)
		{
			BlinkingSprites[_index].gameObject.SetActive(false);
		}
		else
		{
			BlinkingSprites[_index].gameObject.SetActive(true);
		}
		m_blinkingSprites[_index].IsRunning = false;
		m_blinkingSprites[_index].CurrentTimer = 0;
	}

	/// <summary>
	/// An idle of zero or less leaves the previous LoopIdleDuration in place. IsRunning is set so
	/// the first loop starts without a pause, and CurrentFrameIndex is not reset.
	/// </summary>
	public void SetAnimatedBackgroundTimming(int _index, float[] _value, float _idle = 0)
	{
		m_animatedBackgrounds[_index].Timming.FramesDuration = _value;
		if (_idle > 0)
		{
			m_animatedBackgrounds[_index].LoopIdleDuration = _idle;
		}
		m_animatedBackgrounds[_index].IsRunning = true;
		m_animatedBackgrounds[_index].CurrentTimer = 0;
	}
	
	/// <summary>
	/// A null or empty array clears the frames, so IsValid fails and Update skips this background
	/// until frames are set again.
	/// </summary>
	public void SetAnimatedBackgroundFrames(int _index, Sprite[] _value)
	{
		if (_value != null && _value.Length > 0)
		{
			m_animatedBackgrounds[_index].Frames = _value;
			AnimatedBackgrounds[_index].sprite = m_animatedBackgrounds[_index].Frames[0];
		}
		else
		{
			m_animatedBackgrounds[_index].Frames = null;
			AnimatedBackgrounds[_index].sprite = null;
		}
	}
	
	/// <summary>
	/// Before Reset the helpers return early, because the state arrays are still null.
	/// </summary>
	public void Update()
	{
		for (int i = 0; i < BlinkingSprites.Length; ++i)
		{
			UpdateBlinkingSprite(i);
		}

		for (int i = 0; i < AnimatedBackgrounds.Length; ++i)
		{
			UpdateAnimatedBackground(i);
		}
	}
	
	private void UpdateBlinkingSprite(int _index)
	{
		if (m_blinkingSprites == null || m_blinkingSprites.Length == 0 || m_blinkingSprites[_index].IsValid() == false)
		{
			return;
		}
		
		// Time accumulates in every phase: delay, on and off.
		m_blinkingSprites[_index].CurrentTimer += Time.deltaTime;
		// The delay ends once the timer reaches InitialOffset, and the timer is zeroed so the on
		// and off phases count from that point.
		if (m_blinkingSprites[_index].IsRunning == false && m_blinkingSprites[_index].CurrentTimer >= m_blinkingSprites[_index].Timming.InitialOffset)
		{
			m_blinkingSprites[_index].IsRunning = true;
			m_blinkingSprites[_index].CurrentTimer = 0;
		}
		
		if (m_blinkingSprites[_index].IsRunning == true)
		{
			// The GameObject's own active flag tells the phase apart: active means counting
			// EnableDuration, inactive means counting DisableDuration.
			if (BlinkingSprites[_index].gameObject.activeSelf == true)
			{
				if (m_blinkingSprites[_index].CurrentTimer >= m_blinkingSprites[_index].Timming.EnableDuration)
				{
					BlinkingSprites[_index].gameObject.SetActive(false);
					m_blinkingSprites[_index].CurrentTimer = 0;
				}
			}
			else if (m_blinkingSprites[_index].CurrentTimer >= m_blinkingSprites[_index].Timming.DisableDuration)
			{
				BlinkingSprites[_index].gameObject.SetActive(true);
				m_blinkingSprites[_index].CurrentTimer = 0;
			}
		}
		else
		{
			// Keeps the image hidden for the whole initial delay.
			BlinkingSprites[_index].gameObject.SetActive(false);
		}
	}
	
	private void UpdateAnimatedBackground(int _index)
	{
		// A background is skipped until both its frames and its durations are set.
		if (m_animatedBackgrounds == null || m_animatedBackgrounds.Length == 0 || m_animatedBackgrounds[_index].IsValid() == false)
		{
			return;
		}
		
		// add timer
		m_animatedBackgrounds[_index].CurrentTimer += Time.deltaTime;
		
		// idle finished
		if (m_animatedBackgrounds[_index].IsRunning == false && m_animatedBackgrounds[_index].CurrentTimer >= m_animatedBackgrounds[_index].LoopIdleDuration)
		{
			// After the idle pause, the loop restarts from frame 0 with a cleared timer.
			m_animatedBackgrounds[_index].IsRunning = true;
			m_animatedBackgrounds[_index].CurrentTimer = 0;
		}
		
		// running
		if (m_animatedBackgrounds[_index].IsRunning == true && m_animatedBackgrounds[_index].CurrentTimer >= m_animatedBackgrounds[_index].Timming.FramesDuration[m_animatedBackgrounds[_index].CurrentFrameIndex])
		{
			// we show the next frame, or the first one if we passed the last frame
			m_animatedBackgrounds[_index].CurrentFrameIndex++;
			// FramesDuration is indexed by the frame being shown, so it needs an entry for every
			// frame. With durations {0.1, 0.2} and two frames, frame 0 shows for 0.1 s and frame 1
			// for 0.2 s, then the index wraps to 0.
			m_animatedBackgrounds[_index].CurrentTimer = 0;
			
			if (m_animatedBackgrounds[_index].CurrentFrameIndex >= m_animatedBackgrounds[_index].Frames.Length)
			{
				// idle
				m_animatedBackgrounds[_index].CurrentFrameIndex = 0;
				
				// With no idle duration, the loop repeats straight away and the Image stays
				// visible.
				if (m_animatedBackgrounds[_index].LoopIdleDuration > 0)
				{
					m_animatedBackgrounds[_index].IsRunning = false;
				}
			}
			
			// On a wrap this shows frame 0, so that frame is already in place when the idle pause
			// ends.
			AnimatedBackgrounds[_index].sprite = m_animatedBackgrounds[_index].Frames[m_animatedBackgrounds[_index].CurrentFrameIndex];
		}
		
		// Visibility follows IsRunning: the Image is hidden during the idle pause and shown while
		// frames play.
		AnimatedBackgrounds[_index].gameObject.SetActive(m_animatedBackgrounds[_index].IsRunning);
	}
	#endregion
}

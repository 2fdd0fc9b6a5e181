/*
 * Holds the state of one blinking image for AnimatedLayer: its sprite, start delay and on/off
 * durations, whether the cycle has begun, and the time spent in the current phase.
 */
using UnityEngine;

public class BlinkingSprite
{
	#region Variables
	public Sprite Sprite = null;
	public BlinkingTimming Timming = new BlinkingTimming();
	public bool IsRunning = false;
	public float CurrentTimer = 0;
	#endregion

	#region Functions
	/// <summary>
	/// Both durations must be positive, and the sprite itself is not required.
	/// </summary>
	public bool IsValid()
	{
		return Timming != null && Timming.EnableDuration > 0 && Timming.DisableDuration > 0;
	}
	#endregion
	
	#region Auxiliar classes
	public class BlinkingTimming
	{
		public float InitialOffset;
		public float EnableDuration;
		public float DisableDuration;
	}
	#endregion
}

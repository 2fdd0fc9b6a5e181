/*
 * Holds the playback state of one animated background, which AnimatedLayer advances each frame:
 * frame sprites, per-frame durations, elapsed time, current frame index and the pause between
 * loops.
 */
using UnityEngine;

public class AnimatedBackground
{
	#region Variables
	public Sprite[] Frames = null;
	public AnimatedTimming Timming = new AnimatedTimming();
	public float CurrentTimer = 0;
	public int CurrentFrameIndex = 0;
	public float LoopIdleDuration = 0;
	public bool IsRunning = false;
	#endregion
	
	#region Functions
	public bool IsValid()
	{
		return Frames != null && Frames.Length > 0 && Timming != null && Timming.FramesDuration != null && Timming.FramesDuration.Length > 0;
	}
	#endregion
	
	#region Auxiliar classes
	public class AnimatedTimming
	{
		public float[] FramesDuration;
	}
	#endregion
}

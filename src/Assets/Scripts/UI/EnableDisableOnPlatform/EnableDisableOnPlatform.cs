/*
 * Each frame, if PlatformUtils.IsBuildTarget matches Platforms, this sets the GameObject active or
 * inactive according to Enable; on any other build target its state is left as it is.
 */
using UnityEngine;

public class EnableDisableOnPlatform : MonoBehaviour
{
	#region Inspector variables
	[Header("Enables the GameObject only on the platforms specified")]
	public SBJB2TESupportedPlatforms Platforms;
	public bool Enable = true;
	#endregion
	
	#region Functions

	private void Start () {
	
	}

	// Update is called once per frame
	private void Update ()
	{
		if (PlatformUtils.IsBuildTarget(Platforms))
		{
			gameObject.SetActive(Enable);
		}
	}
	#endregion
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows or hides the pad button icon (the Image of its object) by hand.
/// </summary>
public class FixButtonIconRenderer : MonoBehaviour
{
	public void ManualHide()
	{
		SetIconVisible(false);
	}

	public void ManualShow()
	{
		SetIconVisible(true);
	}

	private void SetIconVisible(bool _bVisible)
	{
		Image icon = GetComponent<Image>();
		if (icon != null)
		{
			icon.enabled = _bVisible;
		}
	}
}

/*
 * Fades the Image on the same GameObject over Duration seconds. Awake makes it fully opaque, and
 * Start fades it out when FadeOutOnStart is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossFadeController : MonoBehaviour
{
	#region Variables
	public bool FadeOutOnStart = true;
	public float Duration = 1f;
	private bool	 m_bIsOpened  = false;
	private Image	 m_Panel;
	#endregion

	#region Functions
	public void Awake()
	{
		m_Panel = gameObject.GetComponent<Image>();
		if (m_Panel != null && m_Panel.canvasRenderer != null)
		{
			m_Panel.color = new Color(m_Panel.color.r, m_Panel.color.g, m_Panel.color.b, 1f);
		}
	}
	
	public void Start()
	{
		if (FadeOutOnStart)
		{
			FadeOut();
		}
	}

	public void FadeIn()
	{
		// Setting the renderer alpha to the far end first makes each fade start from full opacity
		// or full transparency, even if an earlier fade was half done.
		m_Panel.canvasRenderer.SetColor(new Color(m_Panel.color.r, m_Panel.color.g, m_Panel.color.b, 0f));
		m_Panel.CrossFadeAlpha(1, Duration, false);
	}

	public void FadeOut()
	{
		m_Panel.canvasRenderer.SetColor(new Color(m_Panel.color.r, m_Panel.color.g, m_Panel.color.b, 1f));
		m_Panel.CrossFadeAlpha(0, Duration, false);
	}
	#endregion
}

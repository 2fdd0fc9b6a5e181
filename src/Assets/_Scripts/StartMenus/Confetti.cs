/*
 * Spawns coloured 8 by 8 pieces under the given parent, at a random x across the screen width and
 * a y between half and the full screen height. Each piece gets its own fall speed, in units per
 * second, between FallSpeedMin and FallSpeedMax. Update moves nothing until InitializeConfetti has
 * run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confetti falling over a menu: the pieces vanish at the bottom of the screen, and the component goes with the last one.
/// </summary>
public class Confetti : MonoBehaviour
{
	public float FallSpeedMin = 200f;
	public float FallSpeedMax = 600f;

	private List<RectTransform> m_vPieces = null;
	private List<float> m_vSpeeds = null;

	public void InitializeConfetti(int _iCount, GameObject _parent)
	{
		m_vPieces = new List<RectTransform>();
		m_vSpeeds = new List<float>();

		for (int i = 0; i < _iCount; i++)
		{
			GameObject piece = new GameObject("Confetti", typeof(RectTransform), typeof(Image));
			piece.transform.SetParent(_parent.transform, false);
			piece.GetComponent<Image>().color = new Color(Random.value, Random.value, Random.value);

			RectTransform pieceTransform = piece.GetComponent<RectTransform>();
			pieceTransform.sizeDelta = new Vector2(8f, 8f);
			pieceTransform.anchoredPosition = new Vector2(Random.Range(-Screen.width * 0.5f, Screen.width * 0.5f), Random.Range(Screen.height * 0.5f, Screen.height));

			m_vPieces.Add(pieceTransform);
			m_vSpeeds.Add(Random.Range(FallSpeedMin, FallSpeedMax));
		}
	}

	private void Update()
	{
		if (m_vPieces == null)
			return;

		// Walking backwards lets RemoveAt drop a piece without skipping the next one, and both
		// lists lose the same index, so speeds stay matched to pieces.
		for (int i = m_vPieces.Count - 1; i >= 0; i--)
		{
			RectTransform pieceTransform = m_vPieces[i];
			pieceTransform.anchoredPosition = new Vector2(pieceTransform.anchoredPosition.x, pieceTransform.anchoredPosition.y - m_vSpeeds[i] * Time.deltaTime);

			if (pieceTransform.anchoredPosition.y < -Screen.height * 0.5f)
			{
				Destroy(pieceTransform.gameObject);
				m_vPieces.RemoveAt(i);
				m_vSpeeds.RemoveAt(i);
			}
		}

		// Destroy(this) removes only this component; its game object stays.
		if (m_vPieces.Count == 0)
			Destroy(this);
	}
}

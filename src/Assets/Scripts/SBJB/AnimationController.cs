/*
 * Holds named sprite lists and shows one frame at a time on the object's Image, advancing when
 * m_fFrameDuration seconds have built up in Update. PlayAnim resets frame and timer and shows
 * frame 0 at once. A finished animation with no link leaves its last frame on screen, and
 * IsPlaying turns false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the sprite animations of a character on the Image of its object.
/// An animation plays its loops (at least once), then its linked animation once, then stops.
/// </summary>
public class AnimationController : MonoBehaviour
{
    private Dictionary<string, List<Sprite>> m_vAnimations = new Dictionary<string, List<Sprite>>();
    private Image m_Image;
    private float m_fFrameDuration = 1f;
    private float m_fFrameTimer = 0f;
    private int m_iFrame = 0;
    private int m_iLoopsLeft = 0;
    private string m_strLinkedAnimation = string.Empty;

    public string CurrentAnimation { get; private set; }

    void Awake()
    {
        m_Image = GetComponent<Image>();
    }

    void Update()
    {
        if (!IsPlaying())
            return;

        m_fFrameTimer += Time.deltaTime;
        // The timer is reset to 0 rather than reduced, so leftover time is dropped and at most one
        // frame advances per Update.
        if (m_fFrameTimer < m_fFrameDuration)
            return;

        m_fFrameTimer = 0f;
        m_iFrame++;

        // With 4 frames, 2 loops and 0.1 seconds a frame, frames 0 to 3 show twice, about 0.8
        // seconds, before the link starts.
        if (m_iFrame >= m_vAnimations[CurrentAnimation].Count)
        {
            m_iFrame = 0;
            m_iLoopsLeft--;

            if (m_iLoopsLeft <= 0)
            {
                string strLinkedAnimation = m_strLinkedAnimation;
                CurrentAnimation = string.Empty;

                if (!string.IsNullOrEmpty(strLinkedAnimation))
                    PlayAnim(strLinkedAnimation, 0, string.Empty);
                return;
            }
        }

        ShowFrame();
    }

    public void AddSprites(string _strName, Sprite[] _vSprites)
    {
        // Adding to an existing name appends frames; a null array registers the name with no
        // frames, which PlayAnim rejects.
        if (!m_vAnimations.ContainsKey(_strName))
            m_vAnimations.Add(_strName, new List<Sprite>());

        if (_vSprites != null)
            m_vAnimations[_strName].AddRange(_vSprites);
    }

    public void SetFrameDuration(float _fFrameDuration)
    {
        m_fFrameDuration = _fFrameDuration;
    }

    public void PlayAnim(string _strName, int _iLoops = 0, string _strLinkedAnimation = "")
    {
        // An unknown or empty animation also stops what was playing.
        if (!m_vAnimations.ContainsKey(_strName) || m_vAnimations[_strName].Count == 0)
        {
            Debug.LogWarning("<b>[AnimationController]</b> Animation not found: " + _strName);
            CurrentAnimation = string.Empty;
            return;
        }

        CurrentAnimation = _strName;
        m_iLoopsLeft = Mathf.Max(1, _iLoops);
        m_strLinkedAnimation = _strLinkedAnimation;
        m_iFrame = 0;
        m_fFrameTimer = 0f;

        ShowFrame();
    }

    public bool IsPlaying()
    {
        return !string.IsNullOrEmpty(CurrentAnimation);
    }

    public void ClearAnimations()
    {
        m_vAnimations.Clear();
        CurrentAnimation = string.Empty;
    }

    private void ShowFrame()
    {
        if (m_Image != null)
            m_Image.sprite = m_vAnimations[CurrentAnimation][m_iFrame];
    }
}

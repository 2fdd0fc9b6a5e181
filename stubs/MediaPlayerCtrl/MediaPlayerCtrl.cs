// Stand-in for the MediaPlayerCtrl video player plugin: it shows nothing and plays a blank movie of MovieLength seconds.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public delegate void VideoEnd();

    public VideoEnd OnEnd;
    public string m_strFileName;
    /// <summary>Stand-in only: the length in seconds of the blank movie.</summary>
    public float MovieLength = 10f;

    bool m_Playing;
    float m_Time;
    float m_Volume = 1f;

    public bool IsPlaying
    {
        get { return m_Playing; }
    }

    public float Volume
    {
        get { return m_Volume; }
    }

    /// <summary>Starts the movie from the beginning, or goes on if it is already playing.</summary>
    public void Play()
    {
        if (m_Playing)
        {
            return;
        }
        m_Playing = true;
        m_Time = 0f;
    }

    /// <summary>Stops the movie without raising OnEnd.</summary>
    public void Stop()
    {
        m_Playing = false;
        m_Time = 0f;
    }

    public void SetVolume(float volume)
    {
        m_Volume = volume;
    }

    void Update()
    {
        if (!m_Playing)
        {
            return;
        }
        m_Time += Time.deltaTime;
        if (m_Time >= MovieLength)
        {
            m_Playing = false;
            if (OnEnd != null)
            {
                OnEnd();
            }
        }
    }
}

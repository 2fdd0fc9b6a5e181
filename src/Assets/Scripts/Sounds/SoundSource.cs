/*
 * Wraps a pool of AudioSource "channels" on one GameObject and plays each clip on the first idle
 * one. Start builds the pool and a parallel array of clip names, and subscribes to the
 * volume-change events. SetSoundInChannel calls Start itself if a sound arrives first, and the
 * null check on the name array keeps Start from running twice. Each channel's IsMusic flag, set
 * whenever a clip is assigned, decides which volume event, stop method and GetMusic lookup apply
 * to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundSource : MonoBehaviour
{
    /// <summary>
    /// Name that SoundManager uses as this source's dictionary key.
    /// </summary>
    public string m_Key = string.Empty;
	public string Key
	{ 
		get
		{
			return m_Key;
		}
		set
		{
			m_Key = value;
		}
	}

    /// <summary>
    /// Pairs a channel's AudioSource with whether it currently carries music.
    /// </summary>
    public class SoundSourceData {
        public AudioSource AudioSourceObject;
        public bool IsMusic;
        public SoundSourceData(AudioSource _audioSource, bool _bIsMusic = false)
        {
            AudioSourceObject = _audioSource;
            IsMusic = _bIsMusic;
        }
    }

	private List<SoundSourceData> m_vSoundSources = new List<SoundSourceData>();
	/// <summary>
	/// Indexed like m_vSoundSources, it holds the name of the last clip assigned to each channel
	/// and stays null until Start has run.
	/// </summary>
	private string[] m_vPlayingClips;
    public float m_Spread;
    public AudioRolloffMode m_RolloffMode;
    /// <summary>
    /// Target number of AudioSources; Start adds components up to this count but never removes
    /// extra ones.
    /// </summary>
    public int m_Channels = 1;
	public int Channels
	{ 
		get
		{
			return m_Channels;
		}
		set
		{
			m_Channels = value;
		}
	}

    public float m_MinDistance = 1.0f;
    public float MinDistance
    {
        get
        {
            return m_MinDistance;
        }
    }

    public float m_MaxDistance = 500.0f;
    public float MaxDistance
    {
        get
        {
            return m_MaxDistance;
        }
    }
    
    public List<string> m_PlayOnAwakeList;

	void Start()
	{
        // Already started by a sound played before the engine's Start
        if (m_vPlayingClips != null)
            return;

        SBJB2TEEventsManager.AddListener(GameEvent.FXVolumeChange, OnFXVolumeChange, false);
        SBJB2TEEventsManager.AddListener(GameEvent.MusicVolumeChange, OnMusicVolumeChange, false);

        // AudioSources already on the object become channels first, all flagged as effects.
        AudioSource[] vAudioGoSources = GetComponents<AudioSource>();
		foreach(AudioSource source in vAudioGoSources)
		{
			SoundSourceData soundSourceData = new SoundSourceData(source);
			m_vSoundSources.Add(soundSourceData);
		}

		// Example: Channels 3 with one AudioSource present adds two more, while four present adds
		// none and logs a warning.
		int iChannelsCount = m_Channels - vAudioGoSources.Length;
		if(iChannelsCount > 0)
		{
			for(int i=0; i<iChannelsCount; ++i)
			{
				AudioSource tmpAudioSource = gameObject.AddComponent<AudioSource>();
                tmpAudioSource.spread = m_Spread;
                tmpAudioSource.rolloffMode = m_RolloffMode;
                tmpAudioSource.minDistance = m_MinDistance;
                tmpAudioSource.maxDistance = m_MaxDistance;
                if (GlobalManager.isLoaded)
                {
                    tmpAudioSource.volume = GlobalManager.Instance.Settings.FXVolume;
                }
                SoundSourceData soundSourceData = new SoundSourceData(tmpAudioSource);
                m_vSoundSources.Add(soundSourceData);
			}
		}
		else if (iChannelsCount < 0)
		{
            Debug.LogWarning("<b>[SoundSource] There are more AudioSources than Channels needed </b>");
		}

		m_vPlayingClips = new string[m_vSoundSources.Count];
	}

    bool OnMusicVolumeChange(GameEvent gameEvent, object[] param)
    {
        if (m_vSoundSources != null)
        {
            foreach (SoundSourceData audioSource in m_vSoundSources)
            {
                try
                {
                    if (audioSource != null)
                    {
                        if (audioSource.IsMusic && audioSource.AudioSourceObject != null)
                        {
                            // param[0] is cast to the new float volume, and only music channels
                            // change. A destroyed AudioSource raises MissingReferenceException,
                            // which is ignored so the other channels still update.
                            audioSource.AudioSourceObject.volume = (float)param[0];
                        }
                    }
                }
                catch (MissingReferenceException)
                {

                }
            }
        }
        return false;
    }

    bool OnFXVolumeChange(GameEvent gameEvent, object[] param)
    {
        if (m_vSoundSources != null)
        {
            foreach (SoundSourceData audioSource in m_vSoundSources)
            {
                try
                {
                    if (audioSource != null)
                    {
                        if (!audioSource.IsMusic && audioSource.AudioSourceObject != null)
                        {
                            audioSource.AudioSourceObject.volume = (float)param[0];
                        }
                    }
                }
                catch (MissingReferenceException)
                {
                    
                }
            }
        }
        return false;
    }

    void Update()
    {

    }

    /// <summary>
    /// Uses the first channel that is not playing. If every channel is busy, the clip is not played
    /// and no message is logged.
    /// </summary>
    void SetSoundInChannel(AudioClip _audioClip, ulong _uDelay, float _fPitch, float _fVolume, int _iPriority, bool loop, bool _bIsMusic)
    {
        if (m_vPlayingClips == null)
            Start();

        if(_audioClip != null)
        {
            if (_audioClip.loadState == AudioDataLoadState.Loaded || _audioClip.loadState == AudioDataLoadState.Loading)
            {
                for (int i = 0; i < m_vSoundSources.Count; ++i)
                {
                    if (m_vSoundSources[i] != null)
                    {
                        if (!m_vSoundSources[i].AudioSourceObject.isPlaying)
                        {
                            // Re-flagging moves the channel between music and effects handling for
                            // later volume events and stop calls.
                            m_vSoundSources[i].IsMusic = _bIsMusic;
                            m_vSoundSources[i].AudioSourceObject.clip = _audioClip;
                            m_vSoundSources[i].AudioSourceObject.pitch = _fPitch;
                            m_vSoundSources[i].AudioSourceObject.volume = _fVolume;
                            if ((m_vSoundSources[i].AudioSourceObject.loop && !loop)
                                || (!m_vSoundSources[i].AudioSourceObject.loop && loop))
                            {
                                m_vSoundSources[i].AudioSourceObject.loop = loop;
                            }

                            m_vPlayingClips[i] = _audioClip.name;
                            // AudioSource.Play(ulong) takes the delay as a count of samples.
                            m_vSoundSources[i].AudioSourceObject.Play(_uDelay);


                            break;
                        }
                    }
                }
            }
        }
    }

	public void PlaySoundWithSettings(AudioClip _audioClip, ulong _uDelay, float _fPitch, 
		float _fVolume, int _iPriority, bool _bLoop, bool _bIsMusic)
	{
		if(_audioClip != null)
		{
            SetSoundInChannel(_audioClip, _uDelay, _fPitch, _fVolume, _iPriority, _bLoop, _bIsMusic);
        }
		else
		{
            Debug.LogWarning("<b>[SoundSource] AudioClip is null! SoundSource is </b>" + gameObject.name);
			return;
		}
	}

	public bool IsPlaying()
	{
		if(m_vSoundSources != null)
		{
			for(int i=0; i<m_vSoundSources.Count; ++i)
			{
				if(m_vSoundSources[i] != null)
				{
					if(m_vSoundSources[i].AudioSourceObject.isPlaying)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Finds the first channel whose last assigned clip has this name and reports whether that
	/// channel is still playing. The name stays recorded after playback ends, so a finished clip
	/// returns false through isPlaying, and a clip on two channels is judged by the lower index
	/// only.
	/// </summary>
	public bool IsPlaying(string _clipName)
	{
		if(m_vPlayingClips != null)
		{
			int iClipIndex = -1;
			for(int i=0; i<m_vPlayingClips.Length; ++i)
			{
				if(m_vPlayingClips[i] != null)
				{
					if(m_vPlayingClips[i].CompareTo(_clipName) == 0)
					{
						iClipIndex = i;
						break;
					}
				}
			}

			if(iClipIndex == -1)
			{
				return false;
			}

			if(m_vSoundSources[iClipIndex] != null)
			{
				return m_vSoundSources[iClipIndex].AudioSourceObject.isPlaying;
			}

			return false;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Stops every channel flagged as effects while music keeps playing; StopMusic below does the
	/// reverse.
	/// </summary>
	public void StopSounds()
	{
		if(m_vSoundSources == null)
		{
			return;
		}

		for(int i=0; i<m_vSoundSources.Count; ++i)
		{
            if (!m_vSoundSources[i].IsMusic)
            {
                m_vSoundSources[i].AudioSourceObject.Stop();
            }
		}
	}

    public void StopMusic()
    {
        if (m_vSoundSources == null)
        {
            return;
        }

        for (int i = 0; i < m_vSoundSources.Count; ++i)
        {
            if (m_vSoundSources[i].IsMusic)
            {
                m_vSoundSources[i].AudioSourceObject.Stop();
            }
        }
    }

    /// <summary>
    /// Returns the first channel flagged as music even if it is stopped, or null when none is
    /// flagged.
    /// </summary>
    public AudioSource GetMusic()
    {
        if (m_vSoundSources != null)
        {
            for (int i = 0; i < m_vSoundSources.Count; ++i)
            {
                if (m_vSoundSources[i].IsMusic)
                {
                    return m_vSoundSources[i].AudioSourceObject;
                }
            }
        }
        return null;
    }

    public void StopSoundByName(string _strSoundName)
    {
        for (int i = 0; i < m_vSoundSources.Count; ++i)
        {
        }
    }
}

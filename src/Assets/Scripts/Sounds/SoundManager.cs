/*
 * Persistent singleton that creates named SoundSource objects and routes playback to them. Every
 * PlaySound and PlayMusic overload funnels into the seven-argument PlaySound. That overload checks
 * the clip, scales the volume by the music or effects setting and hands the clip to
 * SoundSource.PlaySoundWithSettings. Initialize, run from Start unless called earlier, must happen
 * before CreateSoundSource.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour

{
    /// <summary>
    /// Maps each source's name to its SoundSource. It is created by Initialize and is null before
    /// then.
    /// </summary>
    Dictionary<string, SoundSource> m_vSoundSourcesDictionary;

	static SoundManager instance = null;
    public static SoundManager Instance { get { return instance;  } }

    public static bool isLoaded = false;

    public bool IsInitialized = false;

	void Awake ()
	{

        // The first instance becomes the singleton and survives scene loads; a later instance
        // leaves it untouched.
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            return;
        }
    }

    void Start()
    {
        isLoaded = true;
        
        if (!IsInitialized)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Replaces the dictionary, so calling it again forgets every source registered before.
    /// </summary>
    public void Initialize()
    {
        m_vSoundSourcesDictionary = new Dictionary<string, SoundSource>();
        IsInitialized = true;
    }

	/// <summary>
	/// The new SoundSource builds its Channels count of AudioSources in its own Start. Reusing a
	/// name replaces the dictionary entry but leaves the earlier GameObject alive.
	/// </summary>
	public SoundSource CreateSoundSource(string _strName, int _iChannels, GameObject _parentGO = null)
	{
		GameObject objSoundSource = new GameObject(_strName);
		objSoundSource.transform.position = Vector3.zero;

		if(_parentGO != null)
		{
			objSoundSource.transform.SetParent(_parentGO.transform);
		}

		SoundSource newSoundSource = objSoundSource.AddComponent<SoundSource>();
		newSoundSource.Key = _strName;
		newSoundSource.Channels = _iChannels;
		m_vSoundSourcesDictionary[_strName] = newSoundSource;
		return newSoundSource;
	}

	public void DestroySoundSource(SoundSource _soundSource)
	{
		// ReferenceEquals tests the C# reference, so the entry is removed even when the Unity
		// object is already destroyed. The next check uses Unity's overloaded comparison, which
		// treats a destroyed object as null, so only a live object is destroyed.
		if(!ReferenceEquals(_soundSource, null) && m_vSoundSourcesDictionary.ContainsKey(_soundSource.Key))
		{
			m_vSoundSourcesDictionary.Remove(_soundSource.Key);
		}

		if(_soundSource != null && _soundSource.gameObject != null)
		{
			GameObject.Destroy(_soundSource.gameObject);
		}
	}

	void Update ()
	{
    
	}

    public void StopMusic(SoundSource _soundSource)
    {
        _soundSource.StopMusic();
    }

    public bool PlayMusic(SoundSource _soundSource, string _strAudioClipName)
    {
        return PlaySound(_soundSource, _strAudioClipName, true, 0, 1.0f, true);
    }

    public bool PlayMusic(SoundSource _soundSource, AudioClip _audioClip)
    {
        return PlaySound(_soundSource, _audioClip, true, 0, 1.0f, true);
    }

    public bool PlaySound(SoundSource _soundSource, string _strAudioClipName, bool _bLoop, bool _bIsMusic = false)
	{
		return PlaySound(_soundSource, _strAudioClipName, _bLoop, 0, 1.0f, _bIsMusic);
	}

	public bool PlaySound(SoundSource _soundSource, AudioClip _audioClip, bool _bLoop = false, bool _bIsMusic = false)
	{
		return PlaySound(_soundSource, _audioClip, _bLoop, 0, 1.0f, _bIsMusic);
	}

	public bool PlaySound(SoundSource _soundSource, string _strAudioClipName, bool _bLoop, ulong _uDelay, float _fPitch, bool _bIsMusic = false)
	{
        // Clips held by ResourcesManager are used first; otherwise the name is loaded from a
        // Resources folder. An unknown name yields null, which the final overload reports as an
        // error.
        if (ResourcesManager.Instance.HasAudio(_strAudioClipName))
        {
            return PlaySound(_soundSource, ResourcesManager.Instance.GetAudio(_strAudioClipName), _bLoop, _uDelay, _fPitch, 1.0f, _bIsMusic);
        }
        return PlaySound(_soundSource, (AudioClip)Resources.Load(_strAudioClipName, typeof(AudioClip)), _bLoop, _uDelay, _fPitch, 1.0f, _bIsMusic);
        
    }

    public bool PlaySound(SoundSource _soundSource, AudioClip _audioClip, bool _bLoop, ulong _uDelay, float _fPitch, bool _bIsMusic = false)
    {
        return PlaySound(_soundSource, _audioClip, _bLoop, _uDelay, _fPitch, 1.0f, _bIsMusic);
    }

    /// <summary>
    /// Volume is the given value times the music or effects setting, so 1.0 with MusicVolume 0.4
    /// plays at 0.4. A clip that is neither loaded nor loading is refused.
    /// </summary>
    public bool PlaySound(SoundSource _soundSource, AudioClip _audioClip, bool _bLoop, ulong _uDelay, float _fPitch, float _fVolume, bool _bIsMusic = false)
    {
        if (!GlobalManager.isLoaded)
        {
            Debug.LogError("<b>[SoundManager]</b> PlaySound Error! GlobalManager is null!");
            return false;
        }
        if (_audioClip != null && _soundSource != null)
        {
            if (_audioClip.loadState == AudioDataLoadState.Loaded || _audioClip.loadState == AudioDataLoadState.Loading)
            {
                if (_bIsMusic)
                {
                    _fVolume *= GlobalManager.Instance.Settings.MusicVolume;
                }
                else
                {
                    _fVolume *= GlobalManager.Instance.Settings.FXVolume;
                }
                _soundSource.PlaySoundWithSettings(_audioClip, _uDelay, _fPitch, _fVolume, 0, _bLoop, _bIsMusic);
                return true;
            }
            else
            {
                Debug.LogWarning("<b>[SoundManager] WARNING Playing Sound! AudioClip is still loading! </b>");
                return false;
            }
        }
        else
        {
            Debug.LogError("<b>[SoundManager] ERROR Playing Sound! AudioClip doesn't exist! </b>");
            return false;
        }
        
    }
}

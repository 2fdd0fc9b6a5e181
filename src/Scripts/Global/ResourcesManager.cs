/*
 * Keeps sprite and audio assets assigned in the Inspector and serves them by string key. Awake
 * registers the first instance as the persistent singleton. Start indexes both arrays into
 * key-to-position dictionaries and then sets isLoaded. The Get and Has methods read those
 * dictionaries, so lookups made before Start find nothing.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GlobalResource
{
    public string Key;
}
[System.Serializable]
public class SpriteResource : GlobalResource
{
    public Sprite SpriteObject;
}
 
[System.Serializable]
public class AudioResource : GlobalResource
{
    public AudioClip AudioObject;
}

public class ResourcesManager : MonoBehaviour 
{
	#region Public static variables
	public static bool isLoaded = false;
	#endregion
	
	#region Singleton variables
	private static ResourcesManager instance = null;
	#endregion

	#region Variables
	[Header("Sprite resources")]
	public SpriteResource[] Sprites;
	[Header("Audio resources")]
	public AudioResource[] Audios;

	private Dictionary<string, int> m_vSpritesIndexDictionary = new Dictionary<string, int>();
	private Dictionary<string, int> m_vAudiosIndexDictionary = new Dictionary<string, int>();
	#endregion
	
	#region Singleton
	public static ResourcesManager Instance
	{
		get { return instance; }
	}
	#endregion
	
	#region MonoBehaviour Methods
	void Awake() 
	{
		// Only the first instance becomes Instance and survives scene loads; later ones leave it
		// unchanged.
		if (instance == null)
		{
			instance = this;     
            DontDestroyOnLoad(gameObject);
		}
	}
	void Start () 
	{
		for(int i = 0; i < Sprites.Length; i++)
		{
			if(Sprites[i] != null)
			{
				// On a duplicate key the first array position wins and later ones are only logged;
				// null array slots are skipped.
				if(!m_vSpritesIndexDictionary.ContainsKey(Sprites[i].Key))
				{
					m_vSpritesIndexDictionary.Add(Sprites[i].Key, i);
				}
				else
				{
					Debug.LogError("<b>[ResourcesManager] Resource's key already added!</b> " + Sprites[i].Key);
				}
			}
		}		

		for(int i = 0; i < Audios.Length; i++)
		{
			if(Audios[i] != null)
			{
				if(!m_vAudiosIndexDictionary.ContainsKey(Audios[i].Key))
				{
					m_vAudiosIndexDictionary.Add(Audios[i].Key, i);
				}
				else
				{
					Debug.LogError("<b>[ResourcesManager] Resource's key already added!</b> " + Audios[i].Key);
				}
			}
		}

		// Set only after both dictionaries are built, so callers can check it before fetching
		// resources.
		isLoaded = true;
	}
	#endregion

	#region Public methods
	public Sprite GetSprite(string _strKey)
    {
		if(m_vSpritesIndexDictionary.ContainsKey(_strKey))
			return Sprites[m_vSpritesIndexDictionary[_strKey]].SpriteObject;

        Debug.LogError("<b>[ResourcesManager] Resource not found!</b> " + _strKey);
		// An unknown key logs an error and returns null; HasSprite checks the same dictionary
		// without logging, for optional lookups.
		return null;
	}
	public bool HasSprite(string _strKey)
	{
		return m_vSpritesIndexDictionary.ContainsKey(_strKey);
    }
	public AudioClip GetAudio(string _strKey)
	{
		if(m_vAudiosIndexDictionary.ContainsKey(_strKey))
			return Audios[m_vAudiosIndexDictionary[_strKey]].AudioObject;

		Debug.LogError("<b>[ResourcesManager] Resource not found!</b> " + _strKey);
		return null;
	}
	public bool HasAudio(string _strKey)
	{
		return m_vAudiosIndexDictionary.ContainsKey(_strKey);
	}
	#endregion
}

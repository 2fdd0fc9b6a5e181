using UnityEngine;
using I2.Loc;

public class GameSettings
{
    #region Constructors
    ////////////////////////////////////////////////////////////////////////////

    #endregion
    #region Public Variables & Properties
    ////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Gets or sets the screen resolution.
    /// </summary>
    /// <value>The screen resolution.</value>
    public Resolution ScreenResolution
    {
        get;
        private set;
    }
    /// <summary>
    /// Gets or sets the fullscreen.
    /// </summary>
    /// <value>The fullscreen.</value>
    public bool Fullscreen
    {
        get;
        private set;
    }
    /// <summary>
    /// Gets the music volume.
    /// </summary>
    public float MusicVolume
    {
        get;
        private set;
    }
    /// <summary>
    /// Gets the F.X volume.
    /// </summary>
    public float FXVolume
    {
        get;
        private set;
    }
    public string LanguageName
    {
        get;
        private set;
    }
    public string LanguageCode
    {
        get;
        private set;
    }
    #endregion
    #region Public Methods
    ////////////////////////////////////////////////////////////////////////////


    /// <summary>
    /// Sets the resolution.
    /// </summary>
    /// <param name="_resolution">_resolution.</param>
    /// <param name="_bFullScreen">If set to <c>true</c> b full screen.</param>
    public void SetResolution(Resolution _resolution, bool _bFullScreen)
    {
        ScreenResolution = _resolution;
        Fullscreen = _bFullScreen;

        Screen.SetResolution(_resolution.width, _resolution.height, _bFullScreen, _resolution.refreshRate);
        Debug.Log("<b>[GameSettings] ScreenResolution set to: </b>" + ScreenResolution.ToString());
    }

    /// <summary>
    /// Sets the music volume.
    /// </summary>
    /// <param name="volume">Volume.</param>
    public void SetMusicVolume(float volume)
    {
        MusicVolume = volume;
    }

    /// <summary>
    /// Sets the F.X volume.
    /// </summary>
    /// <param name="volume">Volume.</param>
    public void SetFXVolume(float volume)
    {
        FXVolume = volume;
    }

    public void SetCurrentLanguageAndCodeName(string _languageName, string _codeName)
    {
        LanguageName = _languageName;
        LanguageCode = _codeName;
       LocalizationManager.SetLanguageAndCode(_languageName, _codeName, true, false);
    }

    /// <summary>
    /// Save this instance.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
        PlayerPrefs.SetFloat("FXVolume", FXVolume);
        PlayerPrefs.SetString("LanguageName", LanguageName);
        PlayerPrefs.SetString("LanguageCode", LanguageCode);
        PlayerPrefs.Save();

        Debug.Log("<b>[GameSettings] Settings saved!</b>");
    }

    /// <summary>
    /// Load this instance.
    /// </summary>
    public void Load()
    {
        MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 1);
        FXVolume = PlayerPrefs.GetFloat("FXVolume", 1);

        SetFXVolume(FXVolume);
        SetMusicVolume(MusicVolume);

        //DEFAULT LANGUAGES
        string languageName = "English";
        string codeName = "en";
        if (GlobalManager.isLoaded && GlobalManager.Instance.SupportedLanguages != null && GlobalManager.Instance.SupportedLanguages.Length > 0)
        {
            languageName = GlobalManager.Instance.SupportedLanguages[0].Key;
            codeName = GlobalManager.Instance.SupportedLanguages[0].Value;
        }

        LanguageName = PlayerPrefs.GetString("LanguageName", languageName);
        LanguageCode = PlayerPrefs.GetString("LanguageCode", codeName);
        SetCurrentLanguageAndCodeName(LanguageName, LanguageCode);
    }
    #endregion
    #region Private Methods
    ////////////////////////////////////////////////////////////////////////////





    #endregion
}

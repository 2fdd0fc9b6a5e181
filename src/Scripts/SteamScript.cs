using System.Text;
using UnityEngine;
using Steamworks;

/// <summary>
/// Steam client of the game: initialized when Steam is running.
/// </summary>
public class SteamScript : MonoBehaviour
{
    public bool IsSteamInitialized { get; private set; }
    public bool IsOk { get { return IsSteamInitialized && SteamAPI.IsSteamRunning(); } }

    void Awake()
    {
        IsSteamInitialized = SteamAPI.Init();
        Debug.Log("<b>[SteamScript]</b> Steam " + (IsSteamInitialized ? "initialized" : "is not running"));
    }

    void Update()
    {
        if (IsSteamInitialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    void OnDestroy()
    {
        if (IsSteamInitialized)
        {
            SteamAPI.Shutdown();
            IsSteamInitialized = false;
        }
    }

    public string GetPlayerName()
    {
        return IsSteamInitialized ? SteamFriends.GetPersonaName() : string.Empty;
    }

    /// <summary>
    /// Sets the game's language to Steam's one (Steam names it in lower case: "spanish").
    /// </summary>
    public void CheckSteamLanguage()
    {
        string strSteamLanguage = SteamApps.GetCurrentGameLanguage();

        foreach (var language in GlobalManager.Instance.SupportedLanguages)
        {
            if (language.Key.ToLower().Equals(strSteamLanguage))
            {
                GlobalManager.Instance.Settings.SetCurrentLanguageAndCodeName(language.Key, language.Value);
                break;
            }
        }
    }

    /// <summary>
    /// Session ticket for the online server, hex encoded.
    /// </summary>
    public string GetHexEncodedTicket()
    {
        byte[] vTicket = new byte[1024];
        uint uTicketSize;
        SteamUser.GetAuthSessionTicket(vTicket, vTicket.Length, out uTicketSize);

        StringBuilder hexTicket = new StringBuilder();
        for (int i = 0; i < uTicketSize; i++)
        {
            hexTicket.AppendFormat("{0:x2}", vTicket[i]);
        }
        return hexTicket.ToString();
    }
}

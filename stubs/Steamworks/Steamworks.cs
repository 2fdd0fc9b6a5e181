// Stand-in for the Steamworks.NET library (Steam sign-in and platform service): Steam is not running unless a test turns it on.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>Stand-in only: the test's switch for a running Steam client (off by default).</summary>
        public static bool StandInRunning = false;

        public static bool Init()
        {
            return StandInRunning;
        }

        public static void Shutdown()
        {
        }

        public static void RunCallbacks()
        {
        }

        public static bool IsSteamRunning()
        {
            return StandInRunning;
        }
    }

    public static class SteamFriends
    {
        /// <summary>Stand-in only: the persona name the stand-in reports.</summary>
        public static string StandInPersonaName = "SteamPlayer";

        public static string GetPersonaName()
        {
            return StandInPersonaName;
        }
    }

    public static class SteamApps
    {
        /// <summary>Stand-in only: the game language the stand-in reports.</summary>
        public static string StandInLanguage = "english";

        public static string GetCurrentGameLanguage()
        {
            return StandInLanguage;
        }
    }

    public struct HAuthTicket
    {
        public uint m_HAuthTicket;

        public HAuthTicket(uint value)
        {
            m_HAuthTicket = value;
        }
    }

    public static class SteamUser
    {
        /// <summary>Stand-in only: the bytes of the ticket the stand-in hands out.</summary>
        public static byte[] StandInTicket = { 1, 2, 3, 4, 5, 6, 7, 8 };

        static uint s_NextTicket = 1;

        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            pcbTicket = 0;
            if (!SteamAPI.StandInRunning)
            {
                return new HAuthTicket(0);
            }
            byte[] ticket = StandInTicket ?? new byte[0];
            int count = Math.Min(ticket.Length, Math.Min(cbMaxTicket, pTicket == null ? 0 : pTicket.Length));
            Array.Copy(ticket, pTicket ?? new byte[0], count);
            pcbTicket = (uint)count;
            return new HAuthTicket(s_NextTicket++);
        }
    }

    public static class SteamUserStats
    {
        /// <summary>Stand-in only: the achievements set while Steam was running.</summary>
        public static readonly List<string> StandInAchievements = new List<string>();

        public static bool SetAchievement(string pchName)
        {
            if (!SteamAPI.StandInRunning)
            {
                return false;
            }
            StandInAchievements.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            return SteamAPI.StandInRunning;
        }
    }
}

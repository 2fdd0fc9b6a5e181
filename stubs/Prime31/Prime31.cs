// Stand-in for the Prime31 Google Play Games and Etcetera (Android) plugins: nobody is signed in, and requests are recorded, not shown.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GPGManager
    {
        public static event Action<string> authenticationSucceededEvent;
        public static event Action<string> authenticationFailedEvent;

        internal static void RaiseAuthenticationFailed(string reason)
        {
            authenticationFailedEvent?.Invoke(reason);
        }

        /// <summary>Stand-in only: forgets every listener of both events, between tests.</summary>
        public static void StandInClear()
        {
            authenticationSucceededEvent = null;
            authenticationFailedEvent = null;
        }
    }

    public class GPGPlayerInfo
    {
        public string playerId = string.Empty;
        public string name = string.Empty;
    }

    public static class PlayGameServices
    {
        /// <summary>Stand-in only: the ids of the achievements asked to be unlocked.</summary>
        public static readonly List<string> StandInUnlocked = new List<string>();
        /// <summary>Stand-in only: how many times the achievements screen was asked for.</summary>
        public static int StandInShowAchievementsCalls;

        public static void authenticate()
        {
            GPGManager.RaiseAuthenticationFailed("not signed in to Google Play Games");
        }

        public static bool isSignedIn()
        {
            return false;
        }

        public static GPGPlayerInfo getLocalPlayerInfo()
        {
            return new GPGPlayerInfo();
        }

        public static void showAchievements()
        {
            StandInShowAchievementsCalls++;
        }

        /// <summary>
        /// The notification flag is ignored here, so no completion notice is ever shown; the id is
        /// only recorded.
        /// </summary>
        public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
        {
            StandInUnlocked.Add(achievementId);
        }

        /// <summary>Stand-in only: forgets the recorded calls, between tests.</summary>
        public static void StandInClear()
        {
            StandInUnlocked.Clear();
            StandInShowAchievementsCalls = 0;
        }
    }

    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;
        public bool vibrate = true;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        /// <summary>Stand-in only: one entry "title: message" per review request.</summary>
        public static readonly List<string> StandInReviewRequests = new List<string>();
        /// <summary>Stand-in only: the notifications scheduled and not cancelled.</summary>
        public static readonly List<AndroidNotificationConfiguration> StandInNotifications = new List<AndroidNotificationConfiguration>();

        static int s_NextNotificationId = 1;

        /// <summary>
        /// Only records the title and message. The launch and hour counts that the plugin uses to
        /// decide when to prompt are ignored, so every call counts as a request.
        /// </summary>
        public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
        {
            StandInReviewRequests.Add(title + ": " + message);
        }

        public static void cancelAllNotifications()
        {
            StandInNotifications.Clear();
        }

        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            StandInNotifications.Add(config);
            return s_NextNotificationId++;
        }

        /// <summary>Stand-in only: forgets the recorded calls, between tests.</summary>
        public static void StandInClear()
        {
            StandInReviewRequests.Clear();
            StandInNotifications.Clear();
            s_NextNotificationId = 1;
        }
    }
}

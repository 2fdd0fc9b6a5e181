/*
 * Builds the event ending screen: an e-mail input field, a send button and a hidden thank-you
 * label wired into EventModeEndingMenu, plus a movie object whose end callback calls the menu's
 * OnMovieEnd. The root is set active only after all of the menu's fields are assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SBJB2TE.Host
{
    /// <summary>
    /// Scene "EventModeEnding": the event's ending menu, which takes an e-mail and plays the ending movie.
    /// </summary>
    internal static class EventModeEndingScene
    {
        public static void Build()
        {
            GameObject root = UI.Root("EventModeEnding");
            EventModeEndingMenu menu = root.AddComponent<EventModeEndingMenu>();
            Transform t = root.transform;

            UI.Label(t, "Title", "ENTER YOUR E-MAIL", "EVENT_MODE_EMAIL", 0, 300);
            InputField field = UI.Node("InputField_Email", t, 0, 100).AddComponent<InputField>();
            field.textComponent = UI.Label(field.transform, "Text");
            menu.m_inputFieldGO = field.gameObject;
            menu.m_emailText = field.textComponent;
            menu.m_sendButtonGO = UI.Button(t, "Button_Send", "SEND", null, menu.OnSendEmailButton, 0, -100).gameObject;
            menu.m_emailSentTextGO = UI.Label(t, "EmailSent", "THANK YOU!", "EVENT_MODE_EMAIL_SENT", 0, 0).gameObject;
            menu.m_emailSentTextGO.SetActive(false);

            GameObject movie = UI.Node("Movie", t, 0, 0, false);
            MediaPlayerCtrl mediaPlayer = movie.AddComponent<MediaPlayerCtrl>();
            mediaPlayer.m_strFileName = "SBJB2TE_Ending.mp4";
            MoviePlayer moviePlayer = movie.AddComponent<MoviePlayer>();
            // A new TriggerEvent is assigned so that the listener added next is the only one on
            // it; that listener ignores the event data it receives.
            moviePlayer.OnMovieEndCallback = new EventTrigger.TriggerEvent();
            moviePlayer.OnMovieEndCallback.AddListener(data => menu.OnMovieEnd());
            menu.m_MovieGO = movie;
            menu.m_MediaPlayer = mediaPlayer;

            root.SetActive(true);
        }
    }
}

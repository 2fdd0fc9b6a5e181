/*
 * Boots the player on fresh folders and drives the main menu with console commands. The facts
 * check loaded settings and the save file, menu focus and the quit prompt, popup answers and
 * timeouts, and how keys and pad buttons become game events. They also cover the music and effect
 * volumes, what the PC build shows, and the Android requests that were only recorded. Most facts
 * end by checking that no script threw.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SBJB2TE.Tests
{
    /// <summary>The start and the main menu: popups, input, sound and the platform parts.</summary>
    public class StartTests
    {
        /// <summary>
        /// Writes both volumes as prefs, saves them, and then calls DeleteAll. Callers reset the
        /// engine and boot afterwards, and they expect music at the first value and effects at the
        /// second.
        /// </summary>
        static void SavedSettings(float music, float fx)
        {
            PlayerPrefs.SetFloat("MusicVolume", music);
            PlayerPrefs.SetFloat("FXVolume", fx);
            PlayerPrefs.Save();
            PlayerPrefs.DeleteAll();
        }

        [Fact]
        public void StartLoadsSettingsAndSaveOnThePcAndOpensTheMainMenuWithItsMusic()
        {
            using var session = new Session(boot: false);
            SavedSettings(0.5f, 0.25f);
            EngineHost.Reset();
            session.Boot();

            Assert.True(File.Exists(Path.Combine(EngineHost.PersistentDataPath, "savedgame.dat")));
            Assert.Equal(SBJB2TEPlatformRunning.PC, GlobalManager.Instance.PlatformRunning);
            Assert.Equal("1.1.2.0 beta", GlobalManager.Instance.BuildVersion.ToLabelString());
            Assert.True(GlobalManager.Instance.IsEditorOrVersionBeta);
            Assert.Equal(0.25f, GlobalManager.Instance.Settings.FXVolume);
            AudioSource music = MenusManager.Instance.MenusSoundSource.GetMusic();
            Assert.True(music.isPlaying);
            Assert.Equal("MenuMusic", music.clip.name);
            // The music channel's volume comes from the MusicVolume pref, and FXVolume comes from
            // the other pref.
            Assert.Equal(0.5f, music.volume);
            session.AssertNoExceptions();
        }

        [Fact]
        public void MainMenuMovesFocusOpensSubmenusGoesBackAndQuitsAfterAsking()
        {
            using var session = new Session();
            session.Input("down");
            Assert.Equal("Button_Options", session.Selected); // Social is off while not logged in
            session.Input("up", "return");
            session.Until(() => session.Selected == "Button_SinglePlayer", 1f, "the game modes");
            session.Input("down", "down", "escape");
            session.Until(() => session.Selected == "Button_StartGame", 1f, "the main buttons");

            // Escape on the main buttons asks before quitting. Pressing b cancels without a quit,
            // while escape followed by a accepts and requests the quit.
            session.Input("escape");
            Assert.Equal("ASK_RETURN_TO_MENU_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            session.Input("b");
            Assert.False(GlobalManager.Instance.IsPopupOpened());
            Assert.False(EngineHost.QuitRequested);
            session.Input("escape", "a");
            Assert.True(EngineHost.QuitRequested);
            session.AssertNoExceptions();
        }

        [Fact]
        public void PopupsAnswerAcceptAndCancelAndCloseThemselvesOnTime()
        {
            using var session = new Session();
            var answers = new List<PopupWindowAnswer>();
            // With both answer flags true, each button passes its answer to the callback, in the
            // order the buttons are clicked.
            GlobalManager.Instance.ShowPopupWindow("LOAD_ERROR_MESSAGE", answers.Add, true, true);
            Assert.Equal(I2.Loc.LocalizationManager.GetTermTranslation("LOAD_ERROR_MESSAGE"), Session.Find<Text>("Text").text);
            session.Input("click Button_Accept", "click Button_Cancel");
            Assert.Equal(new[] { PopupWindowAnswer.ACCEPT, PopupWindowAnswer.CANCEL }, answers);

            // With no answer buttons and a 2 s timeout, the two inputs take 8 frames (0.4 s), so
            // after Wait(1.5f) about 1.9 s have passed and nothing is answered yet. One more
            // second passes the timeout, and the popup closes itself with NONE.
            GlobalManager.Instance.ShowPopupWindow("WAITING_FOR_MATCH_MESSAGE", answers.Add, false, false, true, 2f);
            Assert.Null(Session.Find<Button>("Button_Accept"));
            session.Input("a", "b"); // neither answer is offered
            session.Wait(1.5f);
            Assert.Equal(2, answers.Count);
            session.Wait(1f);
            Assert.Equal(PopupWindowAnswer.NONE, answers.Last());
            session.AssertNoExceptions();
        }

        [Fact]
        public void KeysAndPadButtonsBecomeGameEventsAndAPadSwitchesTheInput()
        {
            using var session = new Session();
            var events = new List<GameEvent>();
            foreach (GameEvent e in new[] { GameEvent.PressedButtonA, GameEvent.PressedButtonB, GameEvent.PressedUp, GameEvent.PressedRight, GameEvent.PressedButtonY, GameEvent.PressedBack })
                SBJB2TEEventsManager.AddListener(e, (gameEvent, param) => { events.Add(gameEvent); return false; }, SBJB2TEEventsManager.Priority.Highest);

            // Return maps to A, escape to B, and up and right to their directions; in the second
            // batch "pad on" itself adds no event.
            session.Input("return", "escape", "up", "right");
            Assert.True(InputManager.Instance.IsAvailable(SBJB2TEInputs.KEYBOARD));
            Assert.False(InputManager.Instance.IsAvailable(SBJB2TEInputs.CONTROLLER));

            session.Input("pad on", "a", "y", "back", "pad right");
            Assert.True(InputManager.Instance.IsAvailable(SBJB2TEInputs.CONTROLLER));
            Assert.True(InputManager.Instance.CurrentControllerInfo.Is(ControllerInfo.CONTROLLER_XBOX_ONE));
            session.Input("pad off");
            Assert.False(InputManager.Instance.IsAvailable(SBJB2TEInputs.CONTROLLER));
            // A mouse click switches the input to the mouse.
            session.Input("click Button_Credits");
            Assert.True(InputManager.Instance.IsAvailable(SBJB2TEInputs.MOUSE));

            Assert.Equal(new[] { GameEvent.PressedButtonA, GameEvent.PressedButtonB, GameEvent.PressedUp, GameEvent.PressedRight,
                                 GameEvent.PressedButtonA, GameEvent.PressedButtonY, GameEvent.PressedBack, GameEvent.PressedRight }, events);
            session.AssertNoExceptions();
        }

        [Fact]
        public void MusicAndEffectsPlayThroughSoundSourcesAtTheSettingsVolumes()
        {
            using var session = new Session(boot: false);
            SavedSettings(0.5f, 0.25f);
            EngineHost.Reset();
            session.Boot();

            session.Input("down");
            AudioSource[] channels = MenusManager.Instance.MenusSoundSource.GetComponents<AudioSource>();
            // The select effect plays on one channel of the menu sound source at the effects
            // volume, while the music plays on another channel.
            AudioSource effect = channels.Last(c => c.isPlaying && c.clip.name == "SFX_Select");
            Assert.Equal(0.25f, effect.volume);
            Assert.Equal(0.5f, channels.Single(c => c.clip?.name == "MenuMusic").volume);

            // The volume event changes only the music channel; the effect keeps 0.25.
            SBJB2TEEventsManager.Send(GameEvent.MusicVolumeChange, 0.8f);
            Assert.Equal(0.8f, MenusManager.Instance.MenusSoundSource.GetMusic().volume);
            Assert.Equal(0.25f, effect.volume);

            SoundSource source = SoundManager.Instance.CreateSoundSource("[Sounds]", 2); // played before its Start
            Assert.True(SoundManager.Instance.PlaySound(source, "SFX_Select", false));
            Assert.True(source.IsPlaying("SFX_Select"));
            session.AssertNoExceptions();
        }

        [Fact]
        public void PlatformPartsShowThePcOnesTheServerDownAndAndroidRequestsOnlyRecorded()
        {
            using var session = new Session();
            // The PC build shows no touch hint and shows the disconnected icon.
            Assert.Null(Session.Find<Text>("TouchHint"));
            Assert.Equal("icon_disconnected", Session.Find<Image>("ConnectionIcon").sprite.name);

            Assert.Single(Prime31.EtceteraAndroid.StandInReviewRequests);
            Prime31.AndroidNotificationConfiguration notification = Assert.Single(Prime31.EtceteraAndroid.StandInNotifications);
            // Exactly one review request and one notification are recorded; the notification is
            // due in 172800 s, which is 48 hours, without vibration.
            Assert.Equal(172800, notification.secondsFromNow);
            Assert.False(notification.vibrate);
            Assert.Contains(session.Log, l => l.Contains("Google Play authenticate FAILED"));
            session.AssertNoExceptions();
        }
    }
}

/*
 * Exercises the options menu, progress reset and credits through keyed input on a Session. Each
 * test checks both the live state and what survives: a Restart for settings, and a freshly loaded
 * SavedGame for progress.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SBJB2TE.Tests
{
    /// <summary>Options and localization, and the credits.</summary>
    public class OptionsTests
    {
        /// <summary>
        /// From the main menu, one down then return opens the options.
        /// </summary>
        static void OpenOptions(Session session)
        {
            session.Input("down", "return");
            session.Until(() => MenusManager.Instance.options.activeInHierarchy, 1f, "the options");
        }

        [Fact]
        public void OptionsChangeLanguageVolumesAndScreenAndKeptChangesLastAfterANewStart()
        {
            using var session = new Session();
            OpenOptions(session);
            // The first row down is the language, and right switches it to Spanish; the label
            // check shows the texts were relocalized at once.
            session.Input("down", "right");
            Assert.Equal("Spanish", I2.Loc.LocalizationManager.CurrentLanguage);
            Assert.Equal("IDIOMA", Session.Find<Text>("Text_Control").text);
            // The fullscreen state is recorded first, because the test only checks that it flips.
            bool fullScreen = MenusManager.Instance.options.GetComponent<OptionsMenu>().FullScreenToggle.isOn;
            // The remaining rows are stepped through so that music ends at 0.8, FX at 0.9, the
            // width at 1600 and fullscreen toggled.
            session.Input("down", "left", "left", "down", "left", "down", "right", "down", "left");
            Assert.Equal(0.8f, MenusManager.Instance.MenusSoundSource.GetMusic().volume, 3);
            Assert.Equal(0.9f, GlobalManager.Instance.Settings.FXVolume, 3);
            Assert.Equal(1600, Screen.width);
            Assert.Equal(!fullScreen, Screen.fullScreen);

            // Escape with changes pending asks before returning.
            session.Input("escape");
            Assert.Equal("ASK_RETURN_TO_OPTIONS_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            session.Input("click Button_Accept");
            session.Until(() => MenusManager.Instance.mainMenu.activeInHierarchy, 1f, "the main menu");
            Assert.Equal("EMPEZAR PARTIDA", Session.Find<Text>("Text").text);

            // After a Restart, the accepted language and music volume are expected to persist.
            session.Restart();
            Assert.Equal("Spanish", I2.Loc.LocalizationManager.CurrentLanguage);
            Assert.Equal(0.8f, MenusManager.Instance.MenusSoundSource.GetMusic().volume, 3);

            OpenOptions(session);
            // The language change made here is dropped with Button_Cancel, so the saved Spanish
            // stays.
            session.Input("down", "right", "escape", "click Button_Cancel");
            session.Until(() => MenusManager.Instance.mainMenu.activeInHierarchy, 1f, "the main menu");
            Assert.Equal("Spanish", I2.Loc.LocalizationManager.CurrentLanguage);
            session.AssertNoExceptions();
        }

        [Fact]
        public void ResetProgressAsksThenClearsTheCampaignAndAchievements()
        {
            using var session = new Session();
            // A campaign and four won matches are saved first, so the reset has something to
            // clear.
            SavedGame saved = GlobalManager.Instance.SavedGameData;
            saved.InitializeSinglePlayerProgress(SBJB2TECharacters.MARK);
            saved.AchievementsProgress.NumberOfWonMatches = 4;
            saved.Save();
            OpenOptions(session);
            // Reset progress is the row above the one the options open on.
            session.Input("up", "a");
            Assert.Equal("ASK_RESET_PROGRESS", GlobalManager.Instance.GetPopupTextKey());
            session.Input("click Button_Accept");
            session.Until(() => MenusManager.isLoaded && MenusManager.Instance.mainMenu.activeInHierarchy, 2f, "the menus again");

            // A fresh SavedGame is loaded so the check reads what was stored, not the live
            // instance.
            var reloaded = new SavedGame();
            reloaded.Load();
            Assert.False(reloaded.IsSinglePlayerInitialized());
            Assert.Equal(0, reloaded.AchievementsProgress.NumberOfWonMatches);
            session.AssertNoExceptions();
        }

        [Fact]
        public void CreditsScrollInLoopFromTheMainMenuUntilBack()
        {
            using var session = new Session();
            // Credits is the third main menu button.
            session.Input("down", "down", "return");
            session.Until(() => MenusManager.Instance.credits.activeInHierarchy, 1f, "the credits");
            Assert.True(MenusManager.Instance.credits.GetComponent<CreditsMenu>().PlayInLoop);
            Assert.StartsWith("CREDITS", Session.Find<Text>("CreditsText").text);
            // Over 45f the credits loop and stay open, logging "Credits ended, again" exactly
            // twice.
            session.Wait(45f);
            Assert.True(MenusManager.Instance.credits.activeInHierarchy);
            Assert.Equal(2, session.Log.FindAll(l => l.Contains("Credits ended, again")).Count);
            session.Input("b");
            session.Until(() => MenusManager.Instance.mainMenu.activeInHierarchy, 1f, "the main menu");
            session.AssertNoExceptions();
        }
    }
}

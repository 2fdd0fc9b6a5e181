using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace SBJB2TE.Tests
{
    /// <summary>The cheats window of a beta build, and event mode.</summary>
    public class CheatsEventModeTests
    {
        [Fact]
        public void TheCheatsWindowReportsScoresLogsInUnlocksAchievementsForcesCardsAndWinsTheMatch()
        {
            // The force flag is set before the bet so that it applies to the very next deal.
            using var session = new Session(seed: 1);
            Play.EnterSinglePlayerMatch(session);
            session.Input("back");
            Assert.Contains("Win Match (KEY: N)", EngineHost.GuiButtons);
            session.Input("click Force My Player Initial BJ");
            Assert.True(OfflineServer.Instance.CheatForceMyPlayerInitialBJ);
            Play.Bet(session);
            // HasBlackjack only means something once both initial cards are in the hand.
            session.Until(() => Play.Me.TotalCardsInMainHand == 2, 10f, "the deal");
            Assert.True(Play.Me.HasBlackjack());
            session.Input("click Win Match");
            // Win Match sets the result at once, so no wait is needed before this check.
            Assert.Equal(SBJB2TEResultState.WINNER, Play.Me.MatchResult);
            session.Until(() => MenusManager.isLoaded && MenusManager.Instance.dialogSinglePlayer.activeInHierarchy, 15f, "the dialog");

            // The next match left by the arena's MENU: the window, still open, shows the menu's own cheats
            session.Input("return");
            session.Until(() => MenusManager.Instance.singlePlayerMap.activeInHierarchy, 1f, "the map");
            session.Input("return");
            Play.UntilMatch(session);
            session.Input("click Button_Menu", "a");
            session.Until(() => MenusManager.isLoaded && MenusManager.Instance.mainMenu.activeInHierarchy, 2f, "the main menu");
            var unlocked = new List<object>();
            // Registered before the clicks so the unlock is captured; p[0] is the achievement sent
            // with the event.
            SBJB2TEEventsManager.AddListener(GameEvent.UnlockAchievement, (e, p) => { unlocked.Add(p[0]); return false; }, SBJB2TEEventsManager.Priority.Highest);
            Assert.Contains("Login - Tester One User", EngineHost.GuiButtons);
            // Order matters: the MILLIONAIRE button exists only after the achievements cheats are
            // opened.
            session.Input("click Submit 1000 score", "click Login - Tester One User", "click Open achievements cheats", "click MILLIONAIRE");
            Assert.Equal(1000, GSTestServer.Sent.Find(r => r.GetString("eventKey") == "SUBMIT_SIMPLYBJ_POINTS").GetInt("POINTS"));
            Assert.Equal("testerone", GSTestServer.Sent.Find(r => r.GetString("@class") == ".AuthenticationRequest").GetString("userName"));
            // Equality rather than Contains: the cheats must unlock exactly one achievement.
            Assert.Equal(new object[] { SBJB2TEAchievements.MILLIONAIRE }, unlocked);
            session.Input("d", "d");
            Assert.Empty(EngineHost.GuiButtons);
            session.AssertNoExceptions();
        }

        [Fact]
        public void EventModeEndsAfterItsMatchesTakesAnEmailAndPlaysTheEndingMovieForEachVisitor()
        {
            // Boot is held back so that e.txt exists before the game reads its match limit.
            using var session = new Session(seed: 1, eventMode: true, boot: false);
            File.WriteAllText(Path.Combine(EngineHost.DataPath, "e.txt"), "2\n");
            session.Boot();
            Assert.Equal(2, GlobalManager.Instance.EventMatchesLimit);
            Assert.NotNull(Session.Find<UnityEngine.UI.Text>("MultiplayerDisabledOnEvents"));
            // One round per match keeps each visitor's two matches short.
            GlobalManager.Instance.RoundMax = 1;

            session.Input("return");
            Play.ChooseMark(session);
            foreach (string email in new[] { "fan@example.com", "next@example.com" })
            {
                // Two matches per visitor, the limit written to e.txt. After the second one the
                // ending scene must load.
                for (int match = 0; match < 2; match++)
                {
                    session.Until(() => MenusManager.Instance.singlePlayerMap.activeInHierarchy, 1f, "the map");
                    Play.MatchStandingUntilTheDialog(session);
                    session.Input("return");
                }
                session.Until(() => EngineHost.CurrentScene == "EventModeEnding", 2f, "the event's ending");

                session.Input("type InputField_Email " + email, "click Button_Send");
                // Emails are appended, so the latest visitor's address is the last line.
                Assert.Equal(email, File.ReadAllLines(Path.Combine(EngineHost.DataPath, "emails.txt")).Last());
                MediaPlayerCtrl movie = Object.FindObjectOfType<MediaPlayerCtrl>();
                Assert.True(movie.IsPlaying);
                session.Until(() => MenusManager.isLoaded && session.Selected == "Button_StartGame", 15f, "the first scene after the movie");
                Assert.Null(GlobalManager.Instance.CurrentMatch);
                session.Input("return"); // the next visitor goes on with the saved single player's map
            }
            session.AssertNoExceptions();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SBJB2TE.Tests
{
    /// <summary>Leaderboards and achievements.</summary>
    public class LeaderboardsAchievementsTests
    {
        /// <summary>
        /// One entry as the server sends it. The shown total adds a fixed Kami win to the Mark
        /// score, so score 19 gives 20.
        /// </summary>
        static string Entry(int rank, string id, string name, int score) =>
            "{\"userId\":\"" + id + "\",\"userName\":\"" + name + "\",\"country\":\"ES\",\"rank\":" + rank + ",\"SUM-MARK_WINS\":" + score + ",\"SUM-KAMI_WINS\":1}";

        /// <summary>
        /// Ranks run from first to first+count-1, and rank 1 is always the logged-in player. Rank r
        /// scores 20 - r Mark wins, so Page(code, 1, 6) gives Player1 to Player6 with 19 down to
        /// 14.
        /// </summary>
        static string Page(string code, int first, int count) =>
            "{\"leaderboardShortCode\":\"" + code + "\",\"data\":[" + string.Join(",", Enumerable.Range(first, count).Select(r => Entry(r, r == 1 ? Online.ME : "p" + r, "Player" + r, 20 - r))) + "]}";

        /// <summary>
        /// Reads every text under the rank list's parent, names and totals alike, so Contains
        /// checks work on any column.
        /// </summary>
        static List<string> Cells(LeaderboardsCanvasController window) =>
            window.FirstConstantCellReference.transform.parent.GetComponentsInChildren<Text>().Select(t => t.text).ToList();

        [Fact]
        public void TheLeaderboardsWindowShowsARankListWithItsTabsAndPages()
        {
            using var session = new Session();
            Online.Start();
            // Six entries are answered but a page shows five, so Player6 must stay hidden.
            GSTestServer.Answer("AroundMeLeaderboard", request => Page(request.GetString("leaderboardShortCode"), 1, 6));
            // Answers two entries starting one past the requested offset: offset 5 gives Player6
            // and Player7.
            GSTestServer.Answer("LeaderboardData", request => Page(request.GetString("leaderboardShortCode"), request.GetInt("offset").Value + 1, 2));
            Online.LogIn(session);
            session.Input("down", "return");
            session.Until(() => session.Selected == "Button_LeaderBoards", 1f, "the social buttons");
            session.Input("return");
            var window = MenusManager.Instance.mainMenu.GetComponent<MainMenu>().leaderboardsWindow.GetComponent<LeaderboardsCanvasController>();
            session.Until(() => Cells(window).Contains("Player5"), 1f, "the rank list");
            List<string> cells = Cells(window);
            Assert.Contains("Player1", cells);
            Assert.Contains("20", cells); // the first one's total: 19 wins with Mark and 1 with Kami
            Assert.DoesNotContain("Player6", cells);
            Assert.True(window.ForwardButton.activeSelf);

            session.Input("r");
            // The next page asks for offset 5, one full page of five past the top.
            Assert.Equal(5, GSTestServer.Sent.Last().GetInt("offset"));
            session.Until(() => Cells(window).Contains("Player6"), 1f, "the next page");
            session.Input("l"); // back to the top, not to the player's own place
            Assert.Equal(".LeaderboardDataRequest", GSTestServer.Sent.Last().GetString("@class"));
            Assert.Equal(0, GSTestServer.Sent.Last().GetInt("offset"));
            session.Until(() => Cells(window).Contains("Player1"), 1f, "the first page");
            session.Input("y");
            Assert.Equal("DEFEATS_LEADERBOARD", GSTestServer.Sent.Last().GetString("leaderboardShortCode"));

            // With the server stopped the request fails. The failure is only logged, and the
            // window stays open.
            GSTestServer.Stop();
            session.Input("y");
            Assert.Contains(session.Log, l => l.Contains("Leaderboard Short Code:") && l.Contains("fails!"));
            Assert.True(window.gameObject.activeInHierarchy);
            session.AssertNoExceptions();
        }

        [Fact]
        public void TheRankIsShownOnThePlayersCanvasAndARankedDefeatIsReported()
        {
            using var session = new Session();
            var unlocked = new List<object>();
            SBJB2TEEventsManager.AddListener(GameEvent.UnlockAchievement, (e, p) => { unlocked.Add(p[0]); return false; }, SBJB2TEEventsManager.Priority.Highest);
            Online.EnterMatch(session);
            // Set up before seating. The canvas must show rank 7 and the ES flag from this answer.
            GSTestServer.Answer("LeaderboardsEntries", request => "{\"WINS_LEADERBOARD\":[{\"rank\":7,\"country\":\"ES\"}]}");
            Online.Seated(session);
            Transform canvas = ArenaManager.Instance.PlayerCanvas[0].transform;
            session.Until(() => canvas.Find("HUD/MyLevel/Background/Rank").GetComponent<Text>().text == "7", 2f, "the rank");
            Assert.Equal("ES", canvas.Find("HUD/Flag").GetComponent<Image>().sprite.name);
            Assert.Contains(SBJB2TEAchievements.ROCK_STAR, unlocked);

            // An empty turn maps to turn index 2, and the rival is the ranked winner.
            Online.MatchData("MATCH_FINISHED", string.Empty, winner: Online.RIVAL);
            Online.Update(session, () => Play.Me.MatchResult == SBJB2TEResultState.LOSER, "the defeat");
            // The defeat is counted under MARK_DEFEATS because the player chose Mark.
            Assert.Equal(1, Online.Sent("SUBMIT_RANKED_DEFEATS").GetInt("MARK_DEFEATS"));
            var wins = new List<object>();
            // Added after the defeat was handled, so it only catches a WIN notification repeated
            // in later frames.
            SBJB2TEEventsManager.AddListener(GameEvent.GameplayPlayerNotification, (e, p) => { if (SBJB2TEPlayerNotification.WIN.Equals(p[0])) wins.Add(p[1]); return false; });
            session.Until(() => ArenaManager.Instance.LeaderboardsWindow.activeSelf, 10f, "the leaderboards after the match");
            session.Step(3);
            Assert.Empty(wins); // the rival's win was counted once, at the end of the match
            session.AssertNoExceptions();
        }

        [Fact]
        public void AchievementRulesUnlockOnSteamDuringPlayIncludingTheDoubleDownOnes()
        {
            using var session = new Session(seed: 1, boot: false);
            // Set before Boot so the game starts on the Steam platform and reports achievements
            // there.
            Steamworks.SteamAPI.StandInRunning = true;
            session.Boot();
            Play.EnterSinglePlayerMatch(session);
            // Preset to 4 so that one doubled and won round makes the 5 expected below, together
            // with ACH_RISKY_GUY.
            GlobalManager.Instance.SavedGameData.AchievementsProgress.NumberOfDoubleDownWonRoundsInCurrentMatch = 4;
            Play.Bet(session);
            Play.UntilMyTurn(session);
            session.Input("x");
            Play.UntilDealerShows(session);
            session.Step(3);
            Assert.Equal(5, GlobalManager.Instance.SavedGameData.AchievementsProgress.NumberOfDoubleDownWonRoundsInCurrentMatch);
            Assert.Contains("ACH_RISKY_GUY", Steamworks.SteamUserStats.StandInAchievements);
            session.AssertNoExceptions();
        }

        [Fact]
        public void FiveBlackjacksAndFiveStraightWinsUnlockTheirAchievements()
        {
            using var session = new Session(seed: 2, boot: false);
            Steamworks.SteamAPI.StandInRunning = true;
            session.Boot();
            Play.ChooseMode(session, 3);
            Play.ChooseMark(session);
            session.Until(() => session.Selected == "Stage_USA_LAS_VEGAS", 1f, "the stages");
            session.Input("return");
            Play.UntilMatch(session);
            // Set once the arena is up so that each of the five deals gives a blackjack. Each of
            // those rounds is then won.
            OfflineServer.Instance.CheatForceMyPlayerInitialBJ = true;
            for (int round = 1; round <= 5; round++)
            {
                Play.Bet(session);
                Play.UntilDealerShows(session);
            }
            session.Step(3);
            Assert.Contains("ACH_LUCKY_ONE", Steamworks.SteamUserStats.StandInAchievements);
            Assert.Contains("ACH_UNBEATABLE", Steamworks.SteamUserStats.StandInAchievements);
            session.AssertNoExceptions();
        }

        [Fact]
        public void AchievementsOpenFromTheSocialMenuWhereThePlatformShowsThem()
        {
            using var session = new Session(boot: false);
            // Set before Boot so the achievements go to Play Games Services. The second "down"
            // from Leaderboards opens them.
            EngineHost.Platform = RuntimePlatform.Android;
            Online.Start();
            session.Boot();
            Online.LogIn(session);
            session.Input("down", "return");
            session.Until(() => session.Selected == "Button_LeaderBoards", 1f, "the social buttons");
            session.Input("down", "return");
            Assert.Equal(1, Prime31.PlayGameServices.StandInShowAchievementsCalls);

            SBJB2TEEventsManager.Send(GameEvent.UnlockAchievement, SBJB2TEAchievements.MILLIONAIRE);
            // MILLIONAIRE is reported under its Play Games id.
            Assert.Equal(new[] { "gpg_millionaire" }, Prime31.PlayGameServices.StandInUnlocked);
            session.AssertNoExceptions();
        }
    }
}

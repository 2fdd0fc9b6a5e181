/*
 * Drives online play from end to end. Each Fact opens a Session, scripts the server through
 * Online, and moves the game through its menus and arena with Play and keyed input. Each test then
 * checks two things: the requests recorded in GSTestServer.Sent, and the game's state, popups and
 * UI. Messages pushed with GSTestServer.Deliver are asserted on right after delivery in several
 * tests, so those checks rely on the game handling them before Deliver returns. Every test ends
 * with session.AssertNoExceptions().
 */
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SBJB2TE.Tests
{
    /// <summary>Online play over the GameSparks stand-in: login, matchmaking, the online match, chat and taunts.</summary>
    public class OnlineTests
    {
        /// <summary>
        /// mode counts downs from Button_SinglePlayer: 2 leads to VS_UNRANKED matchmaking and 1 to
        /// RANKED_MATCH, as the later asserts check.
        /// </summary>
        static void OpenOnlineMenu(Session session, int mode = 2)
        {
            Play.ChooseMode(session, mode);
            Play.ChooseMark(session);
            session.Until(() => MenusManager.Instance.onlineMenu.activeInHierarchy, 1f, "the online menu");
        }

        [Fact]
        public void LoggingInFromTheOnlineMenuEnablesOnlineFeaturesAndLooksForAMatch()
        {
            using var session = new Session();
            Online.Start();
            OpenOnlineMenu(session);
            // With no login done yet, the menu's popup key is expected to be LOGING_ERROR_MESSAGE.
            Assert.Equal("LOGING_ERROR_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            // Each input string is either a key name, "type <field> <text>" or "click <button>".
            session.Input("type InputField_UserName ann", "type InputField_Password secret", "click Button_Login");

            GSData login = GSTestServer.Sent.First(r => r.GetString("@class") == ".AuthenticationRequest");
            Assert.Equal("ann", login.GetString("userName"));
            Assert.Equal("secret", login.GetString("password"));
            // This is asserted with no wait, so the authentication answer must have arrived during
            // the Input call.
            Assert.True(GS.Authenticated);
            Assert.True(GlobalManager.Instance.OnlineFeaturesEnabled);
            // The account id arrives later than authentication, which is why this step is awaited.
            session.Until(() => GlobalManager.Instance.MyOnlineID == Online.ME, 1f, "the account");
            Assert.Equal("Ann", GlobalManager.Instance.MyUserName);

            session.Until(() => GSTestServer.Sent.Any(r => r.GetString("@class") == ".MatchmakingRequest"), 10f, "the matchmaking");
            Assert.Equal("VS_UNRANKED", GSTestServer.Sent.Last(r => r.GetString("@class") == ".MatchmakingRequest").GetString("matchShortCode"));
            // "mark" matches the character picked by ChooseMark.
            Assert.Equal("mark", Online.Sent("SET_PLAYER_SETTINGS").GetString("CHARACTER_NAME"));
            session.Until(() => GlobalManager.Instance.GetPopupTextKey() == "WAITING_FOR_MATCH_MESSAGE", 1f, "the waiting popup");
            session.AssertNoExceptions();
        }

        [Fact]
        public void WithTheServerDownTheOnlineMenuTriesToReconnectEveryTwoSecondsThenSaysSo()
        {
            using var session = new Session();
            // Online.Start is never called here, so no server answers any request.
            OpenOnlineMenu(session);
            session.Wait(12f);
            Assert.Equal("CONNECTING_SERVER_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            session.Until(() => GlobalManager.Instance.GetPopupTextKey() == "CONNECTING_SERVER_TIMEOUT_MESSAGE", 8f, "the timeout");
            // By the time the timeout popup shows, exactly nine reconnect attempts are expected in
            // the log.
            Assert.Equal(9, session.Log.Count(l => l.Contains("Reconnecting...")));
            session.Until(() => MenusManager.Instance.mainMenu.activeInHierarchy, 1f, "the main menu");
            session.AssertNoExceptions();
        }

        [Fact]
        public void RegisteringLogsInAndAnOutdatedBuildIsAskedToUpdate()
        {
            using var session = new Session();
            Online.Start("2,0,0,0");
            // The Registration answer echoes the request's displayName, so MyUserName becomes the
            // name passed to RegisterPlayer.
            GSTestServer.Answer("Registration", request => "{\"displayName\":\"" + request.GetString("displayName") + "\",\"newPlayer\":true}");
            GlobalManager.Instance.RegisterPlayer("bob", "secret");
            Assert.True(GS.Authenticated);
            Assert.Equal("bob", GlobalManager.Instance.MyUserName);

            Online.LogInWithoutCheck();
            // One Step is enough for the version check to turn online features off.
            session.Step();
            Assert.False(GlobalManager.Instance.OnlineFeaturesEnabled);
            Assert.False(GS.Available);
            Assert.Equal("UPDATE_GAME_TO_ENABLE_ONLINE_FEATURES_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            session.AssertNoExceptions();
        }

        [Fact]
        public void SteamSignsInWithItsTicketAndAndroidIsRefusedWhileNotSignedIn()
        {
            // Booting is held back so the Steam settings are in place before the platform is
            // detected at boot.
            using var session = new Session(boot: false);
            Steamworks.SteamAPI.StandInRunning = true;
            Steamworks.SteamFriends.StandInPersonaName = "SteamAnn";
            Online.Start();
            GSTestServer.Answer("SteamConnect", request => "{\"displayName\":\"SteamAnn\",\"userId\":\"" + Online.ME + "\"}");
            session.Boot();
            Assert.Equal(SBJB2TEPlatformRunning.PC_STEAM, GlobalManager.Instance.PlatformRunning);
            Assert.Equal("SteamAnn", GlobalManager.Instance.MyUserName);

            GlobalManager.Instance.LoginPlayer();
            // The SteamConnectRequest must carry exactly this session ticket.
            Assert.Equal("0102030405060708", GSTestServer.Sent.Last(r => r.GetString("@class") == ".SteamConnectRequest").GetString("sessionTicket"));
            Assert.True(GS.Authenticated);
            Assert.True(GlobalManager.Instance.OnlineFeaturesEnabled);

            Steamworks.SteamAPI.StandInRunning = false;
            EngineHost.Platform = RuntimePlatform.Android;
            // Restart is needed so the game detects Android as the new platform.
            session.Restart();
            Assert.Equal(SBJB2TEPlatformRunning.ANDROID, GlobalManager.Instance.PlatformRunning);
            GlobalManager.Instance.LoginPlayer();
            // On Android a login attempt that is not signed in ends with the login error popup.
            Assert.Equal("LOGING_ERROR_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            session.AssertNoExceptions();
        }
    
        /// <summary>
        /// This returns null until the game sends a MatchmakingRequest, which is what the Until
        /// calls poll for.
        /// </summary>
        static GSData LastMatchmaking() => GSTestServer.Sent.LastOrDefault(r => r.GetString("@class") == ".MatchmakingRequest");

        [Fact]
        public void MatchmakingWaitsForAMatchAndGoesBackToTheMenusWhenNoneIsFound()
        {
            using var session = new Session();
            Online.Start();
            Online.LogIn(session);
            OpenOnlineMenu(session, 1);
            session.Until(() => LastMatchmaking() != null, 5f, "the matchmaking");
            Assert.Equal("RANKED_MATCH", LastMatchmaking().GetString("matchShortCode"));
            Assert.Equal("WAITING_FOR_MATCH_MESSAGE", GlobalManager.Instance.GetPopupTextKey());

            // Telling the game that no match was found takes it back to the menus, with GS
            // unavailable and no popup left open.
            GSTestServer.Deliver("{\"@class\":\".MatchNotFoundMessage\"}");
            session.Until(() => MenusManager.isLoaded && MenusManager.Instance.mainMenu.activeInHierarchy, 2f, "the menus");
            Assert.False(GS.Available);
            Assert.False(GlobalManager.Instance.IsPopupOpened());
            session.AssertNoExceptions();
        }

        [Fact]
        public void NoMatchInTimeGivesWarmUpPlayUntilAMatchIsFound()
        {
            using var session = new Session();
            Online.Start();
            Online.LogIn(session);
            OpenOnlineMenu(session);
            session.Until(() => LastMatchmaking() != null, 5f, "the matchmaking");

            // While matchmaking waits, a local SIMPLY_BLACKJACK warm-up match loads within 10f,
            // not an online one.
            session.Until(() => ArenaManager.isLoaded && Play.Match?.MatchType == SBJB2TEMatchType.SIMPLY_BLACKJACK, 10f, "the warm-up");
            Assert.True(GlobalManager.Instance.IsWarmUpEnabled);
            Assert.False(Play.Match.IsOnline);
            Assert.Equal("Ann", Play.Me.DisplayName);
            // The wait gives the arena time to set WhatsupText before it is read.
            session.Wait(1f);
            Assert.Equal("WARM-UP MATCH", ArenaManager.Instance.WhatsupText.text);

            // The default VS_UNRANKED short code matches the unranked mode chosen in the menu.
            Online.MatchFound();
            session.Until(() => ArenaManager.isLoaded && Play.Match?.IsOnline == true, 3f, "the online match");
            Assert.Equal(SBJB2TEMatchType.VS_UNRANKED, Play.Match.MatchType);
            Assert.Equal(Online.MATCH, Online.Sent("PLAYER_MATCH_JOINED").GetString("MATCH_ID"));
            Assert.False(OfflineServer.isLoaded);
            // The players' characters follow the order of the participants in MatchFoundMessage,
            // ME first.
            Assert.Equal(new[] { SBJB2TECharacters.MARK, SBJB2TECharacters.KAMI }, Play.Match.GetPlayers().Select(p => p.Character));
            session.AssertNoExceptions();
        }
    
        [Fact]
        public void TheServersMatchDataIsShownAndThePlayersActionsAreSentAsEvents()
        {
            using var session = new Session();
            Online.EnterMatch(session);
            // Before any match data arrives, the game shows WAITING_PLAYERS_MESSAGE.
            Assert.Equal("WAITING_PLAYERS_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            Online.MatchData("WAITING_BETS", Online.ME, coins: "\"u1\":\"1000\",\"u2\":\"900\"");
            session.Until(() => Play.Match.MatchState == SBJB2TEMatchState.WAITING_BETS && Play.Me.IsSitting, 6f, "the match's data");
            Assert.False(GlobalManager.Instance.IsPopupOpened());
            // The rival sits at tableSlots index 1, and its coins string "900" becomes the int
            // 900.
            Assert.Equal(1, Play.Match.GetPlayerByUserID(Online.RIVAL).TableSlot);
            Assert.Equal(900, Play.Match.GetPlayerByUserID(Online.RIVAL).Coins);

            Play.Bet(session, 100);
            GSData bet = Online.Sent("SET_BET");
            Assert.Equal(Online.MATCH, bet.GetString("MATCH_ID"));
            Assert.Equal(150, bet.GetInt("AMOUNT"));

            // The dealer's first card is an ace, and the test waits for the insurance overlay. The
            // rival's split hand and insurance only feed the asserts below.
            Online.MatchData("PLAYING", Online.ME, cards: "\"u1\":\"9S|7D\",\"u2\":\"XC|8H\"", dealer: "\"AS\",\"5H\"",
                             bets: "\"u1\":\"150\",\"u2\":\"200\"", coins: "\"u1\":\"850\",\"u2\":\"700\"",
                             split: "\"u2\":\"8C|3D\"", insurance: "\"u2\":\"100\"");
            Online.Update(session, () => ArenaManager.Instance.InsuranceOverlayGO.activeInHierarchy, "the insurance offer");
            Player rival = Play.Match.GetPlayerByUserID(Online.RIVAL);
            // Each card becomes its rank character plus the first letter of its suit's enum name,
            // so the hand reads back as the "9S|7D" sent.
            Assert.Equal(new[] { "9S", "7D" }, Play.Me.MainHand.Select(c => SBJB2TEUtils.CardCharFromType(c.Type) + c.Suit.ToString().Substring(0, 1)));
            Assert.Equal(2, rival.TotalCardsInSplittedHand);
            Assert.Equal(100, rival.InsuranceBet);
            Assert.Equal(200, rival.Bet);
            // 9 + 7 gives a hand value of 16.
            Assert.Equal(16, Play.Me.GetHandValue(true));
            Assert.Equal(2, Play.Match.DealerCards.Count);

            // Each click is expected to send a PLAYER_ACTION event with the matching ACTION and
            // MATCH_ID.
            session.Input("click Button_NoInsurance", "click Button_Hit", "click Button_Double", "click Button_Stand");
            foreach (string action in new[] { "INSURANCE_NO", "HIT", "DOUBLE", "STAND" })
                Assert.Equal(Online.MATCH, Online.SentAction(action).GetString("MATCH_ID"));

            // Round 2 deals ME a pair of eights, and the test waits for the split overlay.
            Online.MatchData("PLAYING", Online.ME, cards: "\"u1\":\"8S|8D\",\"u2\":\"XC|8H\"", dealer: "\"KS\",\"5H\"",
                             bets: "\"u1\":\"150\",\"u2\":\"200\"", coins: "\"u1\":\"850\",\"u2\":\"700\"", round: 2);
            Online.Update(session, () => ArenaManager.Instance.SplitOverlayGO.activeInHierarchy, "the split offer");
            Assert.Equal(2, Play.Match.NumRound);
            // "a" accepts the split offer, which sends the SPLIT action.
            session.Input("a");
            Assert.NotNull(Online.SentAction("SPLIT"));
            session.AssertNoExceptions();
        }
    
        [Fact]
        public void PlayersLeaveAndJoinTheRankedWinnerWinsAndTheExitIsSent()
        {
            using var session = new Session();
            Online.EnterMatch(session);
            Online.Seated(session);
            // PlayerCanvas[1] belongs to seat 1, which is RIVAL's slot in the match data.
            PlayerCanvasController rivalCanvas = ArenaManager.Instance.PlayerCanvas[1].GetComponent<PlayerCanvasController>();
            Assert.Equal("Bob", rivalCanvas.transform.Find("HUD/Bar/Character_Name").GetComponent<Text>().text);

            // The updated participant list drops RIVAL and adds u3 playing greg, and the asserts
            // that follow run without stepping.
            GSTestServer.Deliver("{\"@class\":\".MatchUpdatedMessage\",\"participants\":[" + Online.Participant(Online.ME, "Ann", "mark") + "," + Online.Participant("u3", "Cid", "greg") + "]}");
            Assert.False(Play.Match.HasPlayerByID(Online.RIVAL));
            Assert.Equal(SBJB2TECharacters.GREG, Play.Match.GetPlayerByUserID("u3").Character);

            // An empty turn maps to index 2, and ME is named as the ranked winner.
            Online.MatchData("MATCH_FINISHED", string.Empty, winner: Online.ME);
            Online.Update(session, () => Play.Match.MatchState == SBJB2TEMatchState.MATCH_FINISHED, "the end of the match");
            // Two steps are given before the match result is read.
            session.Step(2);
            Assert.Equal(SBJB2TEResultState.WINNER, Play.Me.MatchResult);
            // The win is counted under MARK_WINS because ME plays Mark.
            Assert.Equal(1, Online.Sent("SUBMIT_RANKED_WINS").GetInt("MARK_WINS"));
            session.Until(() => ArenaManager.Instance.LeaderboardsWindow.activeSelf, 10f, "the leaderboards after the match");

            // "start" then "a" leaves the match, and the game sends PLAYER_MATCH_EXIT for MATCH.
            session.Input("start", "a");
            Assert.Equal(Online.MATCH, Online.Sent("PLAYER_MATCH_EXIT").GetString("MATCH_ID"));
            session.Until(() => MenusManager.isLoaded && MenusManager.Instance.mainMenu.activeInHierarchy, 2f, "the menus");
            session.AssertNoExceptions();
        }

        [Fact]
        public void ALostAuthorizationTakesThePlayerBackToTheMenus()
        {
            using var session = new Session();
            Online.EnterMatch(session);
            Online.Seated(session);
            // After GS.Reset, the next MatchDetails answer is a NOTAUTHORIZED error, and Update
            // makes the game ask for it.
            GS.Reset();
            GSTestServer.Answer("MatchDetails", request => "{\"error\":{\"authentication\":\"NOTAUTHORIZED\"}}");
            Online.Update(session, () => GlobalManager.Instance.GetPopupTextKey() == "ONLINE_AUTHORIZATION_LOST", "the lost authorization");
            session.Input("a");
            session.Until(() => MenusManager.isLoaded && MenusManager.Instance.mainMenu.activeInHierarchy, 2f, "the menus");
            session.AssertNoExceptions();
        }

        [Fact]
        public void ChatAndTauntsGoToTheServerAndComeBackToThePlayersCanvas()
        {
            using var session = new Session();
            Online.EnterMatch(session);
            Online.Seated(session);
            // "l" opens the chat, the text is typed, and "a" sends it; the chat window is expected
            // to close afterwards.
            session.Input("l", "type InputField_Chat good luck", "a");
            Assert.Equal("good luck", Online.Sent("PLAYER_CHAT").GetString("TEXT"));
            Assert.False(ArenaManager.Instance.UIChatWindow.activeSelf);
            // The taunt button becomes clickable only after a delay, awaited here for up to 10f.
            session.Until(() => ArenaManager.Instance.TauntButton.GetComponent<Button>().interactable, 10f, "the taunt");
            session.Input("r");
            Assert.Equal(Online.MATCH, Online.Sent("PLAYER_TAUNT").GetString("MATCH_ID"));

            Transform rival = ArenaManager.Instance.PlayerCanvas[1].transform;
            // A chat message has the form CHAT|user|text, and the rival's balloon shows the text
            // in uppercase.
            GSTestServer.Deliver("{\"@class\":\".ScriptMessage\",\"data\":{\"Message\":\"CHAT|u2|see you\"}}");
            Assert.True(rival.Find("ChatBalloon").gameObject.activeSelf);
            Assert.Equal("SEE YOU", rival.Find("ChatBalloon/Text").GetComponent<Text>().text);
            // A message of the form TAUNT|user plays the "taunt" animation on that user's canvas.
            GSTestServer.Deliver("{\"@class\":\".ScriptMessage\",\"data\":{\"Message\":\"TAUNT|u2\"}}");
            Assert.Equal("taunt", rival.Find("Character").GetComponent<AnimationController>().CurrentAnimation);
            session.AssertNoExceptions();
        }
    }
}

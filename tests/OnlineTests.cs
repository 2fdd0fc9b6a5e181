using System.Linq;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SBJB2TE.Tests
{
    /// <summary>Online play over the GameSparks stand-in: J12 login, J13 matchmaking, J14 the online match, J15 chat and taunts.</summary>
    public class OnlineTests
    {
        static void OpenOnlineMenu(Session session, int mode = 2)
        {
            Play.ChooseMode(session, mode);
            session.Until(() => MenusManager.Instance.playerSelectionMenu.activeInHierarchy, 1f, "the character selection");
            session.Input("right", "right", "return");
            session.Until(() => MenusManager.Instance.onlineMenu.activeInHierarchy, 1f, "the online menu");
        }

        [Fact]
        public void LoggingInFromTheOnlineMenuEnablesOnlineFeaturesAndLooksForAMatch()
        {
            using var session = new Session();
            Online.Start();
            OpenOnlineMenu(session);
            Assert.Equal("LOGING_ERROR_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            session.Input("type InputField_UserName ann", "type InputField_Password secret", "click Button_Login");

            GSData login = GSTestServer.Sent.First(r => r.GetString("@class") == ".AuthenticationRequest");
            Assert.Equal("ann", login.GetString("userName"));
            Assert.Equal("secret", login.GetString("password"));
            Assert.True(GS.Authenticated);
            Assert.True(GlobalManager.Instance.OnlineFeaturesEnabled);
            session.Until(() => GlobalManager.Instance.MyOnlineID == Online.ME, 1f, "the account");
            Assert.Equal("Ann", GlobalManager.Instance.MyUserName);

            session.Until(() => GSTestServer.Sent.Any(r => r.GetString("@class") == ".MatchmakingRequest"), 10f, "the matchmaking");
            Assert.Equal("VS_UNRANKED", GSTestServer.Sent.Last(r => r.GetString("@class") == ".MatchmakingRequest").GetString("matchShortCode"));
            Assert.Equal("mark", Online.Sent("SET_PLAYER_SETTINGS").GetString("CHARACTER_NAME"));
            session.Until(() => GlobalManager.Instance.GetPopupTextKey() == "WAITING_FOR_MATCH_MESSAGE", 1f, "the waiting popup");
            session.AssertNoExceptions();
        }

        [Fact]
        public void RegisteringLogsInAndAnOutdatedBuildIsAskedToUpdate()
        {
            using var session = new Session();
            Online.Start("2,0,0,0");
            GSTestServer.Answer("Registration", request => "{\"displayName\":\"" + request.GetString("displayName") + "\",\"newPlayer\":true}");
            GlobalManager.Instance.RegisterPlayer("bob", "secret");
            Assert.True(GS.Authenticated);
            Assert.Equal("bob", GlobalManager.Instance.MyUserName);

            Online.LogInWithoutCheck();
            session.Step();
            Assert.False(GlobalManager.Instance.OnlineFeaturesEnabled);
            Assert.False(GS.Available);
            Assert.Equal("UPDATE_GAME_TO_ENABLE_ONLINE_FEATURES_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            session.AssertNoExceptions();
        }

        [Fact]
        public void SteamSignsInWithItsTicketAndAndroidIsRefusedWhileNotSignedIn()
        {
            using var session = new Session(boot: false);
            Steamworks.SteamAPI.StandInRunning = true;
            Steamworks.SteamFriends.StandInPersonaName = "SteamAnn";
            Online.Start();
            GSTestServer.Answer("SteamConnect", request => "{\"displayName\":\"SteamAnn\",\"userId\":\"" + Online.ME + "\"}");
            session.Boot();
            Assert.Equal(SBJB2TEPlatformRunning.PC_STEAM, GlobalManager.Instance.PlatformRunning);
            Assert.Equal("SteamAnn", GlobalManager.Instance.MyUserName);

            GlobalManager.Instance.LoginPlayer();
            Assert.Equal("0102030405060708", GSTestServer.Sent.Last(r => r.GetString("@class") == ".SteamConnectRequest").GetString("sessionTicket"));
            Assert.True(GS.Authenticated);
            Assert.True(GlobalManager.Instance.OnlineFeaturesEnabled);

            Steamworks.SteamAPI.StandInRunning = false;
            EngineHost.Platform = RuntimePlatform.Android;
            session.Restart();
            Assert.Equal(SBJB2TEPlatformRunning.ANDROID, GlobalManager.Instance.PlatformRunning);
            GlobalManager.Instance.LoginPlayer();
            Assert.Equal("LOGING_ERROR_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            session.AssertNoExceptions();
        }
    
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

            session.Until(() => ArenaManager.isLoaded && Play.Match?.MatchType == SBJB2TEMatchType.SIMPLY_BLACKJACK, 10f, "the warm-up");
            Assert.True(GlobalManager.Instance.IsWarmUpEnabled);
            Assert.False(Play.Match.IsOnline);
            Assert.Equal("Ann", Play.Me.DisplayName);
            session.Wait(1f);
            Assert.Equal("WARM-UP MATCH", ArenaManager.Instance.WhatsupText.text);

            Online.MatchFound();
            session.Until(() => ArenaManager.isLoaded && Play.Match?.IsOnline == true, 3f, "the online match");
            Assert.Equal(SBJB2TEMatchType.VS_UNRANKED, Play.Match.MatchType);
            Assert.Equal(Online.MATCH, Online.Sent("PLAYER_MATCH_JOINED").GetString("MATCH_ID"));
            Assert.False(OfflineServer.isLoaded);
            Assert.Equal(new[] { SBJB2TECharacters.MARK, SBJB2TECharacters.KAMI }, Play.Match.GetPlayers().Select(p => p.Character));
            session.AssertNoExceptions();
        }
    }
}

/*
 * Plays the server for the online tests. Start registers canned JSON answers on GSTestServer by
 * request or event key. MatchFound, Update and MatchData feed the game its match messages and
 * data, and Sent and SentAction read back the requests the game recorded. The ids ME, RIVAL and
 * MATCH tie these together, so the game sees itself at seat 0 and the rival at seat 1 of match
 * "m1". Start must come before LogIn or EnterMatch, since the login waits on the Authentication
 * answer.
 */
using System.Linq;
using GameSparks.Core;
using Xunit;

namespace SBJB2TE.Tests
{
    /// <summary>The GameSparks server as the tests play it: its answers and its messages, in the server's JSON.</summary>
    public static class Online
    {
        public const string ME = "u1";
        public const string RIVAL = "u2";
        public const string MATCH = "m1";

        /// <summary>The server up, answering a login for "ann" and the minimum version 1.1.0.0.</summary>
        public static void Start(string minimumVersion = "1,1,0,0")
        {
            // minimumVersion must hold four comma-separated parts, which are written unquoted as
            // JSON numbers; "2,0,0,0" gives VERSION_MAJOR 2 and zeros for the rest.
            string[] v = minimumVersion.Split(',');
            GSTestServer.Start();
            // Authentication and AccountDetails return the same name and userId ME, so after login
            // MyOnlineID becomes "u1", which LogIn waits for.
            GSTestServer.Answer("Authentication", request => "{\"displayName\":\"Ann\",\"userId\":\"" + ME + "\"}");
            GSTestServer.Answer("AccountDetails", request => "{\"displayName\":\"Ann\",\"userId\":\"" + ME + "\"}");
            // The doubled braces in the interpolated string come out as literal JSON braces around
            // scriptData.
            GSTestServer.Answer("GET_MIN_GAME_VERSION_SUPPORTED", request =>
                $"{{\"scriptData\":{{\"VERSION_MAJOR\":{v[0]},\"VERSION_MINOR\":{v[1]},\"VERSION_BUILD\":{v[2]},\"VERSION_REVISION\":{v[3]}}}}}");
            // Each of these keys gets an empty JSON object as its answer; MatchDetails is not
            // among them and is set by MatchData.
            foreach (string key in new[] { "Matchmaking", "SET_PLAYER_SETTINGS", "PLAYER_MATCH_JOINED", "SET_BET", "PLAYER_ACTION", "PLAYER_CHAT", "PLAYER_TAUNT", "PLAYER_MATCH_EXIT", "UPDATE_15_SECONDS" })
                GSTestServer.Answer(key, request => "{}");
        }

        public static void LogIn(Session session)
        {
            GlobalManager.Instance.LoginPlayer("ann", "secret");
            // The wait needs both the account id and OnlineFeaturesEnabled, and allows up to 2f.
            session.Until(() => GlobalManager.Instance.MyOnlineID == ME && GlobalManager.Instance.OnlineFeaturesEnabled, 2f, "the login");
        }

        /// <summary>A login as the online menu does it, answered at once.</summary>
        public static void LogInWithoutCheck() => GlobalManager.Instance.LoginPlayer("ann", "secret");

        /// <summary>
        /// ME comes first as Ann playing mark and RIVAL second as Bob playing kami, and the tests
        /// check the players' characters in that order.
        /// </summary>
        public static void MatchFound(string shortCode = "VS_UNRANKED") =>
            GSTestServer.Deliver("{\"@class\":\".MatchFoundMessage\",\"matchId\":\"" + MATCH + "\",\"matchShortCode\":\"" + shortCode + "\",\"participants\":["
                                 + Participant(ME, "Ann", "mark") + "," + Participant(RIVAL, "Bob", "kami") + "]}");

        /// <summary>
        /// The character goes in lowercase under scriptData.character.
        /// </summary>
        public static string Participant(string id, string name, string character) =>
            "{\"id\":\"" + id + "\",\"displayName\":\"" + name + "\",\"scriptData\":{\"character\":\"" + character + "\"}}";

        /// <summary>The match's data as the server keeps it; the game asks for it with MatchDetailsRequest.</summary>
        public static void MatchData(string state, string turn, string cards = "", string dealer = "", string bets = "", string coins = "",
                                     string split = "", string insurance = "", string winner = null, int round = 1)
        {
            // ME maps to 0, RIVAL to 1, and anything else maps to 2, the first null slot in
            // tableSlots. For example, the empty turn at the end of a match gives 2.
            string turnIndex = turn == ME ? "0" : turn == RIVAL ? "1" : "2";
            // cards, bets, coins, split and insurance are raw JSON object members spliced between
            // braces. A caller passes "\"u1\":\"1000\"", and an empty string yields {}. A null
            // winner is written as JSON null.
            string json = "{\"matchId\":\"" + MATCH + "\",\"opponents\":[{\"id\":\"" + RIVAL + "\"}],\"matchData\":{\"roundNumber\":" + round
                + ",\"tableSlots\":[\"" + ME + "\",\"" + RIVAL + "\",null,null],\"playersPlayingRound\":[\"" + ME + "\",\"" + RIVAL + "\"]"
                + ",\"playerTurnIndex\":" + turnIndex + ",\"playerTurn\":\"" + turn + "\""
                + ",\"playerCards\":{" + cards + "},\"playerSplittedCards\":{" + split + "},\"dealerCards\":[" + dealer + "]"
                + ",\"bets\":{" + bets + "},\"playerCoins\":{" + coins + "},\"playerInsurance\":{" + insurance + "}"
                + ",\"rankedWinner\":" + (winner == null ? "null" : "\"" + winner + "\"") + ",\"state\":\"" + state + "\"}}";
            // The lambda ignores the request and returns the same captured JSON on every
            // MatchDetails call.
            GSTestServer.Answer("MatchDetails", request => json);
        }

        /// <summary>Logged in, a World Championship match found, and its arena up.</summary>
        public static void EnterMatch(Session session, string shortCode = "RANKED_MATCH")
        {
            Start();
            LogIn(session);
            // The count of downs in ChooseMode is 1 for RANKED_MATCH and 2 for any other short
            // code.
            Play.ChooseMode(session, shortCode == "RANKED_MATCH" ? 1 : 2);
            Play.ChooseMark(session);
            // MatchFound is delivered only once the game has sent its MatchmakingRequest.
            session.Until(() => GSTestServer.Sent.Any(r => r.GetString("@class") == ".MatchmakingRequest"), 5f, "the matchmaking");
            MatchFound(shortCode);
            session.Until(() => ArenaManager.isLoaded && Play.Match?.IsOnline == true, 3f, "the online match");
        }

        /// <summary>The players seated and waiting for bets.</summary>
        public static void Seated(Session session)
        {
            // Coins are sent as strings, and the game reads the rival's "900" as 900.
            MatchData("WAITING_BETS", ME, coins: "\"u1\":\"1000\",\"u2\":\"900\"");
            session.Until(() => Play.Match.MatchState == SBJB2TEMatchState.WAITING_BETS && Play.Me.IsSitting, 6f, "the match's data");
        }

        /// <summary>The server tells the game to ask for the match's data now.</summary>
        public static void Update(Session session, System.Func<bool> until, string what)
        {
            // A ScriptMessage whose Message is "update" makes the game fetch MatchDetails again
            // and so pick up the latest MatchData.
            GSTestServer.Deliver("{\"@class\":\".ScriptMessage\",\"data\":{\"Message\":\"update\"}}");
            session.Until(until, 5f, what);
        }

        /// <summary>The last event of this key that the game sent.</summary>
        public static GSData Sent(string eventKey) =>
            GSTestServer.Sent.LastOrDefault(r => r.GetString("eventKey") == eventKey);

        /// <summary>
        /// Both the event key and the ACTION must match; the result is null if no such event was
        /// sent.
        /// </summary>
        public static GSData SentAction(string action) =>
            GSTestServer.Sent.LastOrDefault(r => r.GetString("eventKey") == "PLAYER_ACTION" && r.GetString("ACTION") == action);
    }
}

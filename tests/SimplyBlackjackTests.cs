/*
 * Plays one Simply Blackjack stage through console input on seed 2. It picks mode 3 and Mark,
 * moves along the stage list, goes all in and stands, and then checks the points report sent to
 * the test server. When the player runs out of coins, the spin wheel opens and pays by the colour
 * on screen under its arrow. A blank screen pays nothing, while painting item 3's colour there
 * pays that item's coins. After that the match goes back to waiting for bets with the player
 * seated.
 */
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace SBJB2TE.Tests
{
    /// <summary>Simply Blackjack: the stage selection, play alone, the coin record, and the spin wheel when broke.</summary>
    public class SimplyBlackjackTests
    {
        [Fact]
        public void AStageIsPlayedUntilBrokeThenTheWheelGivesTheCoinsOfTheColourUnderItsArrow()
        {
            using var session = new Session(seed: 2);
            Play.ChooseMode(session, 3);
            Play.ChooseMark(session);
            session.Until(() => session.Selected == "Stage_USA_LAS_VEGAS", 1f, "the stages");
            session.Input("right");
            Assert.Equal("Stage_COLOMBIA", session.Selected);
            // From Colombia, two steps left pass Las Vegas and land on the stage before it, which
            // the assert below shows is Washington.
            session.Input("left", "left", "return");
            Play.UntilMatch(session);
            Assert.Equal(SBJB2TEMatchType.SIMPLY_BLACKJACK, Play.Match.MatchType);
            Assert.Equal(SBJB2TECountry.USA_WASHINGTON, Play.Match.Location);
            Assert.Equal(1, Play.Match.NumberOfPlayersPlaying);

            Play.UntilMyBet(session);
            session.Input("click Button_AllIn", "click Button_AcceptBet");
            Play.UntilMyTurn(session);
            session.Input("click Button_Stand");
            Play.UntilDealerShows(session);
            GSData report = GSTestServer.Sent.Last();
            Assert.Equal("SUBMIT_SIMPLYBJ_POINTS", report.GetString("eventKey"));
            // The last message sent to the server is the points submission, and it carries 1000
            // POINTS.
            Assert.Equal(1000, report.GetInt("POINTS"));

            GameObject wheel = ArenaManager.Instance.SpinWheelWindow;
            session.Until(() => wheel.activeSelf, 10f, "the spin wheel");
            // All in and then a lost hand leaves zero coins, which is what opens the wheel.
            Assert.Equal(0, Play.Me.Coins);
            SpinWheelCanvasController controller = wheel.GetComponent<SpinWheelCanvasController>();
            session.Input("a"); // the blank screen has no item's colour under the arrow
            Assert.False(controller.SpinButtonGO.activeSelf);
            session.Until(() => controller.SpinButtonGO.activeSelf, 10f, "the wheel ready again");
            Assert.Equal(0, Play.Me.Coins);
            SpinWheelItem item = SBJB2TE.Host.Game.WheelItems[3];
            Vector3 arrow = controller.RewardReference.transform.position;
            // Paints a 40 by 40 square centred on the arrow's position, in the colour of item 3.
            EngineHost.PaintScreen((int)arrow.x - 20, (int)arrow.y - 20, 40, 40, item.Color);
            session.Input("a");
            session.Until(() => Play.Me.Coins == item.Coins, 10f, "the reward");
            Assert.Equal("YOU WIN 1000 COINS!", ArenaManager.Instance.OverlayNotificationGO.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
            session.Until(() => !wheel.activeSelf && Play.Match.MatchState == SBJB2TEMatchState.WAITING_BETS && Play.Me.IsSitting, 15f, "the match going on");
            session.AssertNoExceptions();
        }
    }
}

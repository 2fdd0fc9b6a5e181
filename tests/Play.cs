using System.Linq;
using UnityEngine;
using Xunit;

namespace SBJB2TE.Tests
{
    /// <summary>Steps of a match played as a user plays it: keys and clicks, frames until the game gets there.</summary>
    public static class Play
    {
        /// <summary>
        /// These are read anew on each access, so they follow whatever match is current.
        /// </summary>
        public static SBJB2TEMatch Match => GlobalManager.Instance.CurrentMatch;
        public static Player Me => Match.GetPlayerByUserID(GlobalManager.Instance.MyID);
        /// <summary>
        /// This is the first player that is not Me, compared by reference. With more than two
        /// players it is just the first of the others.
        /// </summary>
        public static Player Opponent => Match.GetPlayers().First(p => p != Me);

        /// <summary>Main menu to the arena: start game, single player, Mark, play.</summary>
        public static void EnterSinglePlayerMatch(Session session)
        {
            // Zero downs means the Single player button, which the modes menu selects first.
            ChooseMode(session, 0);
            ChooseMark(session);
            session.Until(() => MenusManager.Instance.singlePlayerMap.activeInHierarchy, 1f, "the single player map");
            session.Input("return");
            // The 5 s limit covers loading the arena scene.
            UntilMatch(session);
        }

        /// <summary>The arena up and its match taking bets.</summary>
        public static void UntilMatch(Session session) =>
            session.Until(() => ArenaManager.isLoaded && Match?.MatchState == SBJB2TEMatchState.WAITING_BETS, 5f, "the match");

        /// <summary>Mark, two characters right of the first, in the character selection.</summary>
        public static void ChooseMark(Session session)
        {
            session.Until(() => MenusManager.Instance.playerSelectionMenu.activeInHierarchy, 1f, "the character selection");
            // Two rights from the first character reach Mark.
            session.Input("right", "right", "return");
        }

        /// <summary>Start game, then the mode at this place among the modes' buttons.</summary>
        public static void ChooseMode(Session session, int downs)
        {
            session.Input("return");
            // Keys sent before the modes menu takes focus would still act on the main buttons.
            session.Until(() => session.Selected == "Button_SinglePlayer", 1f, "the game modes");
            for (int i = 0; i < downs; i++) session.Input("down");
            session.Input("return");
        }

        /// <summary>
        /// The bet button must be active as well as the state being right, so the clicks that
        /// follow have a target.
        /// </summary>
        public static void UntilMyBet(Session session) =>
            session.Until(() => Match.MatchState == SBJB2TEMatchState.WAITING_BETS && GlobalManager.Instance.IsPlayerTurn()
                                && ArenaManager.Instance.IsGameLogicRunning && ArenaManager.Instance.AcceptBetGO.activeInHierarchy, 20f, "my bet");

        public static void UntilMyTurn(Session session) =>
            session.Until(() => Match.MatchState == SBJB2TEMatchState.PLAYING && GlobalManager.Instance.IsPlayerTurn()
                                && ArenaManager.Instance.IsGameLogicRunning && ArenaManager.Instance.StandButtonGO.activeInHierarchy, 20f, "my turn");

        public static void UntilDealerShows(Session session) =>
            session.Until(() => Match.MatchState == SBJB2TEMatchState.SHOWING_DEALER_CARDS, 30f, "the dealer's cards");

        /// <summary>Bets with the coin buttons and accepts.</summary>
        public static void Bet(Session session, params int[] coins)
        {
            UntilMyBet(session);
            // Coin buttons are named Coin plus their value. With no coins given, only the accept
            // is clicked.
            foreach (int coin in coins) session.Input("click Coin" + coin);
            session.Input("click Button_AcceptBet");
        }

        /// <summary>The map's PLAY, then a match of one round (RoundMax 1): my bet and my stand, until the dialog after it.</summary>
        public static void MatchStandingUntilTheDialog(Session session)
        {
            session.Input("return");
            UntilMatch(session);
            Bet(session);
            UntilMyTurn(session);
            session.Input("click Button_Stand");
            // The 30 s limit covers the dealer's play and the return to the menus.
            session.Until(() => MenusManager.isLoaded && MenusManager.Instance.dialogSinglePlayer.activeInHierarchy, 30f, "the dialog");
        }

        public static Sprite DealerCard(int index) =>
            ArenaManager.Instance.DealerCanvas.transform.Find("CardsDealer/Card" + index).GetComponent<UnityEngine.UI.Image>().sprite;

        /// <summary>
        /// int.Parse throws if the canvas text is not a plain integer.
        /// </summary>
        public static int Coins(string canvas) => int.Parse(Session.Find<UnityEngine.UI.Text>(canvas).text);
    }
}

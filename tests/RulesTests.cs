/*
 * Checks the rule code directly, mostly without booting the player. It covers the event bus's
 * priority order, consuming and deferred listener changes, the deck's dealing and reshuffle, hand
 * values, blackjack and split checks, and a saved game's round trip through the save folder. Facts
 * that touch static state open a Session with boot: false, so the game's statics and folders start
 * fresh and the folder is deleted on dispose.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace SBJB2TE.Tests
{
    /// <summary>The rules the match rests on: the event bus, the deck, hand values and the saved game.</summary>
    public class RulesTests
    {
        /// <summary>
        /// Records the listener's name in call order and returns consume; a true return marks the
        /// event consumed, which stops the listeners after it and makes Send return true.
        /// </summary>
        static bool Listener(List<string> calls, string name, bool consume)
        {
            calls.Add(name);
            return consume;
        }

        [Fact]
        public void EventBusCallsListenersByPriorityUntilOneConsumesTheEvent()
        {
            using var session = new Session(boot: false);
            var calls = new List<string>();
            // Registered out of order on purpose: the calls come out as Highest, then High, then
            // the default priority. Low never runs because the default-priority listener consumes
            // first.
            SBJB2TEEventsManager.AddListener(GameEvent.NewRound, (e, p) => Listener(calls, "low", false), SBJB2TEEventsManager.Priority.Low);
            SBJB2TEEventsManager.AddListener(GameEvent.NewRound, (e, p) => Listener(calls, "highest", false), SBJB2TEEventsManager.Priority.Highest);
            SBJB2TEEventsManager.AddListener(GameEvent.NewRound, (e, p) => Listener(calls, "medium", true));
            // The last argument makes this listener one-shot: it runs on the first send and is
            // missing from the second trace.
            SBJB2TEEventsManager.AddListener(GameEvent.NewRound, (e, p) => Listener(calls, "once", false), SBJB2TEEventsManager.Priority.High, true);

            Assert.True(SBJB2TEEventsManager.Send(GameEvent.NewRound, 1));
            Assert.Equal(new[] { "highest", "once", "medium" }, calls);

            calls.Clear();
            SBJB2TEEventsManager.Send(GameEvent.NewRound, 2);
            Assert.Equal(new[] { "highest", "medium" }, calls);
            // No listener is registered for EndMatch in this unbooted session, so nothing consumes
            // it and Send returns false.
            Assert.False(SBJB2TEEventsManager.Send(GameEvent.EndMatch));
        }

        [Fact]
        public void EventBusDefersListenersAddedOrRemovedWhileSending()
        {
            using var session = new Session(boot: false);
            var calls = new List<string>();
            SBJB2TEEventsManager.Callback late = (e, p) => Listener(calls, "late", false);
            SBJB2TEEventsManager.Callback removed = (e, p) => Listener(calls, "removed", false);
            // While the first send runs, this listener adds "late" and removes "removed". The
            // first trace still calls "removed" and not "late", so changes made during a send only
            // take effect after it ends.
            SBJB2TEEventsManager.AddListener(GameEvent.NewRound, (e, p) =>
            {
                calls.Add("first");
                SBJB2TEEventsManager.AddListener(GameEvent.NewRound, late);
                SBJB2TEEventsManager.RemoveListener(GameEvent.NewRound, removed);
                return false;
            }, SBJB2TEEventsManager.Priority.Highest);
            SBJB2TEEventsManager.AddListener(GameEvent.NewRound, removed);

            SBJB2TEEventsManager.Send(GameEvent.NewRound, 1);
            Assert.Equal(new[] { "first", "removed" }, calls);

            calls.Clear();
            SBJB2TEEventsManager.Send(GameEvent.NewRound, 2);
            Assert.Equal(new[] { "first", "late" }, calls);

            // A listener that throws ends its send, and the next changes are applied at once again
            SBJB2TEEventsManager.AddListener(GameEvent.EndMatch, (e, p) => throw new System.InvalidOperationException());
            // The exception reaches the caller of Send, so the send ends there.
            Assert.Throws<System.InvalidOperationException>(() => SBJB2TEEventsManager.Send(GameEvent.EndMatch));
            // Added after the throw and applied at once. At Highest priority it runs before the
            // throwing listener and consumes the event, so the next Send returns true and never
            // reaches the thrower.
            SBJB2TEEventsManager.AddListener(GameEvent.EndMatch, (e, p) => Listener(calls, "after", true), SBJB2TEEventsManager.Priority.Highest);
            Assert.True(SBJB2TEEventsManager.Send(GameEvent.EndMatch));
        }

        [Fact]
        public void DeckDealsEachCardOnceThenShufflesItself()
        {
            using var session = new Session(boot: false);
            Assert.Equal("AC", DeckModule.GetNextCard()); // the new deck deals in order until it is shuffled
            DeckModule.Shuffle();
            // After the shuffle, the first 52 draws empty the deck and the next 52 come from a
            // deck that has shuffled itself again.
            List<string> first = Enumerable.Range(0, 52).Select(i => DeckModule.GetNextCard()).ToList();
            List<string> second = Enumerable.Range(0, 52).Select(i => DeckModule.GetNextCard()).ToList();

            Assert.Equal(52, first.Distinct().Count());
            Assert.All(first, card => Assert.Equal(2, card.Length));
            Assert.Equal(first.OrderBy(c => c), second.OrderBy(c => c));
            Assert.NotEqual(first, second);
        }

        /// <summary>
        /// Builds a player seated at seat 0 and adds each card with true. The blackjack fact adds a
        /// third card with false instead, after which HasBlackjack is false.
        /// </summary>
        static Player Hand(params string[] cards)
        {
            var player = new Player("0", "Mark", SBJB2TECharacters.MARK);
            player.SitOnTable(0);
            foreach (string card in cards) player.AddCard(new Card(card), true);
            return player;
        }

        /// <summary>
        /// For example, "AS", "5D", "QH" would be 11 + 5 + 10 = 26, so the ace drops to 1 for 16.
        /// Two aces give 11 + 1 = 12. "KH", "QD", "2C" has no ace to lower and stays at the bust
        /// total of 22.
        /// </summary>
        [Theory]
        [InlineData(21, "AS", "KH")]
        [InlineData(12, "AS", "AD")]
        [InlineData(16, "AS", "5D", "QH")]
        [InlineData(22, "KH", "QD", "2C")]
        public void HandValueCountsAcesAsElevenWhileTheyFit(int value, params string[] cards)
        {
            Assert.Equal(value, Hand(cards).GetHandValue(true));
        }

        [Fact]
        public void BlackjackIsAnAceAndATenOnTheFirstTwoCardsOfAnUnsplitHand()
        {
            using var session = new Session(boot: false);
            Assert.True(Hand("AS", "KH").HasBlackjack());
            // Three cards that make 21 are not a blackjack.
            Assert.False(Hand("AS", "5D", "5H").HasBlackjack());

            Player split = Hand("AS", "KH");
            split.AddCard(new Card("AD"), false);
            Assert.False(split.HasBlackjack());

            Assert.True(Hand("8S", "8D").CanSplit);
            // King and queen are both worth ten but do not split, so CanSplit compares ranks, not
            // values.
            Assert.False(Hand("KS", "QD").CanSplit);
        }

        [Fact]
        public void SavedGameKeepsProgressUnlocksAndAchievementCounters()
        {
            using var session = new Session(boot: false);
            var saved = new SavedGame();
            // Load runs on the session's empty save folder before progress is set up.
            saved.Load();
            saved.InitializeSinglePlayerProgress(SBJB2TECharacters.MARK);
            saved.OnCurrentOpponentCompleted();
            saved.UnlockCharacter(SBJB2TECharacters.PAULO);
            saved.AchievementsProgress.NumberOfWonMatches = 3;
            saved.AchievementsProgress.CompletedCharacters[(int)SBJB2TECharacters.MARK] = true;
            saved.Save();

            // A new instance reads the file that Save wrote, so each later assert checks what
            // survived the round trip.
            var loaded = new SavedGame();
            loaded.Load();
            Assert.Equal(SBJB2TECharacters.MARK, loaded.MySinglePlayerCharacter);
            Assert.Equal(saved.SinglePlayerProgress, loaded.SinglePlayerProgress);
            // Progress holds 11 opponents and never includes the chosen character.
            Assert.Equal(11, loaded.SinglePlayerProgress.Count);
            Assert.DoesNotContain(loaded.SinglePlayerProgress, p => p.Key == SBJB2TECharacters.MARK);
            // With the first opponent completed, the next one is the entry at index 1.
            Assert.Equal(saved.SinglePlayerProgress[1].Key, loaded.GetNextSinglePlayerOpponent());
            Assert.True(loaded.IsCharacterUnlocked(SBJB2TECharacters.PAULO));
            Assert.False(loaded.IsCharacterUnlocked(SBJB2TECharacters.TONY));
            Assert.Equal(3, loaded.AchievementsProgress.NumberOfWonMatches);
            Assert.True(loaded.AchievementsProgress.CompletedCharacters[(int)SBJB2TECharacters.MARK]);
        }
    }
}

using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SBJB2TE.Tests
{
    /// <summary>The single-player campaign and the match against AI opponents.</summary>
    public class CampaignTests
    {
        [Fact]
        public void ChoosingACharacterStartsTheCampaignAndEntersTheMatchWithTheFirstOpponent()
        {
            using var session = new Session();
            Play.ChooseMode(session, 0);
            Play.ChooseMark(session);
            session.Until(() => MenusManager.Instance.singlePlayerMap.activeInHierarchy, 1f);

            var saved = new SavedGame();
            saved.Load();
            Assert.Equal(SBJB2TECharacters.MARK, saved.MySinglePlayerCharacter);
            Assert.Equal(11, saved.SinglePlayerProgress.Count);
            Assert.Equal(new[] { SBJB2TECharacters.PAULO, SBJB2TECharacters.TONY }, saved.SinglePlayerProgress.Skip(9).Select(p => p.Key));
            CharacterInfo first = GlobalManager.Instance.GetCharacterInfo(saved.SinglePlayerProgress[0].Key);
            Assert.Equal("NEXT OPPONENT: " + first.Name, Session.Find<Text>("NextOpponent").text);

            session.Input("return");
            session.Until(() => ArenaManager.isLoaded && Play.Match != null && Play.Match.NumberOfPlayersPlaying == 2, 5f);
            Assert.Equal(SBJB2TEMatchType.SINGLE_PLAYER, Play.Match.MatchType);
            Assert.Equal(SBJB2TECharacters.MARK, Play.Me.Character);
            Assert.Equal(first.Key, Play.Opponent.Character);
            Assert.Equal(first.Country, Play.Match.Location);
            session.AssertNoExceptions();
        }

        [Fact]
        public void ARoundTakesBetsDealsPlaysTheDealerToSeventeenPaysAndStartsTheNext()
        {
            using var session = new Session(seed: 3);
            GlobalManager.Instance.RoundMax = 3;
            Play.EnterSinglePlayerMatch(session);

            Play.UntilMyBet(session);
            session.Input("click Button_AllIn");
            Assert.Equal("1000", ArenaManager.Instance.YourBetText.text);
            session.Input("click Button_ResetBet", "click Coin100", "click Button_AcceptBet");
            Assert.Equal(150, Play.Me.Bet);

            Play.UntilMyTurn(session);
            Assert.Equal(2, Play.Me.TotalCardsInMainHand);
            Assert.Equal(2, Play.Match.DealerCards.Count);
            Assert.Equal("back", Play.DealerCard(1).name);
            int coins = Play.Me.Coins;
            session.Input("click Button_Hit");
            session.Until(() => Play.Me.TotalCardsInMainHand == 3, 2f, "the hit card");
            if (Play.Me.GetHandValue(true) < 21)
            {
                Play.UntilMyTurn(session);
                session.Input("click Button_Stand");
            }

            Play.UntilDealerShows(session);
            Assert.True(Play.Opponent.Bet > 0 && Play.Opponent.TotalCardsInMainHand >= 2);
            int dealer = Play.Match.DealerHandValue, mine = Play.Me.GetHandValue(true);
            Assert.True(dealer >= 17);
            Card second = Play.Match.DealerCards[1];
            Assert.Equal(ArenaManager.Instance.GetCardSprite(second.Suit, second.Type), Play.DealerCard(1));
            int expected = mine > 21 ? -150 : dealer > 21 || mine > dealer ? 150 : mine < dealer ? -150 : 0;
            session.Step();
            Assert.Equal(coins + expected, Play.Me.Coins);

            session.Until(() => Play.Match.NumRound == 2, 10f, "the next round");
            Assert.Equal(0, Play.Me.TotalCardsInMainHand);
            session.Wait(3f);
            Assert.Equal("1 ROUNDS LEFT", ArenaManager.Instance.RoundLeftDisplay.GetComponentInChildren<Text>().text);
            session.AssertNoExceptions();
        }
    
        [Fact]
        public void BlackjackPaysThreeToTwoAndEqualHandsPush()
        {
            using var session = new Session(seed: 1);
            Play.EnterSinglePlayerMatch(session);
            OfflineServer.Instance.CheatForceMyPlayerInitialBJ = true;
            Play.Bet(session, 50);

            Play.UntilDealerShows(session);
            session.Step();
            Assert.True(Play.Me.HasBlackjack());
            Assert.Equal(1150, Play.Me.Coins);
            Assert.Equal(1, GlobalManager.Instance.SavedGameData.AchievementsProgress.NumberOfBJInCurrentMatch);
            Assert.Equal(Play.Match.DealerHandValue, Play.Opponent.GetHandValue(true));
            Assert.Equal(1000, Play.Opponent.Coins);
            Assert.Equal(SBJB2TEResultState.TIER, Play.Opponent.RoundResult);
            session.AssertNoExceptions();
        }

        [Fact]
        public void DoubleDownDoublesTheBetForOneMoreCard()
        {
            using var session = new Session(seed: 5);
            Play.EnterSinglePlayerMatch(session);
            Play.Bet(session);
            Play.UntilMyTurn(session);
            int coins = Play.Me.Coins;
            session.Input("x");

            Play.UntilDealerShows(session);
            session.Step();
            Assert.Equal(100, Play.Me.Bet);
            Assert.Equal(3, Play.Me.TotalCardsInMainHand);
            int mine = Play.Me.GetHandValue(true), dealer = Play.Match.DealerHandValue;
            Assert.Equal(coins + (mine > 21 || (dealer <= 21 && mine < dealer) ? -100 : mine == dealer ? 0 : 100), Play.Me.Coins);
            session.AssertNoExceptions();
        }

        [Fact]
        public void SplitPlaysBothHandsEachForTheFirstBet()
        {
            using var session = new Session(seed: 2);
            Play.EnterSinglePlayerMatch(session);
            OfflineServer.Instance.CheatForceMyPlayerInitialSplit = true;
            Play.Bet(session, 50);
            session.Until(() => ArenaManager.Instance.SplitOverlayGO.activeInHierarchy, 20f, "the split offer");
            int coins = Play.Me.Coins;
            session.Input("a");
            session.Until(() => Play.Me.TotalCardsInSplittedHand == 1 && Play.Me.TotalCardsInMainHand == 2, 3f, "the split");
            Assert.Equal(200, Play.Me.Bet);

            Play.UntilMyTurn(session);
            session.Input("click Button_Stand");
            session.Until(() => Play.Me.TotalCardsInSplittedHand == 2, 3f, "the split hand's card");
            if (Play.Match.MatchState == SBJB2TEMatchState.PLAYING && Play.Me.GetHandValue(false) < 21)
            {
                Play.UntilMyTurn(session);
                session.Input("click Button_Stand");
            }

            Play.UntilDealerShows(session);
            session.Step();
            int dealer = Play.Match.DealerHandValue, expected = 0;
            foreach (int hand in new[] { Play.Me.GetHandValue(true), Play.Me.GetHandValue(false) })
                expected += hand > 21 ? -100 : dealer > 21 || hand > dealer ? 100 : hand < dealer ? -100 : 0;
            Assert.Equal(coins + expected, Play.Me.Coins);
            session.AssertNoExceptions();
        }

        [Fact]
        public void InsuranceAgainstTheDealersAcePaysTwiceWhenTheDealerHasBlackjack()
        {
            using var session = new Session(seed: 4);
            Play.EnterSinglePlayerMatch(session);
            OfflineServer.Instance.CheatForceDealerInsurance = true;
            OfflineServer.Instance.CheatForceDealerBJ = true;
            Play.Bet(session, 50);
            session.Until(() => ArenaManager.Instance.InsuranceOverlayGO.activeInHierarchy, 20f, "the insurance offer");
            session.Input("a");
            Assert.Equal(50, Play.Me.InsuranceBet);

            Play.UntilDealerShows(session);
            session.Step();
            Assert.Equal(1000, Play.Me.Coins);
            Assert.Equal(1, GlobalManager.Instance.SavedGameData.AchievementsProgress.NumberOfInsuranceWonRoundsInCurrentMatch);

            OfflineServer.Instance.CheatForceDealerBJ = false;
            Play.Bet(session); // the last bet stays
            Assert.Equal(100, Play.Me.Bet);
            session.Until(() => ArenaManager.Instance.InsuranceOverlayGO.activeInHierarchy, 20f, "the second insurance offer");
            session.Input("a");
            Play.UntilDealerShows(session);
            session.Step();
            int dealer = Play.Match.DealerHandValue, hand = Play.Me.GetHandValue(true);
            Assert.NotEqual(21, dealer);
            Assert.True(hand <= 21 && (dealer > 21 || hand >= dealer), "the hand should win or push: " + hand + " against " + dealer);
            Assert.Equal(1000 - 50 + (hand == dealer ? 0 : 100), Play.Me.Coins); // the insurance is lost, the hand is paid
            session.AssertNoExceptions();
        }

        [Fact]
        public void TheLastRoundEndsTheMatchSavesTheProgressAndUnlocksAfterTheFinalOpponent()
        {
            using var session = new Session(seed: 5);
            GlobalManager.Instance.RoundMax = 1;
            SavedGame saved = GlobalManager.Instance.SavedGameData;
            saved.InitializeSinglePlayerProgress(SBJB2TECharacters.MARK);
            for (int i = 0; i < 10; i++) saved.OnCurrentOpponentCompleted();
            saved.Save();
            var unlocked = new System.Collections.Generic.List<object>();
            SBJB2TEEventsManager.AddListener(GameEvent.UnlockAchievement, (e, p) => { unlocked.Add(p[0]); return false; });

            Play.ChooseMode(session, 0);
            session.Until(() => MenusManager.Instance.singlePlayerMap.activeInHierarchy, 1f, "the map");
            Assert.Equal("NEXT OPPONENT: Tony", Session.Find<Text>("NextOpponent").text);
            Play.MatchStandingUntilTheDialog(session);
            Assert.Equal(SBJB2TEResultState.WINNER, GlobalManager.Instance.MyPlayerMatchState);
            Assert.Equal("YOU WIN", Session.Find<Text>("Result").text);
            Assert.NotNull(Session.Find<Text>("AllDefeated"));
            var reloaded = new SavedGame();
            reloaded.Load();
            Assert.All(reloaded.SinglePlayerProgress, p => Assert.True(p.Value));
            Assert.True(reloaded.IsCharacterUnlocked(SBJB2TECharacters.PAULO));
            Assert.Contains(SBJB2TEAchievements.DANIEL_RETURNS, unlocked);

            session.Input("return");
            session.Until(() => MenusManager.Instance.credits.activeInHierarchy, 1f, "the ending");
            Assert.Contains(SBJB2TEAchievements.MARK_ENDING, unlocked);
            Assert.Equal("SBJB2TE_End_3", MenusManager.Instance.MenusSoundSource.GetMusic().clip.name);
            Assert.False(GlobalManager.Instance.SavedGameData.IsSinglePlayerInitialized());
            session.Until(() => MenusManager.Instance.mainMenu.activeInHierarchy, 25f, "the main menu after the credits");
            session.AssertNoExceptions();
        }
    
        [Fact]
        public void TauntPlaysItsClipThenWaitsForItsCooldownAndTheMenuLeavesTheMatch()
        {
            using var session = new Session(seed: 5);
            Play.EnterSinglePlayerMatch(session);
            int taunts = 0;
            SBJB2TEEventsManager.AddListener(GameEvent.PlayerTaunt, (e, p) => { taunts++; return false; }, SBJB2TEEventsManager.Priority.Highest);
            Button taunt = ArenaManager.Instance.TauntButton.GetComponent<Button>();
            AnimationController character = ArenaManager.Instance.PlayerCanvas[0].transform.Find("Character").GetComponent<AnimationController>();
            session.Until(() => taunt.interactable, 10f, "the taunt");

            session.Input("r");
            Assert.Equal(1, taunts);
            Assert.Equal("taunt", character.CurrentAnimation);
            Assert.False(taunt.interactable);
            session.Wait(5f);
            session.Input("r");
            Assert.Equal(1, taunts);
            session.Until(() => taunt.interactable, 10f, "the end of the cooldown");

            session.Input("start");
            Assert.Equal("ASK_RETURN_TO_MENU_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            session.Input("a");
            session.Until(() => MenusManager.isLoaded && MenusManager.Instance.mainMenu.activeInHierarchy, 2f, "the main menu");
            Assert.All(Play.Match.GetPlayers(), p => Assert.False(p.IsSitting));
            session.AssertNoExceptions();
        }

        [Fact]
        public void TheSavedGameIsKeptAcrossStartsAndErrorsOpenTheirPopups()
        {
            using var session = new Session();
            Play.ChooseMode(session, 0);
            Play.ChooseMark(session);
            session.Until(() => MenusManager.Instance.singlePlayerMap.activeInHierarchy, 1f);
            string opponent = Session.Find<Text>("NextOpponent").text;

            session.Restart();
            Play.ChooseMode(session, 0);
            session.Until(() => MenusManager.Instance.singlePlayerMap.activeInHierarchy, 1f, "the map of the saved campaign");
            Assert.Equal(opponent, Session.Find<Text>("NextOpponent").text);

            string file = System.IO.Path.Combine(EngineHost.PersistentDataPath, "savedgame.dat");
            System.IO.File.WriteAllBytes(file, new byte[] { 2, 0 });
            session.Restart();
            Assert.Equal("LOAD_ERROR_MESSAGE", GlobalManager.Instance.GetPopupTextKey());

            System.IO.File.Delete(file);
            System.IO.Directory.CreateDirectory(file);
            session.Restart();
            Assert.Equal("SAVE_ERROR_MESSAGE", GlobalManager.Instance.GetPopupTextKey());
            session.Input("click Button_Cancel");
            Assert.False(GlobalManager.Instance.IsPopupOpened());
            session.AssertNoExceptions();
        }

        [Fact]
        public void TheStageAndTheCharactersAnimateOnBlankFrames()
        {
            using var session = new Session(seed: 1);
            GlobalManager.Instance.SinglePlayerFirstOpponentProgress = SBJB2TECharacters.KAMI;
            Play.EnterSinglePlayerMatch(session);
            Assert.Equal(11, GlobalManager.Instance.SavedGameData.SinglePlayerProgress.Count); // Kami first, then all the others
            Assert.Equal(SBJB2TECountry.JAPAN, Play.Match.Location);
            AnimatedLayer layer = ArenaManager.Instance.AnimatedLayer;
            Assert.Equal("background_japan", layer.Background.sprite.name);
            var blinks = new System.Collections.Generic.HashSet<bool>();
            var frames = new System.Collections.Generic.HashSet<string>();
            var clips = new System.Collections.Generic.HashSet<string>();
            Image character = ArenaManager.Instance.PlayerCanvas[0].transform.Find("Character").GetComponent<Image>();
            for (int i = 0; i < 100; i++)
            {
                session.Step();
                blinks.Add(layer.BlinkingSprites[0].gameObject.activeSelf);
                frames.Add(layer.AnimatedBackgrounds[0].sprite.name);
                clips.Add(character.sprite?.name);
            }
            Assert.Equal(2, blinks.Count);
            Assert.Equal(new[] { "animated_0", "animated_1" }, frames.OrderBy(f => f));
            Assert.Contains(clips, c => c != null && c.StartsWith("mark_idle_"));

            OfflineServer.Instance.CheatForceMyPlayerInitialBJ = true;
            Play.Bet(session);
            session.Until(() => character.sprite.name.StartsWith("mark_blackjack"), 20f, "the blackjack clip");
            Play.UntilDealerShows(session);
            session.Until(() => character.sprite.name.StartsWith("mark_win"), 2f, "the win clip");
            session.AssertNoExceptions();
        }
    }
}

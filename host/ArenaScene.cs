/*
 * Builds the arena scene's object tree in code and hands the pieces to one ArenaManager added to
 * the root. Build first sets up the background layers and loads the card, flag and coin sprites.
 * It then builds the dealer canvas, four player canvases, the bet area, the play buttons and
 * overlays, the menu and chat controls, the leaderboards window and the spin wheel. Each helper
 * method builds one part and returns it for Build to store on the manager or on the part's own
 * controller. CARDS_BY_HAND and COINS are shared by several helpers, so card rows and coin rows
 * have the same size everywhere, and the root is set active only after every assignment in Build.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SBJB2TE.Host
{
    /// <summary>
    /// Scene "Arena": the blackjack table with ArenaManager, the player and dealer canvases, the bet and play
    /// buttons, the overlays, the chat window, the spin wheel and the leaderboards window.
    /// </summary>
    internal static class ArenaScene
    {
        /// <summary>
        /// Sizes ArenaManager.PlayerCanvas and bounds the loop in Build; each index from 0 to 3 is
        /// also the slot given to BuildPlayer, which turns it into the canvas's side and row.
        /// </summary>
        public const int PLAYER_CANVASES = 4;
        /// <summary>
        /// The number of card pictures, Card0 to Card9, built for the dealer's row and for each
        /// player hand; their offsets i * 40 - 180 run from -180 to 180 in steps of 40.
        /// </summary>
        public const int CARDS_BY_HAND = 10;
        /// <summary>
        /// Coin values in the order used by the bet row, the animated coins and each player's life
        /// coins; Build reads coins[0] to coins[4] by fixed index into Coin50 to Coin1000, so this
        /// array must keep five entries in this ascending order.
        /// </summary>
        static readonly int[] COINS = { 50, 100, 200, 500, 1000 };

        /// <summary>The spin wheel's items: a colour and its coins.</summary>
        public static readonly SpinWheelItem[] WHEEL_ITEMS =
        {
            new SpinWheelItem(new Color(1f, 0f, 0f), 100),
            new SpinWheelItem(new Color(0f, 1f, 0f), 200),
            new SpinWheelItem(new Color(0f, 0f, 1f), 500),
            new SpinWheelItem(new Color(1f, 1f, 0f), 1000),
            new SpinWheelItem(new Color(1f, 0f, 1f), 2000),
            new SpinWheelItem(new Color(0f, 1f, 1f), 5000),
        };

        public static void Build()
        {
            GameObject root = UI.Root("Arena");
            ArenaManager arena = root.AddComponent<ArenaManager>();
            Transform t = root.transform;
            arena.MainCanvas = root;

            arena.AnimatedLayer = new AnimatedLayer
            {
                Background = UI.Picture(t, "Background"),
                BlinkingSprites = new[] { UI.Picture(t, "BlinkingSprite1"), UI.Picture(t, "BlinkingSprite2") },
                AnimatedBackgrounds = new[] { UI.Picture(t, "AnimatedBackground1"), UI.Picture(t, "AnimatedBackground2") },
            };
            arena.ArenaTable = UI.Picture(t, "Table");
            arena.ArenaTableDetail = UI.Picture(t, "TableDetail");

            // Each suit gives thirteen sprites in ace-to-king order, so a card's index in these
            // arrays is its rank minus one: ace at 0, ten at 9, king at 12.
            arena.ClubCardSprites = CardSprites('C');
            arena.DiamondCardSprites = CardSprites('D');
            arena.HeartCardSprites = CardSprites('H');
            arena.SpadesCardSprites = CardSprites('S');
            arena.FaceDownCardSprite = UI.Art("Cards/back");
            arena.AlbaniaFlag = UI.Art("Flags/flag_albania_big");
            arena.AustraliaFlag = UI.Art("Flags/flag_australia_big");
            arena.ChinaFlag = UI.Art("Flags/flag_china_big");
            arena.ColombiaFlag = UI.Art("Flags/flag_colombia_big");
            arena.FranceFlag = UI.Art("Flags/flag_france_big");
            arena.GermanyFlag = UI.Art("Flags/flag_germany_big");
            arena.JapanFlag = UI.Art("Flags/flag_japan_big");
            arena.SouthAfricaFlag = UI.Art("Flags/flag_south_africa_big");
            arena.SpainFlag = UI.Art("Flags/flag_spain_big");
            arena.UsaFlag = UI.Art("Flags/flag_usa_big");

            arena.DeckReference = UI.Picture(t, "Deck", "Cards/back", 0, 350).gameObject;
            arena.DealerCanvas = BuildDealer(t);
            // PlayerCanvas[i] holds the canvas built for slot i, and BuildPlayer stores the same i
            // as PlayerIDInTable, so the array index and the controller's table id agree.
            arena.PlayerCanvas = new GameObject[PLAYER_CANVASES];
            for (int i = 0; i < PLAYER_CANVASES; i++)
                arena.PlayerCanvas[i] = BuildPlayer(t, i);

            arena.WhatsupText = UI.Label(t, "Whatsup", string.Empty, null, 0, 150);

            // Bet
            arena.YourBetGO = UI.Node("YourBet", t, 0, -250);
            arena.YourBetText = UI.Label(arena.YourBetGO.transform, "Text");
            Transform bet = arena.YourBetGO.transform;
            arena.AcceptBetGO = UI.Button(bet, "Button_AcceptBet", "ACCEPT", null, arena.OnAcceptYourBet, 200, -100).gameObject;
            arena.ResetBetGO = UI.Button(bet, "Button_ResetBet", "RESET", null, arena.OnResetYourBet, -200, -100).gameObject;
            arena.AllInGO = UI.Button(bet, "Button_AllIn", "ALL IN", null, arena.OnAllInButton, 0, -100).gameObject;
            GameObject[] coins = new GameObject[COINS.Length];
            arena.AnimatedCoins = new GameObject[COINS.Length];
            arena.AnimatedCoinReferences = new GameObject[COINS.Length];
            arena.AnimatedCoinTexts = new Text[COINS.Length];
            for (int i = 0; i < COINS.Length; i++)
            {
                // Copied into a local declared inside the loop so each coin button's lambda
                // captures its own value; capturing i instead would leave every closure reading
                // the loop's final i of 5, which is past the end of COINS.
                int value = COINS[i];
                // The offset -400 + i * 200 spaces the five coin buttons at -400, -200, 0, 200 and
                // 400; the animated coins use the same offsets.
                coins[i] = UI.Button(bet, "Coin" + value, value.ToString(), null, () => arena.OnCoinButton(value), -400 + i * 200, -200).gameObject;
                GameObject animatedCoin = UI.Picture(t, "AnimatedCoin" + value, "Coins/coin_" + value, -400 + i * 200, -450, false).gameObject;
                animatedCoin.AddComponent<ScaleOnAspectRatios>();
                arena.AnimatedCoins[i] = animatedCoin;
                // Stack nodes and their count labels use the tighter offset -200 + i * 100, from
                // -200 to 200, with each label 60 above its stack; the labels start inactive.
                arena.AnimatedCoinReferences[i] = UI.Node("CoinStack" + value, bet, -200 + i * 100, 0);
                arena.AnimatedCoinTexts[i] = UI.Label(bet, "CoinCount" + value, string.Empty, null, -200 + i * 100, 60);
                arena.AnimatedCoinTexts[i].gameObject.SetActive(false);
            }
            // These fixed indices assume COINS has five entries; a shorter array would throw
            // IndexOutOfRangeException here.
            arena.Coin50 = coins[0];
            arena.Coin100 = coins[1];
            arena.Coin200 = coins[2];
            arena.Coin500 = coins[3];
            arena.Coin1000 = coins[4];

            // Play
            arena.HitButtonGO = UI.Button(t, "Button_Hit", "HIT", null, arena.OnHitButton, -200, -350).gameObject;
            arena.StandButtonGO = UI.Button(t, "Button_Stand", "STAND", null, arena.OnStandButton, 0, -350).gameObject;
            arena.DoubleButtonGO = UI.Button(t, "Button_Double", "DOUBLE", null, arena.OnDoubleButton, 200, -350).gameObject;
            arena.SplitButtonGO = UI.Button(t, "Button_Split", "SPLIT", null, arena.OnSplitButton, 400, -350).gameObject;
            arena.InsuranceOverlayGO = UI.Node("InsuranceOverlay", t, 0, -100, false);
            UI.Label(arena.InsuranceOverlayGO.transform, "Text", "INSURANCE?");
            // The insurance YES and NO buttons are not stored on the manager; they exist only as
            // children of InsuranceOverlayGO.
            UI.Button(arena.InsuranceOverlayGO.transform, "Button_Insurance", "YES", null, arena.OnInsuranceButton, -100, -50);
            UI.Button(arena.InsuranceOverlayGO.transform, "Button_NoInsurance", "NO", null, arena.OnCancelInsuranceButton, 100, -50);
            arena.SplitOverlayGO = UI.Node("SplitOverlay", t, 0, -100, false);
            UI.Label(arena.SplitOverlayGO.transform, "Text", "SPLIT?");
            // YES on the split overlay calls the same OnSplitButton as the SPLIT button, so both
            // paths go through one handler.
            UI.Button(arena.SplitOverlayGO.transform, "Button_DoSplit", "YES", null, arena.OnSplitButton, -100, -50);
            UI.Button(arena.SplitOverlayGO.transform, "Button_NoSplit", "NO", null, arena.OnCancelSplitButton, 100, -50);

            arena.OverlayNotificationGO = UI.Node("OverlayNotification", t);
            UI.Picture(arena.OverlayNotificationGO.transform, "Veil");
            UI.Label(arena.OverlayNotificationGO.transform, "Text");

            arena.UIMenuButtons = UI.Node("MenuButtons", t, -800, 450);
            UI.Button(arena.UIMenuButtons.transform, "Button_Menu", "MENU", null, arena.OnMenuButton);
            arena.ChatButton = UI.Button(t, "Button_Chat", "CHAT", null, arena.OnChatButton, 700, -450).gameObject;
            arena.TauntButton = UI.Button(t, "Button_Taunt", "TAUNT", null, arena.OnTauntButton, 850, -450).gameObject;
            arena.UIChatWindow = BuildChat(t);
            arena.RoundLeftDisplay = UI.Node("RoundsLeft", t, -2000, 200);
            UI.Label(arena.RoundLeftDisplay.transform, "Text");
            arena.LeaderboardsWindow = LeaderboardsWindow.Build(t);
            arena.SpinWheelWindow = BuildSpinWheel(t);

            // Runs last so that ArenaManager's fields are already assigned by the time the root is
            // set active.
            root.SetActive(true);
        }

        /// <summary>
        /// RANKS holds one character per rank, with X for ten, so each path is Cards/ plus rank
        /// plus suit: for suit 'H' and i = 9 the path is Cards/XH.
        /// </summary>
        static Sprite[] CardSprites(char suit)
        {
            const string RANKS = "A23456789XJQK";
            var sprites = new Sprite[RANKS.Length];
            for (int i = 0; i < RANKS.Length; i++)
                sprites[i] = UI.Art("Cards/" + RANKS[i] + suit);
            return sprites;
        }

        /// <summary>
        /// The dealer row is named CardsDealer and the player rows CardsA and CardsB;
        /// ConsoleGame.Describe lists any node whose name starts with Cards by its active Card
        /// children, so the Total node under the row is printed as text and not as a card.
        /// </summary>
        static GameObject BuildDealer(Transform parent)
        {
            GameObject go = UI.Node("DealerCanvas", parent, 0, 300);
            go.AddComponent<DealerCanvasController>();
            UI.Picture(go.transform, "Character").gameObject.AddComponent<AnimationController>();
            GameObject cards = UI.Node("CardsDealer", go.transform);
            for (int i = 0; i < CARDS_BY_HAND; i++)
                UI.Picture(cards.transform, "Card" + i, null, i * 40 - 180, 0);
            UI.Label(UI.Node("Total", cards.transform).transform, "Text");
            UI.Node("MyTurn", go.transform);
            UI.Picture(go.transform, "Blackjack");
            return go;
        }

        /// <summary>
        /// Even slots go left at -1200 and odd slots right at 1200; integer division gives the row,
        /// y = -100 - slot / 2 * 200, so slots 0 and 1 get -100 and slots 2 and 3 get -300, named
        /// PlayerCanvas0Left, PlayerCanvas1Right, PlayerCanvas2Left and PlayerCanvas3Right.
        /// </summary>
        static GameObject BuildPlayer(Transform parent, int slot)
        {
            string side = slot % 2 == 0 ? "Left" : "Right";
            GameObject go = UI.Node("PlayerCanvas" + slot + side, parent, slot % 2 == 0 ? -1200 : 1200, -100 - slot / 2 * 200);
            PlayerCanvasController canvas = go.AddComponent<PlayerCanvasController>();
            canvas.PlayerIDInTable = slot;
            canvas.AreLeanAnimationsEnabled = true;
            Transform t = go.transform;

            UI.Picture(t, "Character").gameObject.AddComponent<AnimationController>();
            // Two hands per player, CardsA at 0 and CardsB at -150, each built by Hand with the
            // same card layout as the dealer row.
            Hand(t, "CardsA", 0);
            Hand(t, "CardsB", -150);

            Transform hud = UI.Node("HUD", t).transform;
            UI.Label(UI.Node("Bet", hud).transform, "Value");
            UI.Label(UI.Node("Bar", hud).transform, "Character_Name");
            Transform myTurn = UI.Node("MyTurn", hud).transform;
            UI.Node("Base", myTurn);
            UI.Node("Timeleft", myTurn);
            UI.Node("Ranking", myTurn);
            UI.Label(UI.Node("Background", UI.Node("MyLevel", hud).transform).transform, "Rank");
            Transform life = UI.Node("Life", hud).transform;
            UI.Label(life, "Value");
            Transform lifeCoins = UI.Node("Coins", life).transform;
            // One life coin picture per entry of COINS, named Coin50 to Coin1000 like the bet
            // buttons.
            foreach (int value in COINS)
                UI.Picture(lifeCoins, "Coin" + value, "Coins/coin_" + value);
            UI.Node("Bar", UI.Node("TimeleftBar", hud).transform);
            UI.Picture(hud, "Flag");
            UI.Picture(hud, "Insurance");
            UI.Picture(hud, "Blackjack");

            UI.Label(UI.Node("Notification", t).transform, "Text");
            UI.Label(UI.Node("ChatBalloon", t).transform, "Text");
            return go;
        }

        /// <summary>
        /// Puts CARDS_BY_HAND card pictures, a Total label and a Turn node under a new node; player
        /// hands carry this Turn node, while the dealer row does not.
        /// </summary>
        static void Hand(Transform parent, string name, float y)
        {
            Transform cards = UI.Node(name, parent, 0, y).transform;
            for (int i = 0; i < CARDS_BY_HAND; i++)
                UI.Picture(cards, "Card" + i, null, i * 40 - 180, 0);
            UI.Label(UI.Node("Total", cards).transform, "Text");
            UI.Node("Turn", cards);
        }

        static GameObject BuildChat(Transform parent)
        {
            GameObject go = UI.Node("ChatWindow", parent, 0, 0, false);
            ChatWindow chat = go.AddComponent<ChatWindow>();
            // The field's textComponent and the chat's InputText are the same Text, so the chat
            // window reads whatever the field shows.
            chat.InputField = UI.Node("InputField_Chat", go.transform).AddComponent<InputField>();
            chat.InputField.textComponent = UI.Label(chat.InputField.transform, "Text");
            chat.InputText = chat.InputField.textComponent;
            chat.SendButton = UI.Button(go.transform, "Button_Send", "SEND", null, chat.OnSendChatButton, 100, -50);
            UI.Button(go.transform, "Button_CancelChat", "CANCEL", null, chat.OnCancelButton, -100, -50);
            return go;
        }

        static GameObject BuildSpinWheel(Transform parent)
        {
            // Half of Screen.width and Screen.height are read once, at build time; they are not
            // read again when the screen size changes.
            GameObject go = UI.Node("SpinWheel", parent, Screen.width / 2f, Screen.height / 2f, false);
            SpinWheelCanvasController wheel = go.AddComponent<SpinWheelCanvasController>();
            wheel.WheelGO = UI.Picture(go.transform, "Wheel", "SpinWheel/wheel").gameObject;
            wheel.ArrowGO = UI.Picture(go.transform, "Arrow", "SpinWheel/arrow", 0, 320).gameObject;
            wheel.RewardReference = UI.Node("RewardReference", go.transform, 0, 280);
            ((RectTransform)wheel.RewardReference.transform).sizeDelta = new Vector2(10, 10);
            // The wheel is given WHEEL_ITEMS, the same array that Game.WheelItems returns.
            wheel.WheelItemsByColor = WHEEL_ITEMS;
            wheel.SpinButtonGO = UI.Button(go.transform, "Button_Spin", "SPIN", null, () => wheel.StartSpinningWheel(), 0, -400).gameObject;
            return go;
        }
    }
}

/*
 * Builds the Menus scene in code: one inactive root that holds a MenusManager, whose fields
 * receive each menu object as the Build helpers create it. Every helper makes its menu node
 * inactive through Menu and adds its menu script. It builds the children through UI, wires clicks
 * to handlers of that script or of MenusManager, and returns the node for MenusManager to keep.
 * The root is activated only at the end, so the scripts wake with every field already set.
 * Positions are anchored offsets from the parent's centre, and the character and stage grids
 * derive theirs from the loop index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SBJB2TE.Host
{
    /// <summary>
    /// Scene "Menus": MenusManager and its menus.
    /// </summary>
    internal static class MenusScene
    {
        public static void Build()
        {
            GameObject root = UI.Root("Menus");
            MenusManager menus = root.AddComponent<MenusManager>();
            Transform t = root.transform;

            // The menu fields are assigned in this order, but none of these scripts wakes before
            // the root is activated, so the order carries no timing.
            menus.pushButtonMenu = Menu("PushButtonMenu", t);
            menus.mainMenu = BuildMainMenu(t);
            menus.playerSelectionMenu = BuildPlayerSelection(t);
            menus.singlePlayerMap = BuildSinglePlayerMap(t);
            menus.dialogSinglePlayer = BuildSinglePlayerDialog(t);
            menus.countrySelectionMenu = BuildStageSelection(t);
            menus.onlineMenu = BuildOnlineMenu(t, menus);
            menus.options = BuildOptions(t);
            menus.credits = BuildCredits(t);

            // The cross-fade image sits at the centre with no art; CrossFadeController is added to
            // that same object.
            GameObject fader = UI.Picture(t, "CrossFader").gameObject;
            menus.CrossFader = fader.AddComponent<CrossFadeController>();

            // Placed near the top-right corner; the two sprites are assigned separately so the
            // component can swap between them.
            ConnectionIcon icon = UI.Picture(t, "ConnectionIcon", null, 900, 500).gameObject.AddComponent<ConnectionIcon>();
            icon.ConnectedIcon = UI.Art("UI/icon_connected");
            icon.DisconnectedIcon = UI.Art("UI/icon_disconnected");

            // Hints shown on the platforms that have them
            EnableDisableOnPlatform touchHint = UI.Label(t, "TouchHint", "TAP TO PLAY", null, 0, -500).gameObject.AddComponent<EnableDisableOnPlatform>();
            // The hint is tied to one platform value; the component is configured with Enable set
            // to false.
            touchHint.Platforms = SBJB2TESupportedPlatforms.PC_WINDOWS;
            touchHint.Enable = false;

            // This must stay the last step: activating the root earlier would wake the menu
            // scripts before their fields are assigned.
            root.SetActive(true);
        }

        /// <summary>
        /// Every menu node is created inactive at the parent's centre; showing it is left to
        /// MenusManager and the menu scripts.
        /// </summary>
        static GameObject Menu(string name, Transform parent) => UI.Node(name, parent, 0, 0, false);

        static GameObject BuildMainMenu(Transform parent)
        {
            GameObject go = Menu("MainMenu", parent);
            MainMenu main = go.AddComponent<MainMenu>();
            Transform t = go.transform;

            // The three button groups overlap at the menu's centre, so MainMenu has to keep no
            // more than one of them visible. Buttons are spaced 50 apart, running from y 100 down
            // to y -100.
            main.mainGroupButtons = UI.Node("MainButtons", t);
            main.startGameButton = UI.Button(main.mainGroupButtons.transform, "Button_StartGame", "START GAME", "MAIN_MENU_START_GAME", main.ButtonStartGame, 0, 100).gameObject;
            main.socialButton = UI.Button(main.mainGroupButtons.transform, "Button_Social", "SOCIAL", "MAIN_MENU_SOCIAL", main.ButtonSocial, 0, 50).gameObject;
            UI.Button(main.mainGroupButtons.transform, "Button_Options", "OPTIONS", "MAIN_MENU_OPTIONS", main.ButtonOptions, 0, 0);
            UI.Button(main.mainGroupButtons.transform, "Button_Credits", "CREDITS", "MAIN_MENU_CREDITS", main.ButtonCredits, 0, -50);
            UI.Button(main.mainGroupButtons.transform, "Button_Exit", "EXIT", "MAIN_MENU_EXIT", main.ButtonCancel, 0, -100);

            main.modesGroupButtons = UI.Node("ModesButtons", t);
            UI.Button(main.modesGroupButtons.transform, "Button_SinglePlayer", "SINGLE PLAYER", "MAIN_MENU_SINGLE_PLAYER", main.ButttonSinglePlayer, 0, 100);
            UI.Button(main.modesGroupButtons.transform, "Button_WorldChampionship", "WORLD CHAMPIONSHIP", "MAIN_MENU_WORLD_CHAMPIONSHIP", main.ButtonWorldChampionShip, 0, 50);
            UI.Button(main.modesGroupButtons.transform, "Button_VsUnranked", "VS UNRANKED", "MAIN_MENU_VS_UNRANKED", main.ButtonVsUnranked, 0, 0);
            UI.Button(main.modesGroupButtons.transform, "Button_SimplyBlackjack", "SIMPLY BLACKJACK", "MAIN_MENU_SIMPLY_BLACKJACK", main.ButtonSimplyBlackjack, 0, -50);

            main.socialGroupButtons = UI.Node("SocialButtons", t);
            UI.Button(main.socialGroupButtons.transform, "Button_LeaderBoards", "LEADERBOARDS", "MAIN_MENU_LEADERBOARDS", main.OnClickShowLeaderboardsButton, 0, 50);
            UI.Button(main.socialGroupButtons.transform, "Button_Achievement", "ACHIEVEMENTS", "MAIN_MENU_ACHIEVEMENTS", main.OnClickShowAchievementsButton, 0, 0);

            // Kept as a GameObject and hidden at build time; it is stored in a field named as a
            // button, but it is a plain label.
            main.multiplayerDisabledOnEventsButton = UI.Label(t, "MultiplayerDisabledOnEvents", "MULTIPLAYER IS DISABLED IN THIS EVENT", null, 0, 50).gameObject;
            main.multiplayerDisabledOnEventsButton.SetActive(false);
            // The accept hint is only an icon and has no click handler; the real Back button is
            // built at the opposite corner.
            main.acceptButton = UI.Picture(t, "AcceptIcon", "UI/button_a", 300, -300).gameObject;
            main.cancelButton = UI.Button(t, "Button_Back", "BACK", null, main.ButtonCancel, -300, -300).gameObject;
            main.leaderboardsWindow = LeaderboardsWindow.Build(t);
            // The stars start 200 either side of the first row's height, and MainMenu gets their
            // vertical offset and horizontal margin from the next two fields.
            main.starLeft = UI.Picture(t, "StarLeft", "UI/star", -200, 100).gameObject;
            main.starRight = UI.Picture(t, "StarRight", "UI/star", 200, 100).gameObject;
            main.starOffsetY = 0f;
            main.starMarginX = 20f;
            main.FocusedColor = Color.yellow;

            // The user block sits at the top-left corner, and its name label starts empty.
            main.userGO = UI.Node("User", t, -700, 450);
            UI.Label(main.userGO.transform, "UserName");
            return go;
        }

        static GameObject BuildPlayerSelection(Transform parent)
        {
            GameObject go = Menu("PlayerSelectionMenu", parent);
            go.AddComponent<PlayerSelectionMenu>();
            UI.Label(go.transform, "Title", "CHOOSE YOUR CHARACTER", "CHARACTER_SELECTION_TITLE", 0, 400);
            // TOTAL_CHARACTERS is the count sentinel, so one button is built for each of the 12
            // characters, from 0 to 11.
            for (int i = 0; i < (int)SBJB2TECharacters.TOTAL_CHARACTERS; i++)
            {
                SBJB2TECharacters character = (SBJB2TECharacters)i;
                // The grid has six columns 200 apart, and its rows are 250 apart. For i = 7
                // (JULIAN), x = -500 + 1·200 = -300 and y = 100 - 1·250 = -150.
                Button button = UI.Button(go.transform, "Character_" + character, null, null, null, -500 + (i % 6) * 200, 100 - (i / 6) * 250);
                CharacterSkin skin = button.gameObject.AddComponent<CharacterSkin>();
                skin.Character = character;
                // Each button calls its own CharacterSkin, which knows its character, so the click
                // passes no argument.
                button.onClick.AddListener(skin.OnSelectedCharacter);
                UI.Picture(button.transform, "Avatar");
                UI.Label(button.transform, "Name", character.ToString());
            }
            return go;
        }

        static GameObject BuildSinglePlayerMap(Transform parent)
        {
            GameObject go = Menu("SinglePlayerMap", parent);
            SinglePlayerMapMenu map = go.AddComponent<SinglePlayerMapMenu>();
            // The label's text starts empty; the Localize term sets what it shows.
            map.OpponentNameText = UI.Label(go.transform, "NextOpponent", string.Empty, "SINGLE_PLAYER_NEXT_OPPONENT", 0, 300);
            map.OpponentImage = UI.Picture(go.transform, "Opponent", null, 0, 100);
            map.OpponentFlagImage = UI.Picture(go.transform, "OpponentFlag", null, 200, 100);
            UI.Button(go.transform, "Button_Play", "PLAY", null, map.OnPlayButton, 0, -200);
            return go;
        }

        static GameObject BuildSinglePlayerDialog(Transform parent)
        {
            GameObject go = Menu("DialogSinglePlayer", parent);
            SinglePlayerDialogMenu dialog = go.AddComponent<SinglePlayerDialogMenu>();
            dialog.ResultText = UI.Label(go.transform, "Result", string.Empty, null, 0, 300);
            // Both outcome labels share one position; the dialog holds them as GameObjects so that
            // it can show one or the other.
            dialog.NextOpponentGO = UI.Label(go.transform, "NextOpponent", string.Empty, "SINGLE_PLAYER_NEXT_OPPONENT", 0, 100).gameObject;
            dialog.AllDefeatedGO = UI.Label(go.transform, "AllDefeated", string.Empty, "SINGLE_PLAYER_ALL_DEFEATED", 0, 100).gameObject;
            UI.Button(go.transform, "Button_Continue", "CONTINUE", null, dialog.OnContinueButton, 0, -200);
            return go;
        }

        static GameObject BuildStageSelection(Transform parent)
        {
            // This array sets the button order, which differs from the enum's order. USA, SELECT
            // and UNKNOWN are left out.
            SBJB2TECountry[] stages =
            {
                SBJB2TECountry.USA_LAS_VEGAS, SBJB2TECountry.USA_WASHINGTON, SBJB2TECountry.USA_HAWAII, SBJB2TECountry.COLOMBIA,
                SBJB2TECountry.SPAIN, SBJB2TECountry.FRANCE, SBJB2TECountry.GERMANY, SBJB2TECountry.ALBANIA,
                SBJB2TECountry.SOUTH_AFRICA, SBJB2TECountry.CHINA, SBJB2TECountry.JAPAN, SBJB2TECountry.AUSTRALIA
            };
            GameObject go = Menu("StageSelectionMenu", parent);
            StageSelectionMenu menu = go.AddComponent<StageSelectionMenu>();
            UI.Label(go.transform, "Title", "CHOOSE A STAGE", "STAGE_SELECTION_TITLE", 0, 450);
            menu.mapImage = UI.Picture(go.transform, "Map", null, 0, 250);
            menu.textPlaceGO = UI.Label(go.transform, "Place", string.Empty, null, 0, 350);
            menu.imageFlagGO = UI.Picture(go.transform, "Flag", null, 200, 350);
            // stageGO and countries are parallel arrays indexed like stages, so index i in each
            // refers to the same stage.
            menu.stageGO = new Image[stages.Length];
            menu.countries = new StageSelectionMenu.StageSelectionPair[stages.Length];
            for (int i = 0; i < stages.Length; i++)
            {
                // The grid has four columns 300 apart, filled from right to left, and its rows are
                // 200 apart. For i = 5 (FRANCE), x = 450 - 1·300 = 150 and y = 50 - 1·200 = -150.
                Button stage = UI.Button(go.transform, "Stage_" + stages[i], null, null, null, 450 - (i % 4) * 300, 50 - (i / 4) * 200);
                GameObject stageGO = stage.gameObject;
                // stageGO is declared inside the loop body, so each lambda captures its own
                // button. A single click first selects that stage, then accepts.
                stage.onClick.AddListener(() => { menu.ButtonSelectionStage(stageGO); menu.ButtonAccept(); });
                menu.stageGO[i] = stage.GetComponent<Image>();
                menu.countries[i] = new StageSelectionMenu.StageSelectionPair
                {
                    Country = stages[i],
                    Thumbnail = UI.Art("Stages/thumbnail_" + stages[i].ToString().ToLower())
                };
            }
            // The selector picture is created at the centre; its placement over a stage is left to
            // StageSelectionMenu.
            menu.selectorGO = UI.Picture(go.transform, "Selector", "UI/selector").gameObject;
            UI.Button(go.transform, "Button_Back", "BACK", null, menu.ButtonCancel, -300, -450);
            return go;
        }

        static GameObject BuildOnlineMenu(Transform parent, MenusManager menus)
        {
            GameObject go = Menu("OnlineMenu", parent);
            go.AddComponent<OnlineMenu>();
            // Field returns the displayed Text, not the InputField, so MenusManager reads the
            // typed values from those labels.
            menus.UsernameText = Field(go.transform, "InputField_UserName", 100);
            menus.PasswordText = Field(go.transform, "InputField_Password", 50);
            Button login = UI.Button(go.transform, "Button_Login", "LOGIN", null, menus.OnLoginButtonClick, -100, -50);
            Button register = UI.Button(go.transform, "Button_Register", "REGISTER", null, menus.OnRegisterButtonClick, 100, -50);
            // The Text's parent is the node that carries the InputField, so taking
            // transform.parent collects the whole field objects alongside the two buttons.
            menus.LoginObjects = new[] { menus.UsernameText.transform.parent.gameObject, menus.PasswordText.transform.parent.gameObject, login.gameObject, register.gameObject };
            menus.WelcomeText = UI.Label(go.transform, "WelcomeText", "WELCOME", null, 0, 200).gameObject;
            // The welcome label is kept both as WelcomeText and in this list of objects hidden
            // before login.
            menus.HideObjectsBeforeLogin = new[] { menus.WelcomeText };
            return go;
        }

        /// <summary>
        /// Builds a node that carries an InputField and a child label, which serves as the field's
        /// textComponent.
        /// </summary>
        static Text Field(Transform parent, string name, float y)
        {
            GameObject go = UI.Node(name, parent, 0, y);
            InputField field = go.AddComponent<InputField>();
            field.textComponent = UI.Label(go.transform, "Text");
            return field.textComponent;
        }

        static GameObject BuildOptions(Transform parent)
        {
            GameObject go = Menu("OptionsMenu", parent);
            OptionsMenu options = go.AddComponent<OptionsMenu>();
            Transform t = go.transform;

            options.GroupButtons = UI.Node("Options", t);
            Transform groups = options.GroupButtons.transform;
            // Group rows are 80 apart, from y 200 down to y -200. Each value control sits at x
            // 200, to the right of the row's label.
            Transform language = Group(groups, "Group_Language", "LANGUAGE", "OPTIONS_LANGUAGE", 200);
            options.FlagImage = UI.Picture(language, "Flag", null, 200, 0);
            Transform music = Group(groups, "Group_MusicVolume", "MUSIC VOLUME", "OPTIONS_MUSIC_VOLUME", 120);
            options.MusicVolumeSlider = Slider(music, options.OnChangedMusicVolume);
            Transform fx = Group(groups, "Group_FXVolume", "FX VOLUME", "OPTIONS_FX_VOLUME", 40);
            options.FXVolumeSlider = Slider(fx, options.OnChangedSoundFXVolume);
            Transform resolution = Group(groups, "Group_Resolution", "RESOLUTION", "OPTIONS_RESOLUTION", -40);
            options.ResolutionText = UI.Label(resolution, "Value", string.Empty, null, 200, 0);
            Transform fullScreen = Group(groups, "Group_FullScreen", "FULL SCREEN", "OPTIONS_FULLSCREEN", -120);
            // The toggle node gets no graphics or listener here.
            options.FullScreenToggle = UI.Node("Toggle", fullScreen, 200, 0).AddComponent<Toggle>();
            // This row gets only its label and hidden arrows, with no control and no handler.
            Group(groups, "Group_ResetProgress", "RESET PROGRESS", "OPTIONS_RESET_PROGRESS", -200);

            // The accept hint and the d-pad hint both start hidden.
            options.AcceptImageGO = UI.Node("AcceptImage", t, 300, -300, false);
            UI.Picture(options.AcceptImageGO.transform, "Icon", "UI/button_a").gameObject.AddComponent<FixButtonIconRenderer>();
            options.LeftRightImageGO = UI.Picture(t, "LeftRightImage", "UI/button_dpad", 300, -350, false).gameObject;
            options.leftStar = UI.Picture(t, "StarLeft", "UI/star", -300, 0).gameObject;
            options.rightStar = UI.Picture(t, "StarRight", "UI/star", 300, 0).gameObject;
            UI.Button(t, "Button_Back", "BACK", null, options.BackMainMenu, -300, -400);
            return go;
        }

        /// <summary>
        /// Builds a row with its localized label at x -200 and the arrow labels at 100 and 350. The
        /// arrows start hidden, and the row's transform is returned for its value control.
        /// </summary>
        static Transform Group(Transform parent, string name, string label, string term, float y)
        {
            GameObject group = UI.Node(name, parent, 0, y);
            UI.Label(group.transform, "Text_Control", label, term, -200, 0);
            // The arrows are built inactive, so only code that activates them can show them.
            UI.Label(group.transform, "Text_Left", "<", null, 100, 0).gameObject.SetActive(false);
            UI.Label(group.transform, "Text_Right", ">", null, 350, 0).gameObject.SetActive(false);
            return group.transform;
        }

        /// <summary>
        /// The slider runs from 0 to 10 in whole steps, so it holds eleven possible values.
        /// </summary>
        static Slider Slider(Transform parent, UnityEngine.Events.UnityAction onChanged)
        {
            Slider slider = UI.Node("Slider", parent, 200, 0).AddComponent<Slider>();
            slider.minValue = 0;
            slider.maxValue = 10;
            slider.wholeNumbers = true;
            // The new value is dropped and onChanged gets no argument.
            slider.onValueChanged.AddListener(value => onChanged());
            return slider;
        }

        static GameObject BuildCredits(Transform parent)
        {
            GameObject go = Menu("CreditsMenu", parent);
            CreditsMenu credits = go.AddComponent<CreditsMenu>();
            // CreditsMenu receives the label's RectTransform rather than the Text component.
            credits.CreditsText = (RectTransform)UI.Label(go.transform, "CreditsText", string.Empty, "CREDITS_TEXT").transform;
            return go;
        }
    }
}

/*
 * Builds the managers that outlive scene loads, links the popup and the cheats window to
 * GlobalManager, and fills ResourcesManager's sprite and audio tables and GamersNetworkManager's
 * achievement list. It then marks all ten objects DontDestroyOnLoad and loads Menus.
 * EventModeEnabled is read into GlobalManager once, at build time, and Game's Boot case checks
 * GlobalManager.Instance before calling Build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SBJB2TE.Host
{
    /// <summary>
    /// The first scene: the managers that live through the whole game, then the menus.
    /// </summary>
    internal static class BootScene
    {
        /// <summary>
        /// Each name is both an AudioResource key and its path under Sounds/; for example, SFX_Win
        /// is loaded from Sounds/SFX_Win.
        /// </summary>
        static readonly string[] SOUNDS =
        {
            "MenuMusic", "PlayerSelectionMusic", "SFX_Select", "SFX_Select_Character", "SFX_Confirm_Button", "SFX_BetAll_Button",
            "SFX_Hit_Button", "SFX_Stand_Button", "SFX_Set_Coin_1", "SFX_Set_Coin_2", "SFX_Set_Coin_3", "SFX_Give_Card_1",
            "SFX_Give_Card_2", "SFX_Give_Card_3", "SFX_Win", "SFX_Lose", "SFX_Defeated", "SFX_Voice_Blackjack_1",
            "SFX_Voice_Blackjack_2", "SFX_Voice_FirstRound", "SFX_Voice_NewRound", "SFX_Voice_FinalRound", "SFX_Voice_Fight",
            "SFX_Voice_YouWin", "SFX_Voice_YouLose", "SFX_Sound_SpinWheel"
        };

        /// <summary>
        /// Each entry gives the key flag_&lt;name&gt;_big and the path Flags/flag_&lt;name&gt;_big,
        /// so south_africa becomes flag_south_africa_big; the arena scene loads ten of these same
        /// sprites directly.
        /// </summary>
        static readonly string[] FLAGS =
        {
            "albania", "australia", "china", "colombia", "france", "germany", "japan", "south_africa", "spain", "usa",
            "korea", "italy", "brazil", "russia", "turkey"
        };

        /// <summary>Event mode, as the scene's GlobalManager would have it set.</summary>
        public static bool EventModeEnabled;

        public static void Build()
        {
            GameObject global = UI.Root("GlobalManager");
            GlobalManager globalManager = global.AddComponent<GlobalManager>();
            global.AddComponent<SteamScript>();
            // Copied once here; setting EventModeEnabled after Build does not change this
            // GlobalManager.
            globalManager.EventModeEnabled = EventModeEnabled;

            GameObject popup = UI.Root("PopupMessage");
            PopupMessage popupMessage = popup.AddComponent<PopupMessage>();
            popupMessage.TextObject = UI.Label(popup.transform, "Text");
            popupMessage.AcceptButton = UI.Button(popup.transform, "Button_Accept", "OK", null, popupMessage.OnAcceptPressed, 100, -100).gameObject;
            popupMessage.CancelButton = UI.Button(popup.transform, "Button_Cancel", "CANCEL", null, popupMessage.OnCancelPressed, -100, -100).gameObject;
            globalManager.PopupMessageWindow = popupMessage;

            GameObject cheats = UI.Root("CheatsGUI");
            CheatsGUI cheatsGUI = cheats.AddComponent<CheatsGUI>();
            cheatsGUI.background = cheats.AddComponent<Image>();
            globalManager.CheatsWindow = cheatsGUI;

            GameObject resources = UI.Root("ResourcesManager");
            ResourcesManager resourcesManager = resources.AddComponent<ResourcesManager>();
            var sprites = new List<SpriteResource>();
            foreach (string flag in FLAGS)
                sprites.Add(new SpriteResource { Key = "flag_" + flag + "_big", SpriteObject = UI.Art("Flags/flag_" + flag + "_big") });
            // One sprite per integer from 0 up to TOTAL_CHARACTERS - 1, each cast back to the
            // enum; the key and the path under Characters/ use the same character_ name.
            for (int i = 0; i < (int)SBJB2TECharacters.TOTAL_CHARACTERS; i++)
            {
                string name = "character_" + SBJB2TEUtils.CharacterEnumToString((SBJB2TECharacters)i);
                sprites.Add(new SpriteResource { Key = name, SpriteObject = UI.Art("Characters/" + name) });
            }
            sprites.Add(new SpriteResource { Key = "character_unlock", SpriteObject = UI.Art("Characters/character_unlock") });
            resourcesManager.Sprites = sprites.ToArray();
            resourcesManager.Audios = SOUNDS.Select(s => new AudioResource { Key = s, AudioObject = UI.Sound("Sounds/" + s) }).ToArray();

            GameObject gamers = UI.Root("GamersNetworkManager");
            GamersNetworkManager gamersNetworkManager = gamers.AddComponent<GamersNetworkManager>();
            // One entry per value of SBJB2TEAchievements except UNKNOWN; each store id is built
            // from the value's name, prefixed ACH_ as written, or gpg_ and gc_ in lower case.
            gamersNetworkManager.Achievements = Enum.GetValues(typeof(SBJB2TEAchievements)).Cast<SBJB2TEAchievements>()
                .Where(a => a != SBJB2TEAchievements.UNKNOWN)
                .Select(a => new GamersNetworkManager.Achievement
                {
                    GameID = a,
                    SteamID = "ACH_" + a,
                    GooglePlayID = "gpg_" + a.ToString().ToLower(),
                    GameCenterID = "gc_" + a.ToString().ToLower()
                }).ToArray();

            GameObject[] managers =
            {
                global, popup, cheats, resources, gamers,
                Manager<SoundManager>("SoundManager"),
                Manager<InputManager>("InputManager"),
                Manager<TweenManager>("TweenManager"),
                Manager<EventSystem>("EventSystem"),
                Manager<SBJB2TELocalizationParamsManager>("LocalizationParamsManager")
            };
            foreach (GameObject manager in managers)
            {
                // Every object except the popup is set active here; all ten, the popup included,
                // are kept across scene loads.
                if (manager != popup) manager.SetActive(true);
                UnityEngine.Object.DontDestroyOnLoad(manager);
            }

            // Loaded only after the managers are marked, so Menus starts with them in place.
            SceneManager.LoadScene("Menus");
        }

        static GameObject Manager<T>(string name) where T : Component
        {
            GameObject go = UI.Root(name);
            go.AddComponent<T>();
            return go;
        }
    }
}

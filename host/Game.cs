using UnityEngine;
using UnityEngine.SceneManagement;

namespace SBJB2TE.Host
{
    /// <summary>
    /// Unity's part of starting the game: the scenes of the build, built in code when the game loads them.
    /// </summary>
    public static class Game
    {
        public static readonly string[] SCENES = { "Boot", "Menus", "Arena", "EventModeEnding" };

        /// <summary>Event mode, as the boot scene's GlobalManager would have it set.</summary>
        public static bool EventModeEnabled { get => BootScene.EventModeEnabled; set => BootScene.EventModeEnabled = value; }

        /// <summary>The spin wheel's items (colour and coins) that the Arena scene gives to its wheel.</summary>
        public static SpinWheelItem[] WheelItems => ArenaScene.WHEEL_ITEMS;

        public static void Start()
        {
            EngineHost.Scenes.Clear();
            EngineHost.Scenes.AddRange(SCENES);
            EngineHost.SceneBuilder = Build;
            EngineHost.LoadFirstScene();
        }

        static void Build(string scene)
        {
            switch (scene)
            {
                case "Boot":
                    if (GlobalManager.Instance == null)
                        BootScene.Build();
                    else
                        SceneManager.LoadScene("Menus"); // the persistent managers are already there
                    break;
                case "Menus":
                    MenusScene.Build();
                    break;
                case "Arena":
                    ArenaScene.Build();
                    break;
                case "EventModeEnding":
                    EventModeEndingScene.Build();
                    break;
                default:
                    Debug.LogError("[Host] Unknown scene " + scene);
                    break;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using SBJB2TE.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SBJB2TE.Tests
{
    /// <summary>
    /// A new start of the game for one test: the engine and the game's static state as at a new start of the
    /// player, the data folders in a temporary folder, and the scenes built by the host. Frames are stepped by the test.
    /// </summary>
    public sealed class Session : IDisposable
    {
        /// <summary>
        /// Each step advances engine time by 0.05 s, so one second is 20 frames.
        /// </summary>
        public const float FRAME = 0.05f;
        /// <summary>
        /// A new folder per session keeps saves from leaking between tests. It is deleted in
        /// Dispose.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "sbjb2te-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Log = new List<string>();

        public Session(int seed = 1, bool eventMode = false, bool boot = true)
        {
            // The game's statics and the recorded server and platform calls are cleared before the
            // paths and platform are set for the boot.
            EngineHost.Reset();
            ResetStatics(typeof(GlobalManager).Assembly);
            GameSparks.Core.GSTestServer.Clear();
            Prime31.GPGManager.StandInClear();
            Prime31.PlayGameServices.StandInClear();
            Prime31.EtceteraAndroid.StandInClear();
            Steamworks.SteamAPI.StandInRunning = false;
            Steamworks.SteamUserStats.StandInAchievements.Clear();

            EngineHost.Platform = RuntimePlatform.WindowsPlayer;
            EngineHost.DataPath = Path.Combine(Folder, "Data");
            EngineHost.PersistentDataPath = Path.Combine(Folder, "Saves");
            Directory.CreateDirectory(EngineHost.DataPath);
            EngineHost.LogWritten += Log.Add;
            // Runs that draw from UnityEngine.Random repeat for the same seed.
            UnityEngine.Random.InitState(seed);
            Game.EventModeEnabled = eventMode;
            // With boot false a test can write settings before the start, or test static modules
            // with no scene.
            if (boot) Boot();
        }

        /// <summary>Quits and starts the player again on the same data folders.</summary>
        public void Restart()
        {
            // The folder, seed and Log subscription are left as they are, so the saves and log
            // carry over.
            EngineHost.Reset();
            ResetStatics(typeof(GlobalManager).Assembly);
            Boot();
        }

        /// <summary>Starts the player and runs it until the main menu is up.</summary>
        public void Boot()
        {
            Game.Start();
            // The boot only counts as done once Start game has focus, so the first key a test
            // sends acts on the main buttons.
            Until(() => MenusManager.Instance != null && MenusManager.Instance.mainMenu.activeInHierarchy && Selected == "Button_StartGame", 5f);
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) EngineHost.Step(FRAME);
        }

        /// <summary>
        /// Rounding is up: Wait(1.5f) is 30 frames, and any positive time is at least one frame.
        /// </summary>
        public void Wait(float seconds) => Step((int)Math.Ceiling(seconds / FRAME));

        /// <summary>Steps frames until the condition holds; fails the test when it doesn't in that time.</summary>
        public void Until(Func<bool> condition, float seconds, string what = null)
        {
            // The condition is checked before each step, so one already true costs no frame. A
            // limit of 1f gives about 20 checks plus the final one.
            for (float t = 0; t < seconds; t += FRAME)
            {
                if (condition()) return;
                Step();
            }
            Assert.True(condition(), "Timed out waiting for " + (what ?? "the condition") + ". Last log lines:\n" + string.Join("\n", Log.TakeLast(20)));
        }

        /// <summary>A command as typed at the console (a key, a pad button, a click...), then a few frames.</summary>
        public void Input(params string[] commands)
        {
            foreach (string command in commands)
            {
                // An unknown command fails at once instead of being skipped silently.
                Assert.True(ConsoleGame.Execute(command), "unknown command " + command);
                // Every command is followed by 4 frames (0.2 s). Waits measured in tests include
                // this time.
                Step(4);
            }
        }

        /// <summary>The game's scripts threw nothing (Unity would have logged it and gone on).</summary>
        public void AssertNoExceptions() => Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));

        /// <summary>
        /// This is null when there is no EventSystem or nothing is selected.
        /// </summary>
        public string Selected => UnityEngine.EventSystems.EventSystem.current?.currentSelectedGameObject?.name;

        public static T Find<T>(string name) where T : Component => ConsoleGame.Find<T>(name);

        public void Dispose()
        {
            EngineHost.LogWritten -= Log.Add;
            EngineHost.Reset();
            // An IOException leaves the folder behind. Other exceptions propagate.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        /// <summary>Runs a type's static initializer again (reflection's Invoke would not).</summary>
        static void RunTypeInitializer(Type type)
        {
            // The method is owned by the type's module with visibility checks skipped, so it may
            // call the private static constructor.
            var rerun = new DynamicMethod("Rerun" + type.Name, null, Type.EmptyTypes, type.Module, true);
            ILGenerator il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            rerun.Invoke(null, null);
        }

        /// <summary>
        /// The game's classes keep singletons and flags in static fields: as at a new start of the player, they go
        /// back to their defaults and their static initializers run again.
        /// </summary>
        static void ResetStatics(Assembly assembly)
        {
            // Open generic types and types whose names contain '<' are skipped.
            foreach (Type type in assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains("<")))
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsLiteral && !field.IsInitOnly)
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                // The initializer runs after the fields are cleared, so its assignments are the
                // ones that remain.
                if (type.TypeInitializer != null) RunTypeInitializer(type);
            }
        }
    }
}

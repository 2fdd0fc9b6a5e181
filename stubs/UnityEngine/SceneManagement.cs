// Stand-in for Unity's engine (UnityEngine), which can't be had here: loading a scene destroys what was not
// kept (DontDestroyOnLoad) and asks the host to build the named scene, in the next frame as Unity does.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => !string.IsNullOrEmpty(name) && name == EngineHost.CurrentScene && !EngineHost.IsLoadPending;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = EngineHost.CurrentScene };
        public static Scene GetSceneAt(int index) => GetActiveScene();
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Debug.Log("[SceneManager] Loading scene " + sceneName);
            EngineHost.LoadScene(sceneName);
        }
        public static void LoadScene(int sceneBuildIndex) => LoadScene(EngineHost.Scenes[sceneBuildIndex]);
    }
}

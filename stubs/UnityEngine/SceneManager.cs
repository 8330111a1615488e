// Stand-in for the Unity engine's scene manager: LoadScene takes effect at the end of the frame, and the host builds the new scene on sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string activeScene = "";

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = activeScene };

        public static void LoadScene(string sceneName) => Engine.scenesToLoad.Enqueue(sceneName);

        internal static void SceneLoaded(string sceneName)
        {
            activeScene = sceneName;
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            activeScene = "";
            sceneLoaded = null;
        }
    }
}

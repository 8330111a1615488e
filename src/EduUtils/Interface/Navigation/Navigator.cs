using UnityEngine;
using UnityEngine.SceneManagement;

namespace EduUtils.Interface.Navigation
{
    /// <summary>
    /// Loads scenes by name; made on first use, it outlives the loads, and isLoading holds from
    /// LoadLevel until the scene has loaded.
    /// </summary>
    public class Navigator : MonoBehaviour
    {
        private static Navigator instance;

        public bool isLoading = false;

        public static Navigator getInstance()
        {
            if (instance == null)
            {
                instance = new GameObject("Navigator").AddComponent<Navigator>();
                DontDestroyOnLoad(instance.gameObject);
                SceneManager.sceneLoaded += instance.SceneLoaded;
            }
            return instance;
        }

        public void LoadLevel(string sceneName)
        {
            isLoading = true;
            SceneManager.LoadScene(sceneName);
        }

        private void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            isLoading = false;
        }
    }
}

/*
 * Remembers the chapter scene's name in a static field on Start, so that a button click and a
 * later navigation event can both return to it. A click passes the button's name and chapterIndex
 * through CapitolInterface_Data and the remembered scene through Clasa2_DataHolder, then loads
 * Intro through the Navigator.
 */
using EduUtils.Events;
using EduUtils.Interface.Events;
using EduUtils.Interface.Navigation;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EduUtils.Interface.CapitolInterface
{
    /// <summary>
    /// The chapter screen: each game button, named after its game's scene and intro picture, opens
    /// Intro for that game; a START navigation event for the chapter screen brings this scene back.
    /// </summary>
    public class CapitolInterface : MonoBehaviour
    {
        public GameObject[] gameButtons;
        public int chapterIndex;

        private static string capitolScene;

        public void Start()
        {
            capitolScene = SceneManager.GetActiveScene().name;
            NavigationEventSystem navigation = NavigationEventSystem.getInstance();
            // The handler is static and the event system survives scene loads, so removing it
            // before adding it keeps one subscription each time this scene loads again.
            navigation.NavigationStartEvent -= OnNavigationStart;
            navigation.NavigationStartEvent += OnNavigationStart;

            foreach (GameObject button in gameButtons)
                button.GetOrAddComponent<MouseEventSystem>().MouseEvent += OpenGame;
        }

        private void OpenGame(GameObject target, MouseEventType type)
        {
            // Other mouse event types are ignored, as are clicks while a load is under way.
            if (type != MouseEventType.CLICK || Navigator.getInstance().isLoading)
                return;

            CapitolInterface_Data.imageName = target.name;
            CapitolInterface_Data.fullName = target.name;
            CapitolInterface_Data.chapterIndex = chapterIndex;
            Clasa2_DataHolder.lastSceneName = capitolScene;
            Navigator.getInstance().LoadLevel("Intro");
        }

        private static void OnNavigationStart(NavigationEventParams navigation)
        {
            if (navigation.eventType == NavigationEventParams.EventType.START && navigation.targetType == NavigationEventParams.NavigationTargetType.CAPITOL)
                Navigator.getInstance().LoadLevel(capitolScene);
        }
    }
}

using UnityEngine;

namespace EduUtils.Interface.Events
{
    /// <summary>
    /// Carries navigation requests, such as Outro's way back to the chapter screen, to the screen
    /// that handles them; made on first use, it outlives scene loads.
    /// </summary>
    public class NavigationEventSystem : MonoBehaviour
    {
        public delegate void NavigationDelegate(NavigationEventParams navigation);

        private static NavigationEventSystem instance;

        public event NavigationDelegate NavigationStartEvent;

        public static NavigationEventSystem getInstance()
        {
            if (instance == null)
            {
                instance = new GameObject("NavigationEventSystem").AddComponent<NavigationEventSystem>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }

        public void dispatchNavivigationStartEvent(NavigationEventParams navigation)
        {
            NavigationStartEvent?.Invoke(navigation);
        }
    }
}

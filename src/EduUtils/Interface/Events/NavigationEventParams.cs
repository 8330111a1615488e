namespace EduUtils.Interface.Events
{
    /// <summary>
    /// What a navigation event asks for: the kind of event, the screen it targets and a scene name.
    /// </summary>
    public class NavigationEventParams
    {
        public enum EventType
        {
            START
        }

        public enum NavigationTargetType
        {
            CAPITOL
        }

        public readonly EventType eventType;
        public readonly NavigationTargetType targetType;
        public readonly string sceneName;

        public NavigationEventParams(EventType eventType, NavigationTargetType targetType, string sceneName)
        {
            this.eventType = eventType;
            this.targetType = targetType;
            this.sceneName = sceneName;
        }
    }
}

namespace EduUtils.Interface
{
    /// <summary>
    /// What the video screen is to play and the scenes it returns to; Create keeps it for the
    /// VideoPlayer scene to read. The callers do not show what the six switches mean.
    /// </summary>
    public class MovieConfig
    {
        public enum MovieType
        {
            NORMAL
        }

        public static MovieConfig Current;

        public string movieFile;
        public string endScene;
        public string exitScene;
        public MovieType movieType;

        public static MovieConfig Create(string movieFile, string endScene, string exitScene, bool option1, bool option2, bool option3, bool option4, bool option5, MovieType movieType, bool option6)
        {
            Current = new MovieConfig
            {
                movieFile = movieFile,
                endScene = endScene,
                exitScene = exitScene,
                movieType = movieType
            };
            return Current;
        }
    }
}

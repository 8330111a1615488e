namespace EduUtils.Interface
{
    /// <summary>
    /// The program's licence state: without a bought licence the book stays a demo.
    /// </summary>
    public class MainInterface
    {
        public static bool ownsGame = false;
    }
}

/// <summary>
/// Static state carried between scenes: the book manager writes it before loading Intro, and Intro
/// and Outro read it. ResetData sets lastBookIndex to -1 and clears the rest.
/// </summary>
public class Clasa2_DataHolder
{
    public static string lastSceneName;
    public static int lastBookIndex;
    public static int lastSavedPage;

    public static int introImageIndex;
    public static string gameName;

    public static void ResetData()
    {
        lastSceneName = "";
        lastBookIndex = -1;
        lastSavedPage = 0;
        introImageIndex = 0;
        gameName = "";
    }
}

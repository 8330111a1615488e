/// <summary>
/// The last game's score (0, 50, 75 or 100), kept across the load of Outro.
/// </summary>
public class Clasa2ScoreHolder
{
    public static int LastScore;
}

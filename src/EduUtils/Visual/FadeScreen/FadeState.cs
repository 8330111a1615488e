namespace EduUtils.Visual.FadeScreen
{
    /// <summary>
    /// VISIBLE: the screen is fully covered; INVISIBLE: it is clear.
    /// </summary>
    public enum FadeState
    {
        VISIBLE,
        INVISIBLE
    }
}

namespace Assets.Scripts.Book
{
    /// <summary>
    /// One chapter page of the book: its game scenes and intro pictures by button, its worksheet
    /// files, and its documentary.
    /// </summary>
    [System.Serializable]
    public class ChapterDefinition
    {
        public int pageIndex;
        public string[] games;
        public string[] workSheets;
        public int[] introSpriteIndex;
        public bool hasDocumentary;
        public string documentaryName;
    }
}

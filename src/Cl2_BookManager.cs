/*
 * Drives a VirtualRevista book page by page. Start parses chapter definitions from JSON, wires
 * every game, worksheet and documentary button, and restores the last saved page one frame later.
 * Each page change looks up the chapter definition whose pageIndex equals the page-number field.
 * It then shows only the buttons that chapter fills in, and in the demo blocks pages past the
 * limit with the buy box. A game click stores the book, page, game name, intro image and scene in
 * Clasa2_DataHolder and loads Intro. A documentary click loads VideoPlayer. A worksheet click
 * opens a file under a Fise folder next to the data folder in Explorer.
 */
using Assets.Scripts.Book;
using EduUtils.Events;
using EduUtils.Interface.Navigation;
using EduUtils.Interface.UI;
using EduUtils.Interface.VirtualRevista;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Cl2_BookManager : MonoBehaviour
{
    #region ------------------ UNITY PARAMETERS ------------------ //

    [Header("Book Settings")]
    public TextAsset chapterJson;
    /// <summary>
    /// Refreshed from the page-number field by getCurrentChapterDefinition; all button handlers
    /// read their game, worksheet and documentary entries from it.
    /// </summary>
    [ReadOnly] public ChapterDefinition currentChapterDefinition;
    /// <summary>
    /// Replaced in Start by the definitions parsed from chapterJson, so values set in the Inspector
    /// do not survive.
    /// </summary>
    public ChapterDefinition[] chapterDefinitions;
    public BuyBox buyBox;

    [Header("Book references")]
    public VirtualRevista revista;
    public GameObject documentaryButton;
    public GameObject[] gameButtons;
    public GameObject[] workSheetsButtons;
    public GameObject[] specialCaseDocumentaryButtons;

    [Header("Settings")]
    public int bookIndex = 1;
    public float contentInitY;
    const int specialCasePageIndex = 12;

    #endregion

    #region -------------- UNITY FUNCTIONS ------------------ //

    void Start()
    {
        // JsonUtility only parses an object at the root, so the array is read through the
        // JsonHelper wrapper's chapterDefinitions field.
        JsonHelper jsonData = JsonUtility.FromJson<JsonHelper>(chapterJson.text);
        chapterDefinitions = jsonData.chapterDefinitions;

        foreach (var gameButton in gameButtons)
        {
            gameButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += openGame;
        }

        foreach (var workSheetButton in workSheetsButtons)
        {
            workSheetButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += OpenWorkSheets;
        }

        foreach (var documentaryButton in specialCaseDocumentaryButtons)
        {
            documentaryButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += openDocumentary;
        }

        if (documentaryButton != null)
            documentaryButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += openDocumentary;

        // Handlers are attached here, before loadLastViewedPage restores the saved page at the end
        // of this frame.
        revista.PageChanged += pageChanged;
        currentChapterDefinition = getCurrentChapterDefinition();
        StartCoroutine(loadLastViewedPage());
    }

    /// <summary>
    /// On a click, unless a scene is already loading, saves the book and page so the book can
    /// reopen there, then chooses the video name. The name is the clicked special button's name on
    /// special pages and the chapter's documentaryName elsewhere. It builds a MovieConfig for that
    /// name with .mp4 appended, passing the active scene name twice, and loads VideoPlayer.
    /// </summary>
    void openDocumentary(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            if (Navigator.getInstance().isLoading)
                return;

            Clasa2_DataHolder.lastBookIndex = bookIndex;
            Clasa2_DataHolder.lastSavedPage = currentChapterDefinition.pageIndex;

            string documentaryName = "";

            if (bookIndex == 0)
            {
                if (currentChapterDefinition.pageIndex == specialCasePageIndex)
                {
                    // The clicked button's own GameObject name is the video file name; a button
                    // named Foo plays Foo.mp4.
                    int buttonIndex = Array.IndexOf(specialCaseDocumentaryButtons, target);
                    documentaryName = specialCaseDocumentaryButtons[buttonIndex].name;
                }
                else
                {
                    documentaryName = currentChapterDefinition.documentaryName;
                }
            }
            else
            {
                // Clasa3
                if (currentChapterDefinition.pageIndex == 58 || currentChapterDefinition.pageIndex == 72)
                {
                    int buttonIndex = Array.IndexOf(specialCaseDocumentaryButtons, target);
                    documentaryName = specialCaseDocumentaryButtons[buttonIndex].name;
                }
                else
                {
                    documentaryName = currentChapterDefinition.documentaryName;
                }
            }

            EduUtils.Interface.MovieConfig.Create(documentaryName + ".mp4", SceneManager.GetActiveScene().name, SceneManager.GetActiveScene().name, false, true, true, false, false, EduUtils.Interface.MovieConfig.MovieType.NORMAL, false);
            Navigator.getInstance().LoadLevel("VideoPlayer");
        }
    }

    /// <summary>
    /// In the demo, a page at or past maxPageToDisplayInDemo blocks the preview and opens the buy
    /// box on its question panel; a lower page hides the box. The chapter definition is then
    /// re-read and every button's visibility is set from it.
    /// </summary>
    void pageChanged(int definitionNumber)
    {
        if (!EduUtils.Interface.MainInterface.ownsGame)
        {
            // The field must hold an integer here, as int.Parse throws on anything else.
            int curPageNumber = int.Parse(revista.pageNumberField.text);

            if (curPageNumber >= revista.maxPageToDisplayInDemo)
            {
                revista.BlockPreview = true;
                buyBox.gameObject.SetActive(true);
                buyBox.codePanel.SetActive(false);
                buyBox.questionPanel.SetActive(true);
            }
            else
            {
                buyBox.gameObject.SetActive(false);
            }
        }

        currentChapterDefinition = getCurrentChapterDefinition();

        // Button i is shown only when entry i is non-empty: games {"A", ""} shows button 0 and
        // hides button 1. The games and workSheets arrays must be at least as long as the button
        // arrays.
        for (int i = 0; i < gameButtons.Length; i++)
        {
            gameButtons[i].SetActive(!string.IsNullOrEmpty(currentChapterDefinition.games[i]));
        }

        for (int i = 0; i < workSheetsButtons.Length; i++)
        {
            workSheetsButtons[i].SetActive(!string.IsNullOrEmpty(currentChapterDefinition.workSheets[i]));
        }

        //* check clasa 2 or clasa 3
        if (bookIndex == 0) //* clasa2
        {
            // On page 12 of book 0, all special documentary buttons replace the single regular
            // one.
            if (currentChapterDefinition.pageIndex == specialCasePageIndex)
            {
                foreach (var documButton in specialCaseDocumentaryButtons)
                {
                    documButton.SetActive(true);
                }
                documentaryButton.SetActive(false);
            }
            else
            {
                documentaryButton.SetActive(currentChapterDefinition.hasDocumentary);
                foreach (var documButton in specialCaseDocumentaryButtons)
                {
                    documButton.SetActive(false);
                }
            }
        }
        else // clasa3
        {
            // On pages 58 and 72 only that page's two special buttons are shown; the other two and
            // the regular documentary button are hidden.
            if (currentChapterDefinition.pageIndex == 58)
            {
                specialCaseDocumentaryButtons[0].SetActive(true);
                specialCaseDocumentaryButtons[1].SetActive(true);
                specialCaseDocumentaryButtons[2].SetActive(false);
                specialCaseDocumentaryButtons[3].SetActive(false);
                documentaryButton.SetActive(false);
            }
            else if (currentChapterDefinition.pageIndex == 72)
            {
                specialCaseDocumentaryButtons[0].SetActive(false);
                specialCaseDocumentaryButtons[1].SetActive(false);
                specialCaseDocumentaryButtons[2].SetActive(true);
                specialCaseDocumentaryButtons[3].SetActive(true);
                documentaryButton.SetActive(false);
            }
            else
            {
                documentaryButton.SetActive(currentChapterDefinition.hasDocumentary);
                foreach (var documButton in specialCaseDocumentaryButtons)
                {
                    documButton.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Resumes at the end of the current frame, after the Start calls of that frame have run.
    /// </summary>
    IEnumerator loadLastViewedPage()
    {
        yield return new WaitForEndOfFrame();
        // The field is written before LoadPage because getCurrentChapterDefinition parses that
        // field to find the chapter.
        revista.pageNumberField.text = Clasa2_DataHolder.lastSavedPage.ToString();
        revista.LoadPage(Clasa2_DataHolder.lastSavedPage);
    }

    void OpenWorkSheets(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            Navigator navigator = Navigator.getInstance();

            if (navigator.isLoading)
                return;

            int buttonIndex = Array.IndexOf(workSheetsButtons, target);
            // The data folder's parent plus Fise plus the file name: a dataPath of C:/App/App_Data
            // with worksheet x.pdf gives C:\App\Fise\x.pdf.
            string path = Path.GetFullPath(Application.dataPath + @"/..") + "\\Fise\\" + currentChapterDefinition.workSheets[buttonIndex];
            UnityEngine.Debug.Log(path);
            // Quotes inside the path are stripped, and the whole path is wrapped in quotes so
            // spaces stay one argument to explorer.exe.
            Process.Start("explorer.exe", "\"" + path.Replace("\"", "") + "\"");
        }
    }

    void openGame(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK)
        {
            Navigator navigator = Navigator.getInstance();

            if (navigator.isLoading)
                return;

            // Re-read from the field so the saved game matches the page on screen, not an older
            // definition.
            currentChapterDefinition = getCurrentChapterDefinition();
            SaveBookData(target);
            navigator.LoadLevel("Intro");
        }
    }

    /// <summary>
    /// The clicked button's index selects the matching entries in games and introSpriteIndex. Intro
    /// reads gameName and introImageIndex, and Outro returns to lastSceneName.
    /// </summary>
    void SaveBookData(GameObject target)
    {
        int buttonIndex = Array.IndexOf(gameButtons, target);

        Clasa2_DataHolder.lastBookIndex = bookIndex;

        Clasa2_DataHolder.lastSavedPage = currentChapterDefinition.pageIndex;
        Clasa2_DataHolder.gameName = currentChapterDefinition.games[buttonIndex];

        Clasa2_DataHolder.introImageIndex = currentChapterDefinition.introSpriteIndex[buttonIndex];
        Clasa2_DataHolder.lastSceneName = SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// Linear search for the definition whose pageIndex equals the field's number: with the field
    /// at 12 and pageIndex values 4 and 12, the second is returned. If no definition matches, the
    /// first is returned.
    /// </summary>
    ChapterDefinition getCurrentChapterDefinition()
    {
        for (int i = 0; i < chapterDefinitions.Length; i++)
        {
            if (chapterDefinitions[i].pageIndex == int.Parse(revista.pageNumberField.text))
                return chapterDefinitions[i];
        }

        return chapterDefinitions[0];
    }

    #endregion

    /// <summary>
    /// Wrapper matching the JSON root object, which holds a chapterDefinitions array.
    /// </summary>
    [System.Serializable]
    private class JsonHelper
    {
        public ChapterDefinition[] chapterDefinitions;
    }
}

/*
 * Drives the book, menu and chapter screens through the simulated player: each test resets the
 * engine, builds scenes as they load, then clicks buttons or sets the page field and checks
 * visible buttons, shared data-holder fields and the active scene. A LoadScene only takes effect
 * at the end of a frame, so every click or load is followed by a frame (Click's trailing one,
 * Frame or Run) before the scene is read. Both classes subscribe Scenes.Build after Player.Reset,
 * because the reset clears sceneLoaded and so stops handlers piling up between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Clasa2.Example;
using EduUtils.Interface;
using EduUtils.Interface.CapitolInterface;
using EduUtils.Interface.Navigation;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Clasa2.Tests
{
    public class BookTests
    {
        public BookTests()
        {
            Player.Reset();
            Clasa2_DataHolder.ResetData();
            SceneManager.sceneLoaded += (scene, mode) => Scenes.Build(scene.name);
            Navigator.getInstance().LoadLevel(Scenes.BookScene);
            // Run(0.1f) steps frames until the time reaches 0.1 s minus 1e-4, which takes five
            // frames of 0.02 s, so the queued book scene has loaded and run before any test
            // starts.
            Player.Run(0.1f);
        }

        /// <summary>
        /// This sets the field first, which raises onValueChanged when the text differs, and then
        /// loads the same page directly, so the shown number and the loaded page agree.
        /// </summary>
        static void TurnTo(int page)
        {
            Scenes.Book.revista.pageNumberField.text = page.ToString();
            Scenes.Book.revista.LoadPage(page);
        }

        [Fact]
        public void APageShowsTheButtonsItsDefinitionNames()
        {
            TurnTo(36);
            Cl2_BookManager book = Scenes.Book;
            // Select over activeSelf gives one flag per button in array order, so each expected
            // array also fixes the button count: eight game buttons and two worksheet buttons.
            Assert.Equal(new[] { true, true, true, true, true, true, false, false }, book.gameButtons.Select(b => b.activeSelf));
            Assert.Equal(new[] { true, false }, book.workSheetsButtons.Select(b => b.activeSelf));
            Assert.True(book.documentaryButton.activeSelf);
            Assert.All(book.specialCaseDocumentaryButtons, b => Assert.False(b.activeSelf));

            TurnTo(44);
            Assert.Equal(new[] { true, true, true, true, true, true, false, false }, book.gameButtons.Select(b => b.activeSelf));
            Assert.False(book.documentaryButton.activeSelf);
        }

        [Fact]
        public void AClass3SpecialPageShowsOnlyItsOwnDocumentaryButtons()
        {
            // The book scene stands as the class-3 book, whose pages 58 and 72 hold two special
            // documentaries each; past the demo limit the purchase question still comes.
            Cl2_BookManager book = Scenes.Book;
            book.bookIndex = 1;
            book.specialCaseDocumentaryButtons = Enumerable.Range(0, 4).Select(i => new GameObject("Documentar_" + i)).ToArray();
            book.chapterDefinitions[5].pageIndex = 58;
            book.chapterDefinitions[6].pageIndex = 72;

            TurnTo(36);
            // Page 72 turns on the last two of the four special buttons and hides the general
            // documentary button, and page 58 then swaps them for the first two.
            TurnTo(72);
            Assert.False(book.documentaryButton.activeSelf);
            Assert.Equal(new[] { false, false, true, true }, book.specialCaseDocumentaryButtons.Select(b => b.activeSelf));
            TurnTo(58);
            Assert.Equal(new[] { true, true, false, false }, book.specialCaseDocumentaryButtons.Select(b => b.activeSelf));
            Assert.True(book.buyBox.questionPanel.activeSelf && book.buyBox.gameObject.activeSelf);
        }

        [Fact]
        public void AGameButtonKeepsTheBooksPlaceAndOpensIntro()
        {
            // The saved page is cleared first, so the 20 checked below can only come from the
            // click.
            Clasa2_DataHolder.lastSavedPage = 0;
            TurnTo(20);
            // Click's second frame runs after the release, so the Intro scene queued by the button
            // is already active when it is checked.
            Player.Click(Scenes.Book.gameButtons[2]);

            Assert.Equal("Cap2_Game4", Clasa2_DataHolder.gameName);
            Assert.Equal(6, Clasa2_DataHolder.introImageIndex);
            Assert.Equal(20, Clasa2_DataHolder.lastSavedPage);
            Assert.Equal(0, Clasa2_DataHolder.lastBookIndex);
            Assert.Equal(Scenes.BookScene, Clasa2_DataHolder.lastSceneName);
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AWorksheetButtonAsksExplorerForTheSheetsPath()
        {
            // GetTempFileName creates an empty file, so an empty read means nothing has reported
            // yet.
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("EXPLORER_LOG", log);
            // The Explorer folder under the base directory goes first on PATH, joined with ':' as
            // on Unix-like systems, so a program there is found before any other of the same name.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(AppContext.BaseDirectory, "Explorer") + ":" + Environment.GetEnvironmentVariable("PATH"));
            TurnTo(4);
            Player.Click(Scenes.Book.workSheetsButtons[0]);

            string report = "";
            // This polls up to 100 times with 50 ms pauses, about five seconds, because the report
            // may arrive after the click returns.
            for (int i = 0; i < 100 && report == ""; i++)
            {
                Thread.Sleep(50);
                report = File.ReadAllText(log);
            }
            // Application.dataPath is the base directory plus /Data, so /.. and GetFullPath give
            // that directory without a trailing slash, and the backslash-joined sheet path is
            // appended as it is.
            string expected = Path.GetFullPath(Application.dataPath + "/..") + "\\Fise\\Fisa_Cap1.pdf";
            Assert.Equal("explorer.exe: open " + expected + " (no such file)", report.Trim());
        }

        [Fact]
        public void TheDocumentaryButtonSetsUpTheVideoAndOpensThePlayer()
        {
            TurnTo(36);
            Player.Click(Scenes.Book.documentaryButton);

            // endScene points back to the book, so the player can return there once the video
            // ends.
            Assert.Equal("Documentar_Cap3.mp4", MovieConfig.Current.movieFile);
            Assert.Equal(Scenes.BookScene, MovieConfig.Current.endScene);
            Assert.Equal("VideoPlayer", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void PastTheDemoLimitTheBuyBoxAsksAndThePreviewIsBlocked()
        {
            TurnTo(44);
            Assert.False(Scenes.Book.buyBox.gameObject.activeSelf);
            Assert.False(Scenes.Book.revista.BlockPreview);

            // Page 44 is still open to preview while 52 shows the purchase question with the code
            // panel hidden and blocks the preview.
            TurnTo(52);
            Assert.True(Scenes.Book.buyBox.gameObject.activeSelf);
            Assert.True(Scenes.Book.buyBox.questionPanel.activeSelf);
            Assert.False(Scenes.Book.buyBox.codePanel.activeSelf);
            Assert.True(Scenes.Book.revista.BlockPreview);
        }

        [Fact]
        public void ChapterKeysJumpToChapterStartsAndSwitchOffAtTheEnds()
        {
            NavKeyController keys = Scenes.NavKeys;
            GameObject next = keys.chapterKeyButtons[0].gameObject, back = keys.chapterKeyButtons[1].gameObject;

            // The first next lands on page 4 with back switched off, and the second on 20, where
            // the current chapter definition changes with the page.
            Player.Click(next);
            Assert.Equal("4", keys.v_Revista.pageNumberField.text);
            Assert.False(keys.chapterKeyButtons[1].interactable);
            Player.Click(next);
            Assert.Equal("20", keys.v_Revista.pageNumberField.text);
            Assert.Equal("Cap2_Game2", Scenes.Book.currentChapterDefinition.games[0]);

            // From a page inside a chapter, next opens the following chapter and back its own start.
            keys.v_Revista.pageNumberField.text = "25";
            Player.Click(next);
            Assert.Equal("36", keys.v_Revista.pageNumberField.text);
            keys.v_Revista.pageNumberField.text = "40";
            Player.Click(back);
            Assert.Equal("36", keys.v_Revista.pageNumberField.text);
            Assert.False(Scenes.Book.buyBox.gameObject.activeSelf);

            // The next chapter starts at the demo limit: the purchase question comes and the page stays.
            Player.Click(next);
            Assert.Equal("36", keys.v_Revista.pageNumberField.text);
            Assert.Equal("Cap3_Game1", Scenes.Book.currentChapterDefinition.games[0]);
            Assert.True(Scenes.Book.buyBox.questionPanel.activeSelf && Scenes.Book.buyBox.gameObject.activeSelf);

            keys.v_Revista.pageNumberField.text = "148";
            // No click happens after the text is set, so the keys' interactable flags must already
            // follow the page field's change: at 148 next is off and back is on.
            Assert.False(keys.chapterKeyButtons[0].interactable);
            Assert.True(keys.chapterKeyButtons[1].interactable);

            keys.DetailedView.SetActive(true);
            Player.Click(back);
            // While DetailedView is active, back leaves the page at 148 and the page field is no
            // longer interactable.
            Assert.Equal("148", keys.v_Revista.pageNumberField.text);
            Assert.False(keys.v_Revista.pageNumberField.interactable);
        }
    }

    public class MenuTests
    {
        public MenuTests()
        {
            Player.Reset();
            SceneManager.sceneLoaded += (scene, mode) => Scenes.Build(scene.name);
        }

        [Fact]
        public void TheChosenBookComesToTheCentreWithItsUnitsAndIsChosenAgainOnReturn()
        {
            Navigator.getInstance().LoadLevel("Meniu");
            // Run(0.5f) gives the menu 25 frames to load and run before the mouse acts.
            Player.Run(0.5f);
            InterfaceBookController menu = Scenes.Menu;
            // Each book's first child is the overlay that OnMouseEnter shows and OnMouseExit
            // hides.
            GameObject overlay = menu.books[1].transform.GetChild(0).gameObject;

            Player.Enter(menu.books[1]);
            Assert.True(overlay.activeSelf);
            Player.Exit(menu.books[1]);
            Assert.False(overlay.activeSelf);

            Player.Click(menu.books[1]);
            // A click on the other book while the books move is not taken.
            Player.Run(0.2f);
            Player.Click(menu.books[0]);
            Player.Run(1.1f);
            Assert.Equal(Vector3.zero, menu.books[1].transform.position);
            Assert.Equal(menu.switchPositions[1].position, menu.books[0].transform.position);
            // Assert.Equal with a precision of 3 compares the floats rounded to three decimal
            // places.
            Assert.Equal(0.5f, menu.books[0].transform.localScale.x, 3);
            Assert.All(menu.booksUnits[1].elements, u => Assert.Equal(-3f, u.transform.localPosition.y, 3));
            Assert.All(menu.booksUnits[0].elements, u => Assert.Equal(-6f, u.transform.localPosition.y, 3));

            Navigator.getInstance().LoadLevel("Meniu");
            // After a reload and 1.2 s, book 1 is centred again with its units raised, so the
            // choice survives the scene change.
            Player.Run(1.2f);
            Assert.Equal(Vector3.zero, Scenes.Menu.books[1].transform.position);
            Assert.All(Scenes.Menu.booksUnits[1].elements, u => Assert.Equal(-3f, u.transform.localPosition.y, 3));
        }

        /// <summary>The chapter screen with two games, and Intro and Outro set for it.</summary>
        static Clasa2CapitolInterface OpenChapterScreen()
        {
            // This handler is added after the constructor's Scenes.Build handler, and handlers run
            // in the order they were added, so Intro and Outro are already built when their
            // digital flags are turned off here.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name == "Capitole")
                {
                    Clasa2CapitolInterface chapter = Scenes.Make("Capitole").AddComponent<Clasa2CapitolInterface>();
                    chapter.gameButtons = new[] { Scenes.Sprite("Cap1_Game3"), Scenes.Sprite(Scenes.AbacusScene) };
                    chapter.chapterIndex = 1;
                }
                else if (scene.name == "Intro")
                    Scenes.Intro.digitalVersion = false;
                else if (scene.name == "Outro")
                    Scenes.Outro.isDigitalVersion = false;
            };
            Navigator.getInstance().LoadLevel("Capitole");
            Player.Run(0.1f);
            // The five frames of Run(0.1f) let the queued Capitole scene load before its chapter
            // interface is looked up.
            return GameObject.FindObjectsOfType<Clasa2CapitolInterface>()[0];
        }

        [Fact]
        public void TheChapterScreenOpensIntroWithTheChosenGameAndOutroBringsItBack()
        {
            // Button 1 is named after the abacus scene: the chapter index is stored for the way
            // back, Intro shows the matching picture, and Intro's next button opens that scene.
            Player.Click(OpenChapterScreen().gameButtons[1]);
            Player.Run(0.1f);
            Assert.Equal(1, CapitolInterface_Data.chapterIndex);
            Assert.Equal(Scenes.AbacusScene, Scenes.Intro.imageSequence.CurrentChild.name);
            Player.Click(Scenes.Intro.nextButton);
            Assert.Equal(Scenes.AbacusScene, SceneManager.GetActiveScene().name);

            Navigator.getInstance().LoadLevel("Outro");
            Player.Run(0.1f);
            Player.Click(Scenes.Outro.nextButton);
            Assert.Equal("Capitole", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheCloseButtonTakesAGameOpenedFromTheChapterScreenBackThere()
        {
            Player.Click(OpenChapterScreen().gameButtons[0]);
            Player.Run(0.1f);
            Player.Click(Scenes.Intro.nextButton);
            Player.Run(0.1f);
            Assert.Equal("Cap1_Game3", SceneManager.GetActiveScene().name);

            // A close button created inside the running game takes the player back to Capitole,
            // where the game was opened.
            Player.Click(Scenes.Sprite("close").AddComponent<GameCloseButton>().gameObject);
            Assert.Equal("Capitole", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheCloseManagerTurnsOnTheDefaultButtonWhichLeavesTheGame()
        {
            Clasa2_DataHolder.lastSceneName = Scenes.BookScene;
            GameObject game = Scenes.Make("game");
            // The object is built inactive so that the manager only becomes active after its
            // default button is assigned and disabled; activating it and running one frame lets
            // the manager switch the button on.
            game.SetActive(false);
            CloseButtonManager manager = game.AddComponent<CloseButtonManager>();
            manager.defaultCloseButton = Scenes.Sprite("close", game.transform).AddComponent<GameCloseButton>();
            manager.defaultCloseButton.enabled = false;
            game.SetActive(true);
            Player.Frame();

            Assert.True(manager.defaultCloseButton.enabled);
            Player.Click(manager.defaultCloseButton.gameObject);
            Assert.Equal(Scenes.BookScene, SceneManager.GetActiveScene().name);
        }
    }
}

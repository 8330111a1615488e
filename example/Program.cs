/*
 * Builds each scene's objects as it loads by hooking sceneLoaded to Scenes.Build, then loads the
 * menu and drives the menu, book, intro, abacus game and outro through Player calls, logging what
 * each screen shows. The static fields of Scenes are the state shared between the two files, and
 * each one is set only once its scene has loaded.
 */
using System.Linq;
using EduUtils.Interface.Navigation;
using Games.Cap1.Game1;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Clasa2.Example
{
    /// <summary>
    /// The start: does the Unity player's part for the program's real path. It builds each scene
    /// when it loads, clicks through it as a pupil would, and prints what happens.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Player.Reset();
            // The handler is added before the first LoadLevel so that the menu scene is built too;
            // without it, Scenes.Menu would still be unset when ChooseBook reads it.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                Debug.Log("== Scene " + scene.name);
                Scenes.Build(scene.name);
            };

            Navigator.getInstance().LoadLevel("Meniu");
            Player.Run(0.5f);
            ChooseBook();

            Player.Click(Scenes.OpenBookUnit.gameObject);
            Player.Run(0.1f);
            Debug.Log("Book open at page " + Scenes.Book.revista.pageNumberField.text);
            Player.Click(Scenes.NavKeys.chapterKeyButtons[0].gameObject);
            ShowPage();
            Player.Click(Scenes.Book.workSheetsButtons[0]);
            Player.Click(Scenes.Book.gameButtons[0]);

            Player.Run(0.1f);
            Player.Click(Scenes.Intro.nextButton);
            PlayAbacus(Scenes.Abacus);

            Player.Run(2f);
            // BuildOutro gives each star the children "empty" and "lit", so child index 1 means
            // lit; three stars showing "lit", "empty", "lit" log 2.
            Debug.Log("Stars lit: " + Scenes.Outro.starSequence.Count(s => s.CurrentChildIndex == 1));
            Player.Click(Scenes.Outro.nextButton);
            Player.Run(0.1f);
            ShowPage();
        }

        static void ChooseBook()
        {
            InterfaceBookController menu = Scenes.Menu;
            Player.Enter(menu.books[0]);
            // Child 0 is the overlay sprite that BuildMenu creates inactive, so this logs whether
            // the Enter call has turned it on.
            Debug.Log("Hovering the first book shows its overlay: " + menu.books[0].transform.GetChild(0).gameObject.activeSelf);
            Player.Exit(menu.books[0]);
            Player.Click(menu.books[0]);
            Player.Run(1.2f);
            Debug.Log("First book at " + menu.books[0].transform.position + ", its units at y = "
                + string.Join(", ", menu.booksUnits[0].elements.Select(u => u.transform.localPosition.y)));
        }

        static void ShowPage()
        {
            Cl2_BookManager book = Scenes.Book;
            // Pairs each game button with the game name at the same index of the current chapter,
            // keeping only active buttons; if buttons 0 and 2 are active, this logs games[0] and
            // games[2].
            Debug.Log("Page " + book.revista.pageNumberField.text + " offers: "
                + string.Join(", ", book.gameButtons.Select((b, i) => b.activeSelf ? book.currentChapterDefinition.games[i] : null).Where(g => g != null)));
        }

        /// <summary>
        /// Reads each shown number and adds that many beads; the first time it checks one bead short.
        /// </summary>
        static void PlayAbacus(AbacusGame game)
        {
            // Whether the first round, with its deliberately short check, is done.
            bool checkedShort = false;
            while (true)
            {
                Player.Run(1.6f);
                // The loop ends only when the active scene is no longer the abacus game.
                if (SceneManager.GetActiveScene().name != Scenes.AbacusScene)
                    return;

                // The display's digit sprite names are joined and parsed; a single slot showing
                // "7" gives 7.
                int shown = int.Parse(Scenes.ShownNumber(game.numberDisplay));
                Debug.Log("Pupil reads " + shown);
                // In the first round, shown 5 adds 4 beads, checks, adds the fifth bead and checks
                // again; later rounds add all 5 beads and check once.
                int beads = checkedShort ? shown : shown - 1;
                for (int i = 0; i < beads; i++)
                    AddBead(game);
                if (!checkedShort)
                {
                    Player.Click(game.checkButton);
                    AddBead(game);
                    checkedShort = true;
                }
                Player.Click(game.checkButton);
            }
        }

        static void AddBead(AbacusGame game)
        {
            // Each bead takes one click on the first increase button, followed by a short Run.
            Player.Click(game.increaseButtons[0]);
            Player.Run(0.1f);
        }
    }
}

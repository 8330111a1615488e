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
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                Debug.Log("== Scene " + scene.name);
                Scenes.Build(scene.name);
            };

            // What the book keeps for Intro and Outro when a game button is clicked.
            Clasa2_DataHolder.lastSceneName = "Carte2";
            Clasa2_DataHolder.gameName = Scenes.AbacusScene;
            Clasa2_DataHolder.introImageIndex = 0;
            Navigator.getInstance().LoadLevel("Intro");
            Player.Frame();

            Player.Click(Scenes.Intro.nextButton);
            PlayAbacus(Scenes.Abacus);

            Player.Run(2f);
            Debug.Log("Stars lit: " + Scenes.Outro.starSequence.Count(s => s.CurrentChildIndex == 1));
            Player.Click(Scenes.Outro.nextButton);
        }

        /// <summary>
        /// Reads each shown number and adds that many beads; the first time it checks one bead short.
        /// </summary>
        static void PlayAbacus(AbacusGame game)
        {
            bool checkedShort = false;
            while (true)
            {
                Player.Run(1.6f);
                if (SceneManager.GetActiveScene().name != Scenes.AbacusScene)
                    return;

                int shown = int.Parse(Scenes.ShownNumber(game.numberDisplay));
                Debug.Log("Pupil reads " + shown);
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
            Player.Click(game.increaseButtons[0]);
            Player.Run(0.1f);
        }
    }
}

/*
 * Checks the flow shared by all games: the intro loading the chosen game, the outro's stars and
 * its return to the book, and a full abacus round. GameRuleTests drives the base game class
 * through a subclass that exposes its protected question, answer, uniqueness and end calls. It
 * also checks Randomizer.
 */
using System.Collections.Generic;
using System.Linq;
using Clasa2.Example;
using EduUtils.GameUtil;
using EduUtils.Sound;
using Games.Cap1.Game1;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Clasa2.Tests
{
    public class GameFlowTests
    {
        /// <summary>
        /// Names of the scenes loaded during the test, filled by the sceneLoaded handler added in
        /// the constructor.
        /// </summary>
        readonly List<string> loaded = new List<string>();

        public GameFlowTests()
        {
            Player.Reset();
            SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        }

        [Fact]
        public void IntroShowsTheGamesPictureAndLoadsItOnceOnAClick()
        {
            // The data holder's static fields tell Intro which game to load and which picture to
            // show, so they are set before Intro is built.
            Clasa2_DataHolder.gameName = Scenes.AbacusScene;
            Clasa2_DataHolder.introImageIndex = 2;
            Scenes.Build("Intro");
            Player.Frame();
            Assert.Equal(2u, Scenes.Intro.imageSequence.CurrentChildIndex);

            // The click starts the load; the press seen in the next frame's Update must not start another.
            Player.Press(Scenes.Intro.nextButton);
            Player.Release(Scenes.Intro.nextButton);
            Player.Frame();

            // Only one load happened, even though the click was followed by a frame.
            Assert.Equal(new[] { Scenes.AbacusScene }, loaded);
        }

        [Theory]
        [InlineData(75, 2)]
        [InlineData(80, 0)]
        public void OutroLightsTheScoresStarsAndReturnsToTheBook(int score, int stars)
        {
            Clasa2ScoreHolder.LastScore = score;
            // The scene Outro's next button must return to.
            Clasa2_DataHolder.lastSceneName = "Carte2";
            Scenes.Build("Outro");
            Player.Run(2f);

            // With these scores, 75 lights two stars and 80 lights none. After two seconds, every
            // star has reached at least full scale.
            Assert.Equal(stars, Scenes.Outro.starSequence.Count(s => s.CurrentChild.name == "lit"));
            Assert.All(Scenes.Outro.starSequence, s => Assert.True(s.transform.localScale.x >= 1f));

            Player.Click(Scenes.Outro.nextButton);
            Assert.Equal("Carte2", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AbacusCountsARepeatedWrongCheckOnceAndEndsWithItsScore()
        {
            Scenes.Build(Scenes.AbacusScene);
            AbacusGame game = Scenes.Abacus;
            game.toAsk = 2;

            // Waits for the first number to be shown before reading it.
            Player.Run(1.2f);
            int first = int.Parse(Scenes.ShownNumber(game.numberDisplay));
            // One bead short of the number, which is a wrong answer; it is checked twice.
            AddBeads(game, first - 1);
            Player.Click(game.checkButton);
            Player.Click(game.checkButton);
            Assert.Single(SoundManager.getInstance().GetComponents<AudioSource>(), s => s.clip.name == "bad");

            // The one missing bead makes the count right.
            AddBeads(game, 1);
            Player.Click(game.checkButton);
            Player.Run(1.6f);
            int second = int.Parse(Scenes.ShownNumber(game.numberDisplay));
            // The next question starts from an empty first rod.
            Assert.Equal(0, game.currentCounts[0]);
            AddBeads(game, second);
            Player.Click(game.checkButton);
            // One of the two questions had a wrong check, which gives 50.
            Player.Run(0.6f);

            Assert.Equal(50, Clasa2ScoreHolder.LastScore);
            Assert.Equal("Outro", SceneManager.GetActiveScene().name);
        }

        static void AddBeads(AbacusGame game, int count)
        {
            // Leaves 0.1 s between bead clicks.
            for (int i = 0; i < count; i++)
            {
                Player.Click(game.increaseButtons[0]);
                Player.Run(0.1f);
            }
        }
    }

    public class GameRuleTests
    {
        /// <summary>
        /// Makes the base class's protected calls reachable from the tests.
        /// </summary>
        class ProbeGame : Clasa2MainGameScript<int>
        {
            public void Ask(bool keepBadAnswers = false) => RegisterQuestion(keepBadAnswers);
            public void Answer(bool correct, int value) => RegisterAnswer(correct, value);
            public bool Unique(int value) => IsUniqueBadAnswer(value);
            public void End() => die();
        }

        public GameRuleTests()
        {
            Player.Reset();
        }

        [Theory]
        [InlineData(4, 0, 100)]
        [InlineData(4, 1, 75)]
        [InlineData(4, 2, 50)]
        [InlineData(4, 3, 0)]
        public void ScoreIsTheShareOfQuestionsWithNoWrongAnswerInOutrosSteps(int questions, int missed, int score)
        {
            ProbeGame game = new GameObject("game").AddComponent<ProbeGame>();
            for (int q = 0; q < questions; q++)
            {
                game.Ask();
                if (q < missed)
                {
                    game.Answer(false, 1);
                    game.Answer(false, 2);
                }
                game.Answer(true, 3);
            }
            // Ending twice, and answering after the end, must leave the score as it stood at the
            // first end.
            game.End();
            game.Answer(false, 4);
            game.End();
            // A frame lets the Outro load take effect.
            Player.Frame();

            Assert.Equal(score, Clasa2ScoreHolder.LastScore);
            Assert.Equal("Outro", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AWrongAnswerIsUniqueOncePerQuestionUnlessTheQuestionKeepsThem()
        {
            ProbeGame game = new GameObject("game").AddComponent<ProbeGame>();
            game.Ask();
            Assert.True(game.Unique(5));
            game.Answer(false, 5);
            // Once a value was answered wrong in this question, it is no longer unique, while
            // other values still are.
            Assert.False(game.Unique(5));
            Assert.True(game.Unique(6));

            game.Ask(true);
            // A question asked with keepBadAnswers keeps the previous question's wrong answers;
            // the following plain question clears them.
            Assert.False(game.Unique(5));
            game.Ask();
            Assert.True(game.Unique(5));
        }

        [Fact]
        public void RandomizerDrawsEveryValueOfItsRangeOnceThenRefillsOnlyWhenAsked()
        {
            // Both bounds are included, so the range holds five values, 3 to 7.
            Randomizer randomizer = new Randomizer(3, 7);
            int[] range = { 3, 4, 5, 6, 7 };
            Assert.Equal(range, Enumerable.Range(0, 5).Select(_ => randomizer.getRandom()).OrderBy(v => v));

            // A draw from the empty pool leaves it empty; asked, the pool refills and gives each value once more.
            randomizer.getRandom();
            Assert.Equal(range, Enumerable.Range(0, 5).Select(_ => randomizer.getRandom(true)).OrderBy(v => v));
        }
    }
}

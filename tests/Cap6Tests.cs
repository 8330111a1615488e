using System.Linq;
using Clasa2.Example;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Clasa2.Tests.SceneHelpers;

namespace Clasa2.Tests
{
    public class Cap6Tests
    {
        public Cap6Tests()
        {
            Player.Reset();
        }

        static int Played(string clip) => SoundManager.getInstance().GetComponents<AudioSource>().Count(s => s.clip.name == clip);

        static void AssertEnd(int score)
        {
            Assert.Equal("Outro", SceneManager.GetActiveScene().name);
            Assert.Equal(score, Clasa2ScoreHolder.LastScore);
        }

        [Fact]
        public void StarWordCompletesEachWordWithTheStarCarryingItsPiece()
        {
            string[] pieces = { "soare", "luna" };
            GameObject prefab = Player.Prefab("words");
            prefab.AddComponent<ObjectSequence>();
            foreach (string piece in pieces)
            {
                GameObject word = Scenes.Sprite(piece + "_cuvant", prefab.transform);
                Scenes.Sprite(piece, word.transform);
                Scenes.Sequence("stars", word.transform, "v0", "v1");
                word.SetActive(piece == pieces[0]);
            }
            var game = Build<Games.Cap6.Game1.StarWordGame>("Cap6_Game1", g =>
            {
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.path = new[] { Scenes.Make("p0", g.transform, -4f).transform, Scenes.Make("p1", g.transform, 4f).transform };
                g.wordSequencePrefab = prefab.GetComponent<ObjectSequence>();
                g.answerStars = pieces.Select((p, i) =>
                {
                    ObjectSequence star = Scenes.Sequence("star" + i, g.transform, "v0", "v1");
                    foreach (Transform variant in star.transform)
                        Scenes.Sequence("piece", variant, p);
                    return star;
                }).ToArray();
            });

            for (int q = 0; q < 2; q++)
            {
                Player.Frame();
                ObjectSequence word = Object.FindObjectsOfType<ObjectSequence>().Last(s => s.name == "words(Clone)");
                GameObject hidden = word.CurrentChild.transform.GetChild(0).gameObject;
                Assert.False(hidden.activeSelf);
                Assert.Equal(0f, word.CurrentChild.GetComponent<SpriteRenderer>().color.a);
                ObjectSequence right = game.answerStars.First(s => s.GetComponentsInChildren<ObjectSequence>()[1].CurrentChild.name == hidden.name);
                if (q == 0)
                {
                    ObjectSequence wrong = game.answerStars.First(s => s != right);
                    Player.Click(wrong.gameObject);
                    Player.Click(wrong.gameObject);
                    Assert.Equal(1, Played("bad"));
                }
                Player.Run(1.5f);
                Assert.Equal(1f, word.CurrentChild.GetComponent<SpriteRenderer>().color.a);
                Player.Click(right.gameObject);
                Player.Run(0.6f);
                Assert.True(hidden.activeSelf);
                Player.Run(1f);
            }
            AssertEnd(50);
        }

        [Fact]
        public void RoboCalcFillsARobotWithThreeSumsThenBringsAnother()
        {
            var game = Build<Games.Cap6.Game2.RoboCalcGame>("Cap6_Game2", g =>
            {
                g.toAsk = 4;
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                g.typer = Scenes.Make("typer", g.transform).AddComponent<MathNumberTyper>();
                g.typer.keyboard = Keyboard(g.transform);
                g.typer.display = Scenes.NumberDisplay("typed", 2, g.transform);
                g.robots = Scenes.Make("robots", g.transform).AddComponent<ObjectSequence>();
                for (int i = 0; i < 2; i++)
                    Scenes.Sequence("robot" + i, g.robots.transform, "0", "1", "2", "3");
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.calcGen = new SimpleCalcGenerator { resultRange = new NumberRange(0, 99) };
                g.firstTerm = Scenes.NumberDisplay("first", 2, g.transform);
                g.secondTerm = Scenes.NumberDisplay("second", 2, g.transform);
                g.storedResults = Enumerable.Range(0, 3).Select(i => Scenes.NumberDisplay("stored" + i, 2, g.transform)).ToArray();
                foreach (var stored in g.storedResults)
                    stored.gameObject.SetActive(false);
            });
            Player.Frame();
            GameObject robot = game.robots.CurrentChild;

            for (int q = 0; q < 4; q++)
            {
                int sum = int.Parse(Scenes.ShownNumber(game.firstTerm)) + int.Parse(Scenes.ShownNumber(game.secondTerm));
                if (q == 0)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        Type(game.typer.keyboard, (sum + 1).ToString());
                        Player.Click(game.checkButton);
                        Assert.Equal("0", Scenes.ShownNumber(game.typer.display));
                    }
                    Assert.Equal(1, Played("bad"));
                }
                Type(game.typer.keyboard, sum.ToString());
                Player.Click(game.checkButton);
                if (q < 3)
                {
                    Assert.Equal(sum.ToString(), Scenes.ShownNumber(game.storedResults[q]));
                    Assert.Equal((q + 1).ToString(), robot.GetComponent<ObjectSequence>().CurrentChild.name);
                }
                if (q == 2)
                {
                    Player.Run(1.8f);
                    Assert.All(game.storedResults, s => Assert.False(s.gameObject.activeSelf));
                    Assert.NotSame(robot, game.robots.CurrentChild);
                }
            }
            AssertEnd(75);
        }
    }
}

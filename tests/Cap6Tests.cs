using System.Linq;
using Clasa2.Example;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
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
    }
}

/*
 * Drives six mini-games through scripted play and checks what the scene shows after each step.
 * Each test uses Build with a setup callback that wires sprites, sequences, number displays,
 * sounds and effects into the game's fields. It then advances time with Player.Frame and
 * Player.Run and gives input through Player.Click and Type. Right answers are read back from the
 * scene, from displayed numbers or the names of current children, so the tests never need to
 * predict generated content. Each test repeats a wrong input in its first round and expects "bad"
 * to have played exactly once, then ends with AssertOutro.
 */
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
            // xUnit builds a new instance for every test, so this reset runs before each Fact.
            Player.Reset();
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
                // Only the first word starts active.
                word.SetActive(piece == pieces[0]);
            }
            var game = Build<Games.Cap6.Game1.StarWordGame>("Cap6_Game1", g =>
            {
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.path = new[] { Scenes.Make("p0", g.transform, -4f).transform, Scenes.Make("p1", g.transform, 4f).transform };
                g.wordSequencePrefab = prefab.GetComponent<ObjectSequence>();
                // Each answer star is a sequence with variants v0 and v1, and each variant holds a
                // "piece" sequence whose only child is named after the piece.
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
                // The game is expected to instantiate the prefab, so the live copy carries Unity's
                // "(Clone)" suffix and the prefab itself, named "words", is skipped.
                ObjectSequence word = Object.FindObjectsOfType<ObjectSequence>().Last(s => s.name == "words(Clone)");
                // The hidden piece is the current word's first child. It must stay inactive, and
                // the word fully transparent, at the start of a round.
                GameObject hidden = word.CurrentChild.transform.GetChild(0).gameObject;
                Assert.False(hidden.activeSelf);
                Assert.Equal(0f, word.CurrentChild.GetComponent<SpriteRenderer>().color.a);
                // GetComponentsInChildren includes the star itself at index 0, so index 1 is the
                // "piece" sequence under the v0 variant. Its current child names the piece that
                // star carries.
                ObjectSequence right = game.answerStars.First(s => s.GetComponentsInChildren<ObjectSequence>()[1].CurrentChild.name == hidden.name);
                if (q == 0)
                {
                    ObjectSequence wrong = game.answerStars.First(s => s != right);
                    Player.Click(wrong.gameObject);
                    // The second click on the wrong star must not play "bad" again.
                    Player.Click(wrong.gameObject);
                    Assert.Equal(1, Played("bad"));
                }
                // After 1.5 s the word has to be opaque, and only then is the right star clicked.
                Player.Run(1.5f);
                Assert.Equal(1f, word.CurrentChild.GetComponent<SpriteRenderer>().color.a);
                Player.Click(right.gameObject);
                Player.Run(0.6f);
                // 0.6 s after the right click, the hidden piece is shown in the word.
                Assert.True(hidden.activeSelf);
                Player.Run(1f);
            }
            AssertOutro(50);
        }

        [Fact]
        public void RoboCalcFillsARobotWithThreeSumsThenBringsAnother()
        {
            var game = Build<Games.Cap6.Game2.RoboCalcGame>("Cap6_Game2", g =>
            {
                // Four questions against robots with four states "0" to "3". Each robot takes
                // three results, so the fourth question lands on the second robot.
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
                // A 0 to 99 result range fits the two-digit displays.
                g.calcGen = new SimpleCalcGenerator { resultRange = new NumberRange(0, 99) };
                g.firstTerm = Scenes.NumberDisplay("first", 2, g.transform);
                g.secondTerm = Scenes.NumberDisplay("second", 2, g.transform);
                g.storedResults = Enumerable.Range(0, 3).Select(i => Scenes.NumberDisplay("stored" + i, 2, g.transform)).ToArray();
                // Stored-result displays start hidden and are expected to appear one per correct
                // sum.
                foreach (var stored in g.storedResults)
                    stored.gameObject.SetActive(false);
            });
            Player.Frame();
            // The first robot is kept so the test can later confirm that another robot replaced
            // it.
            GameObject robot = game.robots.CurrentChild;

            for (int q = 0; q < 4; q++)
            {
                // The expected sum is computed from the two shown terms, whatever the generator
                // produced.
                int sum = int.Parse(Scenes.ShownNumber(game.firstTerm)) + int.Parse(Scenes.ShownNumber(game.secondTerm));
                if (q == 0)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        Type(game.typer.keyboard, (sum + 1).ToString());
                        Player.Click(game.checkButton);
                        // After each wrong check the typed display must be back at "0".
                        Assert.Equal("0", Scenes.ShownNumber(game.typer.display));
                    }
                    Assert.Equal(1, Played("bad"));
                }
                Type(game.typer.keyboard, sum.ToString());
                Player.Click(game.checkButton);
                if (q < 3)
                {
                    // Rounds 0 to 2 fill stored slot q, and the robot's state moves to q + 1. For
                    // example, the second sum moves the robot to state "2".
                    Assert.Equal(sum.ToString(), Scenes.ShownNumber(game.storedResults[q]));
                    Assert.Equal((q + 1).ToString(), robot.GetComponent<ObjectSequence>().CurrentChild.name);
                }
                if (q == 2)
                {
                    // After the third sum and 1.8 s, all stored results are hidden and a different
                    // robot is current. Round 3 then answers on that new robot without slot
                    // checks.
                    Player.Run(1.8f);
                    Assert.All(game.storedResults, s => Assert.False(s.gameObject.activeSelf));
                    Assert.NotSame(robot, game.robots.CurrentChild);
                }
            }
            AssertOutro(75);
        }

        [Fact]
        public void CosmosCalcFliesTheRocketToThePlanetWhoseProductItShows()
        {
            var game = Build<Games.Cap6.Game3.CosmosCalc>("Cap6_Game3", g =>
            {
                g.toAsk = 2;
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars", 2f);
                // The rocket starts at (0, -4) and flies for 1 s, which the position checks below
                // rely on.
                g.rocket = Scenes.Sprite("rocket", g.transform, 0f, -4f).AddComponent<Games.Cap6.Game3.Rocket>();
                g.rocket.flyDuration = 1f;
                // The product the player must match is read from this display through
                // rocket.Number.
                Scenes.NumberDisplay("number", 2, g.rocket.transform);
                g.planets = new Games.Cap6.Game3.Planet[3];
                for (int i = 0; i < 3; i++)
                {
                    // Planets sit at x = -4, 0 and 4, each with a runway one unit below it (y 2
                    // instead of 3).
                    var planet = Scenes.Make("planet" + i, g.transform, i * 4f - 4f, 3f).AddComponent<Games.Cap6.Game3.Planet>();
                    foreach (string look in new[] { "red", "blue", "green" })
                        Scenes.Sprite(look, planet.transform);
                    planet.Runway = Scenes.Make("runway" + i, g.transform, i * 4f - 4f, 2f).transform;
                    planet.firstNumber = Scenes.NumberDisplay("first" + i, 1, g.transform);
                    planet.secondNumber = Scenes.NumberDisplay("second" + i, 1, g.transform);
                    planet.op = Scenes.Sprite("op" + i, g.transform);
                    g.planets[i] = planet;
                }
                // Multiplication only, with both terms from 1 to 9, so each product is at most 81
                // and fits the two-digit rocket display.
                g.calcGenerator = new SimpleCalcGenerator { useAddition = false, useMultiplication = true,
                    firstTermRange = new NumberRange(1, 9), secondTermRange = new NumberRange(1, 9) };
            });
            SpriteRenderer rocket = game.rocket.GetComponent<SpriteRenderer>();

            for (int q = 0; q < 2; q++)
            {
                Player.Run(0.6f);
                // 0.6 s into each round the rocket must be back at its start position and fully
                // visible.
                Assert.Equal(new Vector3(0f, -4f), game.rocket.transform.position);
                Assert.Equal(1f, rocket.color.a);
                int shown = int.Parse(Scenes.ShownNumber(game.rocket.Number));
                // The right planet is the one whose two shown numbers multiply to the rocket's
                // number. If several match, First takes the earliest.
                var right = game.planets.First(p => int.Parse(Scenes.ShownNumber(p.firstNumber)) * int.Parse(Scenes.ShownNumber(p.secondNumber)) == shown);
                var wrong = game.planets.First(p => p != right);
                if (q == 0)
                    Player.Click(wrong.gameObject);
                Player.Click(right.gameObject);
                // The wrong click after the right answer must not add a second "bad" sound.
                Player.Click(wrong.gameObject);
                Assert.Equal(1, Played("bad"));
                // Right after the correct click, the chosen planet's first number is hidden.
                Assert.False(right.firstNumber.gameObject.activeSelf);
                Player.Run(2f);
                // Two seconds later the rocket has reached that planet's runway x, compared to
                // three decimal places.
                Assert.Equal(right.Runway.position.x, game.rocket.transform.position.x, 3);
                Player.Run(2f);
            }
            AssertOutro(50);
        }

        [Fact]
        public void AstronautClothesDressesABoyItemByItemThenTheNextBoy()
        {
            var game = Build<Games.Cap6.Game4.AstronautClothesGame>("Cap6_Game4", g =>
            {
                // Five questions cover four clothing items per boy, as in the four-step question
                // sequence. The fifth question starts dressing the second boy.
                g.toAsk = 5;
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                g.calcGen = new SimpleCalcGenerator { resultRange = new NumberRange(0, 99) };
                g.keyboard = Keyboard(g.transform);
                g.firstTerm = Scenes.NumberDisplay("first", 2, g.transform);
                g.secondTerm = Scenes.NumberDisplay("second", 2, g.transform);
                g.resultTerm = Scenes.Make("result", g.transform).AddComponent<MathNumberTyper>();
                g.resultTerm.keyboard = g.keyboard;
                g.cQuestion = Scenes.Sequence("question", g.transform, "casca_q", "costum_q", "cizme_q", "manusi_q");
                g.clothesOnBoys = Scenes.Make("clothes", g.transform).AddComponent<Games.Cap6.Game4.AstronautClothes>();
                Transform clothes = g.clothesOnBoys.transform;
                g.clothesOnBoys.Suit = Scenes.Sprite("costum", clothes);
                g.clothesOnBoys.Boots = Scenes.Sprite("cizme", clothes);
                g.clothesOnBoys.Gloves = Scenes.Sprite("manusi", clothes);
                g.clothesOnBoys.Helmets = new[] { Scenes.Sprite("casca0", clothes), Scenes.Sprite("casca1", clothes) };
                g.boys = new[] { Scenes.Sprite("boy0", g.transform), Scenes.Sprite("boy1", g.transform) };
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.goodEffectPrefab = Scenes.Effect<ParticleSystemCleaner>("stars");
            });
            Player.Frame();
            // After the first frame exactly one boy is active.
            GameObject boy = game.boys.Single(b => b.activeSelf);

            for (int q = 0; q < 5; q++)
            {
                int sum = int.Parse(Scenes.ShownNumber(game.firstTerm)) + int.Parse(Scenes.ShownNumber(game.secondTerm));
                if (q == 0)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        Type(game.keyboard, (sum + 1).ToString());
                        Player.Click(game.checkButton);
                    }
                    Assert.Equal(1, Played("bad"));
                    // The typer value must be 0 after the wrong checks.
                    Assert.Equal(0, game.resultTerm.Value);
                }
                Type(game.keyboard, sum.ToString());
                Player.Click(game.checkButton);
                Player.Run(0.5f);
                // GetComponentsInChildren skips inactive objects, so this counts the items now
                // worn: q = 0 gives 1 (a helmet), q = 3 gives 4, and q = 4 gives 1 again for the
                // new boy.
                Assert.Equal(q % 4 + 1, game.clothesOnBoys.GetComponentsInChildren<SpriteRenderer>().Length);
                if (q % 4 == 0)
                    Assert.True(game.clothesOnBoys.Helmets[System.Array.IndexOf(game.boys, game.boys.Single(b => b.activeSelf))].activeSelf);
                // The first boy stays active for rounds 0 to 3 and is gone 0.5 s after the fifth
                // answer.
                Assert.Equal(q == 4, !boy.activeSelf);
                Player.Run(3.3f);
            }
            AssertOutro(75);
        }

        [Fact]
        public void SaQuizGivesAStarToTheChildWhoseBubbleFillsTheGap()
        {
            // Each form names a sentence sequence with parts p0 and p1. Each part holds a "gap"
            // sequence started at index 2, its "..." child.
            string[] forms = { "s-a", "sa" };
            var game = Build<Games.Cap6.Game5.SaQuizGame>("Cap6_Game5", g =>
            {
                g.toAsk = 2;
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                g.sentences = Scenes.Make("sentences", g.transform).AddComponent<ObjectSequence>();
                foreach (string form in forms)
                    foreach (Transform sentence in Scenes.Sequence(form, g.sentences.transform, "p0", "p1").transform)
                        Scenes.Sequence("gap", sentence, "s-a", "sa", "...").setCurrentChildIndex(2);
                g.children = new[] { Scenes.Sprite("kid0", g.transform, -5f).transform, Scenes.Sprite("kid1", g.transform, 5f).transform };
                // Both bubbles can show either form. The test finds which one currently matches
                // the sentence.
                g.answerBubbles = new[] { Scenes.Sequence("bubble0", g.transform, forms), Scenes.Sequence("bubble1", g.transform, forms) };
                g.boyFaces = new[] { Scenes.Sequence("face0", g.transform, "neutral", "happy", "sad"), Scenes.Sequence("face1", g.transform, "neutral", "happy", "sad") };
                g.stars0 = new[] { Scenes.Sprite("star00", g.transform).transform, Scenes.Sprite("star01", g.transform).transform };
                g.stars1 = new[] { Scenes.Sprite("star10", g.transform).transform, Scenes.Sprite("star11", g.transform).transform };
                foreach (Transform star in g.stars0.Concat(g.stars1))
                    star.gameObject.SetActive(false);
                g.endGameEffectPrefab = Scenes.Effect<ParticleSystemCleaner>("end");
            });
            Player.Frame();

            int kid = 0;
            for (int q = 0; q < 2; q++)
            {
                string form = game.sentences.CurrentChild.name;
                // The sentence sequence's current child name is the form the gap needs, and kid is
                // the index of the bubble now showing it.
                kid = System.Array.FindIndex(game.answerBubbles, b => b.CurrentChild.name == form);
                if (q == 0)
                    Player.Click(game.answerBubbles[1 - kid].gameObject);
                Player.Click(game.answerBubbles[kid].gameObject);
                Player.Click(game.answerBubbles[1 - kid].gameObject);
                Assert.Equal(1, Played("bad"));
                // Walks from the current sentence to its current part, then to that part's gap,
                // which must now show the chosen form instead of "...".
                Assert.Equal(form, game.sentences.CurrentChild.GetComponent<ObjectSequence>().CurrentChild.transform.GetChild(0).GetComponent<ObjectSequence>().CurrentChild.name);
                Assert.Equal("happy", game.boyFaces[kid].CurrentChild.name);
                Assert.Equal("sad", game.boyFaces[1 - kid].CurrentChild.name);
                // Round q checks star q of the winning child.
                Assert.True((kid == 0 ? game.stars0 : game.stars1)[q].gameObject.activeSelf);
                Player.Run(2.2f);
            }
            Assert.False(game.answerBubbles[0].gameObject.activeSelf);
            Player.Run(2f);
            // The last winner is expected to end at x = 0, having started at -5 or 5.
            Assert.Equal(0f, game.children[kid].position.x);
            AssertOutro(50);
        }

        [Fact]
        public void SwapCalcChecksTheProductOfTheStarsSwappedOntoTheMiddleLine()
        {
            var game = Build<Games.Cap6.Game6.SwapCalcGame>("Cap6_Game6", g =>
            {
                g.toAsk = 2;
                g.allowSwapBetweenAllElements = true;
                g.allowResultGreaterThan_10 = true;
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                g.swapFXClip = Clip("swap");
                g.clickFXClip = Clip("click");
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.resultNumber = Scenes.NumberDisplay("result", 2, g.transform);
                g.stars = Enumerable.Range(0, 6).Select(i =>
                {
                    var star = Scenes.Sprite("star" + i, g.transform, i % 3 * 3f, i / 3 * 3f).AddComponent<Games.Cap6.Game6.ClickableStar>();
                    // Each star shows a single digit through its one number sequence.
                    star.numbers = new[] { Scenes.Sequence("digit", star.transform, "0", "1", "2", "3", "4", "5", "6", "7", "8", "9") };
                    star.border = Scenes.Sprite("border", star.transform).GetComponent<SpriteRenderer>();
                    star.border.color = new Color(1f, 1f, 1f, 0f);
                    star.swapSpeed = 0.3f;
                    star.row = i % 3;
                    star.line = 1 - i / 3;
                    return star;
                }).ToArray();
            });
            // The array is copied before the first frame so the loop indexes a fixed set of stars.
            var stars = game.stars.ToArray();
            Player.Frame();

            for (int q = 0; q < 2; q++)
            {
                int result = int.Parse(Scenes.ShownNumber(game.resultNumber));
                // Each star's shown digit is read directly from the star.
                int[] n = stars.Select(s => int.Parse(Scenes.ShownNumber(s))).ToArray();
                var six = Enumerable.Range(0, 6);
                // Tries every triple i < j < k for digits whose product equals the shown result.
                // For example, digits 2, 3 and 4 match a result of 24. First keeps the earliest
                // triple found.
                var factors = (from i in six from j in six from k in six
                               where i < j && j < k && n[i] * n[j] * n[k] == result
                               select new[] { stars[i], stars[j], stars[k] }).First();
                // The middle line is the row at y = 0, stars 0 to 2 at setup.
                var middle = stars.Where(s => s.transform.position.y < 1f).ToArray();
                if (q == 0)
                {
                    // Checking before any swap is wrong, and the repeated click must not play
                    // "bad" twice.
                    Player.Click(game.checkButton);
                    Player.Click(game.checkButton);
                    Assert.Equal(1, Played("bad"));
                }
                // Pairs each middle star that is not a factor with a factor outside the middle
                // line. For example, with the middle holding 0, 1, 2 and factors 1, 3, 4, the
                // pairs are (0, 3) and (2, 4). Both lists have the same length, so Zip uses every
                // pair.
                foreach (var (off, on) in middle.Except(factors).Zip(factors.Except(middle)))
                {
                    Player.Click(off.gameObject);
                    Player.Click(on.gameObject);
                    // 0.6 s covers a swap at swapSpeed 0.3 before the next pair is clicked.
                    Player.Run(0.6f);
                }
                // After the swaps the middle line holds exactly the factor stars, compared by name
                // in any order.
                Assert.Equal(factors.OrderBy(s => s.name), stars.Where(s => s.transform.position.y < 1f).OrderBy(s => s.name));
                Assert.All(stars, s => Assert.False(s.Selected));
                Player.Click(game.checkButton);
                // The "good" count grows by one each round.
                Assert.Equal(q + 1, Played("good"));
                Player.Run(2f);
            }
            AssertOutro(50);
        }
    }
}

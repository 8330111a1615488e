/*
 * Plays the six chapter 5 games, in seven facts, the same way as the chapter 4 facts. Each fact
 * builds the scene through SceneHelpers.Build, steps frames and time with Player, clicks, and
 * asserts on sounds, sequence children, visibility and positions. Helpers pick right and wrong
 * answers from what the scene shows: the hidden piece of a word, the letter that starts a word,
 * and the products shown on fish, balls and icebergs. Times builds the multiplication-only
 * generators that four of the games use.
 */
using System.Linq;
using Clasa2.Example;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using Games.Cap5.Game1;
using Games.Cap5.Game2;
using Games.Cap5.Game3;
using Games.Cap5.Game4;
using Games.Cap5.Game5;
using Games.Cap5.Game6;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

using static Clasa2.Tests.SceneHelpers;

namespace Clasa2.Tests
{
    public class Cap5Tests
    {
        /// <summary>
        /// Each fact gets a new instance, so the player is reset before every test.
        /// </summary>
        public Cap5Tests()
        {
            Player.Reset();
        }

        /// <summary>
        /// Three words each have their two-letter start hidden, and three snowballs carry those
        /// starts. A missed ball makes the face sad, and clicks are ignored until it has flown. The
        /// right ball then completes the word with its correct sprite.
        /// </summary>
        [Fact]
        public void SnowballIgnoresClicksWhileAMissedBallFliesAndCompletesTheWord()
        {
            SnowballGame game = SceneHelpers.Build<SnowballGame>("Cap5_Game1", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.words = Scenes.Make("words", g.transform, 0f, 2f).AddComponent<ObjectSequence>();
                // Each word is named start_word, with the children start piece, rest and pata.
                // Snowball takes the first inactive child as the gap, so the game is expected to
                // hide one of them.
                foreach (string word in new[] { "pi_pisica", "ca_casa", "sa_sanie" })
                {
                    GameObject child = Scenes.Sprite(word, g.words.transform);
                    foreach (string part in new[] { word.Substring(0, 2), "rest", "pata" })
                        Scenes.Sprite(part, child.transform);
                }
                // Each snowball is a one-child sequence whose child is named after its piece.
                g.snowballs = new[] { "pi", "ca", "sa" }.Select(p => Scenes.Sequence("ball" + p, g.transform, p)).ToArray();
                for (int i = 0; i < 3; i++)
                    g.snowballs[i].transform.position = new Vector3(i * 3f - 3f, -3f);
                g.snowmanSplash = Scenes.Sequence("splash", g.transform, "a", "b");
                g.snowmanSplash.transform.position = new Vector3(4f, 1f);
                g.zapaFace = Scenes.Sequence("face", g.transform, "calm", "sad", "happy");
                g.splashEffectPrefab = Scenes.Effect<ParticleSystemCleaner>("splashFX");
                g.wordRendererPrefab = Player.Prefab("correct").AddComponent<SpriteRenderer>();
                // The sprites are named correct_ plus the word. The test matches them against the
                // part of the word's name after the underscore.
                g.allCorrectWords = new[] { "pisica", "casa", "sanie" }.Select(w => new Sprite { name = "correct_" + w }).ToArray();
                g.toAsk = 2;
            });
            Player.Frame();

            GameObject word = game.words.CurrentChild;
            ObjectSequence right = Snowball(game);
            ObjectSequence wrong = game.snowballs.First(b => b != right);
            Player.Click(wrong.gameObject);
            // The right ball clicked while the wrong one still flies scores nothing: one bad sound
            // and no good sound.
            Player.Click(right.gameObject);
            Assert.Equal((1, 0), (Played("bad"), Played("good")));
            Assert.Equal("sad", game.zapaFace.CurrentChild.name);
            Player.Run(1f);
            // After 1 s the missed ball is hidden.
            Assert.False(wrong.gameObject.activeSelf);

            Player.Click(right.gameObject);
            Player.Run(0.6f);
            Assert.Equal("happy", game.zapaFace.CurrentChild.name);
            // pata is hidden, and a correct(Clone) renderer under the word shows the sprite for
            // it, so pi_pisica gets correct_pisica.
            Assert.False(word.transform.Find("pata").gameObject.activeSelf);
            Assert.Equal("correct_" + word.name.Split('_')[1], word.transform.Find("correct(Clone)").GetComponent<SpriteRenderer>().sprite.name);
            Player.Run(1.5f);

            // After 1.5 s a different word is shown.
            Assert.NotEqual(word, game.words.CurrentChild);
            Player.Click(Snowball(game).gameObject);
            Player.Run(2f);
            AssertOutro(50);
        }

        // The ball that carries the piece hidden from the shown word.
        static ObjectSequence Snowball(SnowballGame game)
        {
            // The first inactive child of the shown word is the gap. Its name, such as "pi",
            // equals the child name of the ball that fills it.
            string gap = game.words.CurrentChild.transform.GetChildrenAsGameObjects().First(c => !c.activeSelf).name;
            return game.snowballs.First(b => b.CurrentChild.name == gap);
        }

        /// <summary>
        /// Three torches carry the letters s, m and p for the words sanie, minge and papuc. Each
        /// different wrong torch plays the bad sound once, and the right torch melts the frozen
        /// boot under the word.
        /// </summary>
        [Fact]
        public void SnowQueenSoundsEachDifferentWrongTorchOnceAndMeltsTheBoot()
        {
            SnowQueenGame game = SceneHelpers.Build<SnowQueenGame>("Cap5_Game2", g =>
            {
                Clips(out g.goodFX, out g.badFX);
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.queenHand = Scenes.Make("hand", g.transform).transform;
                g.words = Scenes.Sequence("words", g.transform, "sanie", "minge", "papuc");
                foreach (GameObject w in g.words.children)
                    Scenes.Sprite("gheata_inghetata", w.transform);
                g.torch = new[] { "s", "m", "p" }.Select((letter, i) =>
                {
                    ObjectSequence sequence = Scenes.Sequence("torch" + letter, g.transform, letter);
                    sequence.transform.position = new Vector3(i * 3f, -3f);
                    Scenes.Make("fire", sequence.transform).AddComponent<ParticleSystem>();
                    Scenes.Make("smoke", sequence.transform).AddComponent<ParticleSystem>();
                    Torch torch = sequence.gameObject.AddComponent<Torch>();
                    // The test expects the fire's startLifetime to equal triggerSize, 2, once the
                    // pointer enters the right torch.
                    torch.defaultSize = 1f;
                    torch.triggerSize = 2f;
                    return torch;
                }).ToArray();
                g.toAsk = 2;
            });
            Player.Frame();
            // The first word is answered straight away, and the wrong clicks are made on the
            // second word.
            Player.Click(Torch(game, true).gameObject);
            Player.Run(3.6f);

            // These are the two torches whose letter does not start the current word.
            Torch[] wrong = game.torch.Where(t => t != Torch(game, true)).ToArray();
            Player.Click(wrong[0].gameObject);
            Player.Click(wrong[0].gameObject);
            Player.Click(wrong[1].gameObject);
            // wrong[0] clicked twice and wrong[1] once give two bad sounds, one per different
            // wrong torch.
            Assert.Equal((2, 0), (Played("bad"), Played("good")));

            Torch right = Torch(game, true);
            Player.Enter(right.gameObject);
            Assert.Equal(2f, right.fire.main.startLifetime.constant);
            GameObject boot = game.words.CurrentChild.transform.Find("gheata_inghetata").gameObject;
            Player.Click(right.gameObject);
            Player.Run(1.1f);
            // 1.1 s after the right click, the boot under the word is fully transparent.
            Assert.Equal(0f, boot.GetComponent<SpriteRenderer>().color.a);

            Player.Run(4.2f);
            Player.Click(Torch(game, true).gameObject);
            Player.Run(2f);
            AssertOutro(50);
        }

        // The torch whose shown letter starts the shown word.
        static Torch Torch(SnowQueenGame game, bool right) =>
            game.torch.First(t => game.words.CurrentChild.name.StartsWith(t.GetComponent<ObjectSequence>().CurrentChild.name) == right);

        /// <summary>
        /// Products from 2 by 1 up to 2 by 10 are typed. Every wrong check clears the typed number
        /// to 0. The right one sends half the product in buttons onto each snowman's slots, so 2 x
        /// 7 = 14 puts 7 buttons on each.
        /// </summary>
        [Fact]
        public void SnowmanClearsEveryWrongResultAndGetsHalfTheResultInButtonsOnEachSnowman()
        {
            SnowManButtonGame game = SceneHelpers.Build<SnowManButtonGame>("Cap5_Game3", g =>
            {
                Transform root = g.transform;
                Clips(out g.goodFXClip, out g.badFXClip);
                // With the first term range 2 to 2, every product is even, so result / 2 is exact.
                g.calcGen = Times(2, 2, 1, 10);
                g.typer = Scenes.Make("typer", root).AddComponent<MathNumberTyper>();
                g.typer.keyboard = SceneHelpers.Keyboard(root);
                g.typer.display = Scenes.NumberDisplay("typed", 2, root);
                g.checkButton = Scenes.Sprite("check", root);
                g.firstTerm = Scenes.NumberDisplay("first", 2, root);
                g.secondTerm = Scenes.NumberDisplay("second", 2, root);
                // Each snowman has ten slots, 0.5 apart vertically, at x -4 and x 4.
                g.snowMan0Buttons = Slots(root, -4f);
                g.snowMan1Buttons = Slots(root, 4f);
                g.snowmanFace = Scenes.Sequence("face", root, "calm", "happy", "sad");
                // Twenty buttons sit on the row y -5, one unit apart, each with an ObjectResetter.
                // Twenty covers the largest product, 2 x 10.
                g.buttonSequences = Enumerable.Range(0, 20).Select(i => Scenes.Sequence("button" + i, root, "red", "blue")).ToArray();
                for (int i = 0; i < 20; i++)
                    g.buttonSequences[i].transform.position = new Vector3(i - 10f, -5f);
                g.buttonResetters = g.buttonSequences.Select(b => b.gameObject.AddComponent<ObjectResetter>()).ToArray();
                g.buttonTarget = Scenes.Make("target", root, 0f, 3f).transform;
                g.goodEffectPrefab = Scenes.Effect<ParticleSystemCleaner>("goodFX");
                g.toAsk = 2;
            });
            Player.Frame();

            int result = Number(game.firstTerm) * Number(game.secondTerm);
            // The same wrong answer is checked twice: one bad sound is expected, and the typed
            // display falls back to "0".
            Check(game, result - 1);
            Check(game, result - 1);
            Assert.Equal(1, Played("bad"));
            Assert.Equal("sad", game.snowmanFace.CurrentChild.name);
            Assert.Equal("0", Scenes.ShownNumber(game.typer.display));

            Check(game, result);
            Assert.Equal("happy", game.snowmanFace.CurrentChild.name);
            Player.Run(2f);
            // Counts the slots that have a button exactly on their position, which is expected to
            // be half the product for each snowman.
            Assert.Equal(result / 2, game.snowMan0Buttons.Count(s => game.buttonSequences.Any(b => b.transform.position == s.transform.position)));
            Assert.Equal(result / 2, game.snowMan1Buttons.Count(s => game.buttonSequences.Any(b => b.transform.position == s.transform.position)));
            Player.Run(2.2f);
            // 2.2 s later every button is back on the y -5 row.
            Assert.All(game.buttonSequences, b => Assert.Equal(-5f, b.transform.position.y));

            Check(game, Number(game.firstTerm) * Number(game.secondTerm));
            Player.Run(4f);
            AssertOutro(50);
        }

        static ObjectSequence[] Slots(Transform root, float x) =>
            Enumerable.Range(0, 10).Select(i => Scenes.Make("slot", root, x, i * 0.5f).AddComponent<ObjectSequence>()).ToArray();

        /// <summary>
        /// Types the value's digits in their normal order, unlike the units-first Answer used for
        /// chapter 4, then presses check.
        /// </summary>
        static void Check(SnowManButtonGame game, int value)
        {
            SceneHelpers.Type(game.typer.keyboard, value.ToString());
            Player.Click(game.checkButton);
        }

        /// <summary>
        /// Two penguins take turns asking products of 2..5 by 1..4, and fish float up showing
        /// numbers. Only a risen fish that shows the asking penguin's product is caught. Three
        /// questions are asked.
        /// </summary>
        [Fact]
        public void PinguinsTakeTurnsAndOnlyARisenFishWithTheResultIsCaught()
        {
            PinguinGame game = SceneHelpers.Build<PinguinGame>("Cap5_Game4", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.pinguins = new Pinguin[2];
                for (int p = 0; p < 2; p++)
                {
                    Pinguin pinguin = g.pinguins[p] = Scenes.Make("pinguin" + p, g.transform, p * 4f).AddComponent<Pinguin>();
                    pinguin.bubble = Scenes.Sprite("bubble", pinguin.transform);
                    pinguin.firstTerm = Scenes.NumberDisplay("first", 2, pinguin.bubble.transform);
                    pinguin.secondTerm = Scenes.NumberDisplay("second", 2, pinguin.bubble.transform);
                    pinguin.resultTerm = Scenes.NumberDisplay("result", 2, pinguin.bubble.transform);
                    pinguin.fishTarget = Scenes.Make("hand", pinguin.transform, p * 4f, 1f).transform;
                }
                g.fishIdlePosition = Enumerable.Range(0, 3).Select(i => Scenes.Make("idle", g.transform, i * 3f - 3f, -2f).transform).ToArray();
                GameObject fish = Player.Prefab("fish");
                g.fishPrefab = fish.AddComponent<Fish>();
                g.fishPrefab.NumberDisplay = Scenes.NumberDisplay("number", 2, fish.transform);
                g.calcGen = Times(2, 5, 1, 4);
                g.toAsk = 3;
            });
            Player.Frame();

            Fish right = Offered(game, out Pinguin asking, out Fish wrong);
            // This click comes before the fish have risen and is expected to do nothing; the
            // counts below show no good sound.
            Player.Click(right.gameObject);
            Player.Run(1.5f);
            Player.Click(wrong.gameObject);
            Player.Click(wrong.gameObject);
            Assert.Equal((1, 0), (Played("bad"), Played("good")));
            // The result stays hidden after a wrong fish.
            Assert.False(asking.resultTerm.gameObject.activeSelf);
            Player.Click(right.gameObject);
            // The right fish fills the result with the product.
            Assert.Equal(Number(asking.firstTerm) * Number(asking.secondTerm), Number(asking.resultTerm));

            Player.Run(1f);
            // 1 s later only the second penguin's bubble is shown: the turn has passed.
            Assert.Equal(new[] { false, true }, game.pinguins.Select(p => p.bubble.activeSelf));
            // The fish held by the first penguin answers no later question.
            Player.Run(1.6f);
            // The counts stay at one bad sound and one good sound, so the fish already caught
            // scores nothing.
            Player.Click(right.gameObject);
            Assert.Equal((1, 1), (Played("bad"), Played("good")));
            Catch(game);
            Player.Run(1.5f);
            Assert.True(game.pinguins[0].bubble.activeSelf);
            // Every fish still in the scene shows its number.
            Assert.DoesNotContain(Object.FindObjectsOfType<Fish>(), f => !f.NumberDisplay.gameObject.activeSelf);
            Catch(game);
            Player.Run(1f);
            AssertOutro(50);
        }

        // The fish that shows the asking penguin's result, and one that does not.
        static Fish Offered(PinguinGame game, out Pinguin asking, out Fish wrong)
        {
            // The asking penguin is the first one whose bubble is shown.
            Pinguin p = asking = game.pinguins.First(x => x.bubble.activeSelf);
            Fish[] fish = Object.FindObjectsOfType<Fish>().Where(f => f.NumberDisplay.gameObject.activeSelf).ToArray();
            wrong = fish.First(f => Number(f.NumberDisplay) != Number(p.firstTerm) * Number(p.secondTerm));
            // Single fails unless exactly one visible fish shows the product, so 3 x 4 needs
            // exactly one fish showing 12.
            return fish.Single(f => Number(f.NumberDisplay) == Number(p.firstTerm) * Number(p.secondTerm));
        }

        static void Catch(PinguinGame game)
        {
            // Waits 1.6 s for the next fish before clicking the right one.
            Player.Run(1.6f);
            Player.Click(Offered(game, out _, out _).gameObject);
        }

        /// <summary>
        /// One factor ball is hidden and shows as unknown, and the seal takes the answer ball that
        /// carries the missing factor. Two questions are asked.
        /// </summary>
        [Fact]
        public void UnknownSealTakesTheBallWithTheMissingFactor()
        {
            UnknownSealGame game = SealScene(Times(2, 9, 2, 9), 2);
            Player.Frame();

            // The hidden factor is the ball whose two displays both read empty.
            SealBall hidden = new[] { game.firstTerm, game.secondTerm }.Single(b => Shown(b) == "");
            Assert.Equal("unknown", hidden.actualBall.CurrentChild.name);
            SealBall right = Variant(game, true);
            // Variant(false) returns the same first wrong ball both times, so one bad sound is
            // expected.
            Player.Click(Variant(game, false).gameObject);
            Player.Click(Variant(game, false).gameObject);
            Assert.Equal((1, 0), (Played("bad"), Played("good")));
            Player.Click(right.gameObject);
            Player.Run(1f);
            // After 1 s the right ball sits exactly where the hidden factor was.
            Assert.True(hidden.transform.position == right.transform.position);

            Player.Run(7f);
            Player.Click(Variant(game, true).gameObject);
            Player.Run(8f);
            AssertOutro(50);
        }

        [Fact]
        public void UnknownSealOffersFourBallsWhenTheHiddenFactorIsPastTheFirstTermsRange()
        {
            // At 4 x 9 the 9 is hidden, and the balls' close numbers come from the first term's 2..6.
            UnknownSealGame game = SealScene(Times(2, 6, 9, 9), 5);
            Player.Frame();
            // Five questions are each answered right at once, with 8 s after each. Variant throws
            // if no offered ball shows the missing factor.
            for (int question = 0; question < 5; question++)
            {
                Player.Click(Variant(game, true).gameObject);
                Player.Run(8f);
            }
            AssertOutro(100);
        }

        /// <summary>
        /// Builds the three term balls with a times ball and an equal ball between them, four
        /// answer variants below, and a two-sided seal with a nose point on each side.
        /// </summary>
        static UnknownSealGame SealScene(SimpleCalcGenerator calcGen, int toAsk)
        {
            return SceneHelpers.Build<UnknownSealGame>("Cap5_Game5", g =>
            {
                Transform root = g.transform;
                Clips(out g.goodFXClip, out g.badFXClip);
                g.firstTerm = Ball(root, -4f, 2f);
                g.secondTerm = Ball(root, 0f, 2f);
                g.resultTerm = Ball(root, 4f, 2f);
                SealBall times = Ball(root, -2f, 2f);
                SealBall equal = Ball(root, 2f, 2f);
                // These two flags mark the balls between the terms. calcBalls lists all five balls
                // in reading order.
                times.isMultiply = equal.isEqual = true;
                g.calcBalls = new[] { g.firstTerm, times, g.secondTerm, equal, g.resultTerm };
                g.answerVariants = Enumerable.Range(0, 4).Select(i => Ball(root, i * 2f - 3f, -3f)).ToArray();
                g.seal = Scenes.Sequence("seal", root, "left", "right");
                foreach (GameObject s in g.seal.children)
                    Scenes.Make("nose", s.transform, 0f, 3f);
                g.calcGen = calcGen;
                g.toAsk = toAsk;
            });
        }

        /// <summary>
        /// Each ball has a colour sequence that starts on unknown, one- and two-digit displays, and
        /// = and x sprites.
        /// </summary>
        static SealBall Ball(Transform root, float x, float y)
        {
            SealBall ball = Scenes.Make("ball", root, x, y).AddComponent<SealBall>();
            ball.actualBall = Scenes.Sequence("colour", ball.transform, "unknown", "red", "blue", "green", "yellow");
            ball.oneDigit = Scenes.NumberDisplay("one", 1, ball.transform);
            ball.twoDigit = Scenes.NumberDisplay("two", 2, ball.transform);
            ball.equalSign = Scenes.Sprite("=", ball.transform);
            ball.multiplySign = Scenes.Sprite("x", ball.transform);
            return ball;
        }

        /// <summary>
        /// Joins the two displays, so a number in either one reads through: "" and "12" give "12".
        /// Both empty give "", which marks the hidden ball.
        /// </summary>
        static string Shown(SealBall ball) => Scenes.ShownNumber(ball.oneDigit) + Scenes.ShownNumber(ball.twoDigit);

        // The first variant that shows, or does not show, the factor missing from the shown calculation.
        static SealBall Variant(UnknownSealGame game, bool right)
        {
            string first = Shown(game.firstTerm), second = Shown(game.secondTerm);
            // One of first and second is empty, so first + second is the shown factor: for 4 x ? =
            // 36, 36 / 4 gives "9".
            string missing = (int.Parse(Shown(game.resultTerm)) / int.Parse(first + second)).ToString();
            // Returns the first variant that matches, or does not match, the missing factor.
            return game.answerVariants.First(b => (Shown(b) == missing) == right);
        }

        /// <summary>
        /// The bear shows a product, and three icebergs show factor pairs from 2..5. Only the
        /// iceberg with that product takes the bear, which then becomes its child.
        /// </summary>
        [Fact]
        public void BearHopsOnlyOnTheIcebergWhoseProductItShows()
        {
            IcebergCalcGame game = SceneHelpers.Build<IcebergCalcGame>("Cap5_Game6", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.bear = Scenes.Sequence("bear", g.transform, "white", "brown");
                g.bear.transform.position = new Vector3(-7f, 0f);
                foreach (GameObject look in g.bear.children)
                    Scenes.NumberDisplay("number", 2, look.transform);
                g.iceberg = Enumerable.Range(0, 3).Select(i =>
                {
                    Iceberg iceberg = Scenes.Sprite("iceberg" + i, g.transform, i * 4f - 2f, -2f).AddComponent<Iceberg>();
                    iceberg.firstTerm = Scenes.NumberDisplay("first", 1, iceberg.transform);
                    iceberg.secondTerm = Scenes.NumberDisplay("second", 1, iceberg.transform);
                    iceberg.plus = Scenes.Sprite("sign", iceberg.transform);
                    return iceberg;
                }).ToArray();
                g.calcGenerator = Times(2, 5, 2, 5);
                g.toAsk = 2;
            });
            Player.Frame();

            Iceberg right = Berg(game, true), wrong = Berg(game, false);
            Player.Click(wrong.gameObject);
            Player.Click(wrong.gameObject);
            Player.Click(right.gameObject);
            // Two wrong clicks give one bad sound, and two right clicks give one good sound.
            Player.Click(right.gameObject);
            Assert.Equal((1, 1), (Played("bad"), Played("good")));
            Player.Run(3f);
            // After 3 s the bear is a child of the right iceberg.
            Assert.Equal(right.transform, game.bear.transform.parent);
            // Every iceberg's first term is hidden at this point.
            Assert.All(game.iceberg, i => Assert.False(i.firstTerm.gameObject.activeSelf));

            Player.Run(1f);
            Player.Click(Berg(game, true).gameObject);
            Player.Run(4f);
            AssertOutro(50);
        }

        // The first iceberg whose shown product is, or is not, the bear's number.
        static Iceberg Berg(IcebergCalcGame game, bool right)
        {
            // The bear's number is the first child display of its current look.
            int number = Number(game.bear.CurrentChild.transform.GetChild(0).GetComponent<ObjectSequenceNumberDisplay>());
            // When several icebergs match, First takes the leftmost in the array.
            return game.iceberg.First(i => (Number(i.firstTerm) * Number(i.secondTerm) == number) == right);
        }

        /// <summary>
        /// Addition off and multiplication on. Times(2, 5, 1, 4) takes first terms from the range 2
        /// to 5 and second terms from the range 1 to 4.
        /// </summary>
        static SimpleCalcGenerator Times(int firstMin, int firstMax, int secondMin, int secondMax) => new SimpleCalcGenerator
        {
            useAddition = false,
            useMultiplication = true,
            firstTermRange = new NumberRange(firstMin, firstMax),
            secondTermRange = new NumberRange(secondMin, secondMax)
        };
    }
}

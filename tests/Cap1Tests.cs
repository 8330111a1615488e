/*
 * Drives three chapter-one games through a scripted player. Each test builds a game with
 * SceneHelpers.Build, filling its public fields with small scene objects made by Scenes and
 * SceneHelpers. It then steps frames and time with Player, clicks or types, and asserts on played
 * sounds, visible objects, Clasa2ScoreHolder.LastScore and the active scene. The private helpers
 * at the end build prefab sequences and puppets. They also read back what a game currently shows,
 * such as the rhyming mushroom, the expected sum or a row's shape count, so no test hard-codes a
 * randomly chosen question.
 */
using System.Linq;
using Clasa2.Example;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using Games.Cap1.Game2;
using Games.Cap1.Game3;
using Games.Cap1.Game4;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

using static Clasa2.Tests.SceneHelpers;

namespace Clasa2.Tests
{
    public class Cap1Tests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so Player.Reset runs once before each test.
        /// </summary>
        public Cap1Tests()
        {
            Player.Reset();
        }

        [Fact]
        public void RhymingShroomsWaitForTheSnailAndScoreTheRoundWithAWrongMushroom()
        {
            RhymingShroomGame game = SceneHelpers.Build<RhymingShroomGame>("game", g =>
            {
                g.toAsk = 2;
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                // Three mushroom spawn points sit at x -4, 0 and 4, and three snail stops at x
                // -10, 0 and 10 with y -3.
                g.shroomSpawnLocations = new[] { -4f, 0f, 4f }.Select(x => Scenes.Make("spawn", null, x).transform).ToArray();
                g.snailLocations = new[] { -10f, 0f, 10f }.Select(x => Scenes.Make("snailStop", null, x, -3f).transform).ToArray();
                g.shroomPrefab = Looks("shroom", "red", "brown");
                g.snailPrefab = Looks("snail", "green");
                // Each mushroom word rhymes with one snail group below: lac with sac and drac, pom
                // with tom and com, nor with dor and cor.
                g.shroomWordPrefab = PrefabSequence("shroomWords", "lac", "pom", "nor");
                g.snailWordPrefab = PrefabSequence("snailWords");
                // Each group becomes a nested sequence under the snail word prefab, with the
                // group's two words as its children; Shroom reads the word back through that
                // shape.
                foreach (string group in new[] { "sac drac", "tom com", "dor cor" })
                    Scenes.Sequence(group, g.snailWordPrefab.transform, group.Split(' '));
                g.goodEffectPrefab = Scenes.Effect<ParticleSystemCleaner>("stars");
            });
            // One frame runs so the game can set up its first round before the test looks for
            // mushrooms.
            Player.Frame();

            GameObject right = Shroom(true), wrong = Shroom(false);
            // A click before the snail has arrived is expected to change nothing, so the wrong
            // mushroom stays active.
            Player.Click(right);
            Assert.True(wrong.activeSelf);

            // After 4.1 seconds clicks are expected to count, and two clicks on the same wrong
            // mushroom must play the bad sound only once.
            Player.Run(4.1f);
            Player.Click(wrong);
            Player.Click(wrong);
            Assert.Equal(1, Played("bad"));
            // The right pick keeps the clicked mushroom and hides the wrong one.
            Player.Click(right);
            Assert.True(right.activeSelf);
            Assert.False(wrong.activeSelf);

            // The second round is answered correctly, and the test expects a score of 50 for two
            // rounds with one wrong pick, then the Outro scene.
            Player.Run(9.1f);
            Player.Click(Shroom(true));
            Player.Run(5.2f);

            Assert.Equal(50, Clasa2ScoreHolder.LastScore);
            Assert.Equal("Outro", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SnailSumsTakeTheUnitsFirstAnswerEachNewWrongResultOnceAndIgnoreChecksWhileTheSnailMoves()
        {
            SnailCalcGame game = SceneHelpers.Build<SnailCalcGame>("game", g =>
            {
                g.toAsk = 2;
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.calcGen = new SimpleCalcGenerator { useSubstraction = true, resultRange = new NumberRange(0, 99) };
                g.opSequence = Scenes.Sequence("op", g.transform, "+", "-");
                g.firstTerm = Scenes.NumberDisplay("first", 2, g.transform);
                g.secondTerm = Scenes.NumberDisplay("second", 2, g.transform);
                g.resultTerm = Scenes.NumberDisplay("result", 2, g.transform);
                g.keyboard = SceneHelpers.Keyboard(g.transform, "BACKSPACE");
                g.numberBlinker = new[] { "units", "tens" }.Select(n => Scenes.Sprite(n, g.transform).AddComponent<Blinker>()).ToArray();
                foreach (Blinker blinker in g.numberBlinker)
                    blinker.blinkerRenderer = blinker.GetComponent<SpriteRenderer>();
                g.snail = Scenes.Sprite("snail", g.transform, -8f);
                g.checkButton = Scenes.Sprite("check", g.transform);
            });
            Player.Frame();

            // The wrong value is the next number mod 100 so it fits the two-digit display; for
            // example, a result of 99 gives 0.
            int result = Result(game), wrong = (result + 1) % 100;
            // The same wrong value is typed and checked twice, and the second check of an
            // unchanged wrong value must not count as another bad answer.
            for (int i = 0; i < 2; i++)
            {
                TypeUnitsFirst(game, wrong);
                Player.Click(game.checkButton);
            }
            Assert.Equal(wrong.ToString(), Scenes.ShownNumber(game.resultTerm));
            // Two backspaces empty the two-digit answer, which is expected to hide the result
            // display.
            SceneHelpers.Type(game.keyboard, "BACKSPACE");
            SceneHelpers.Type(game.keyboard, "BACKSPACE");
            Assert.False(game.resultTerm.gameObject.activeSelf);
            // result + 2 is a different wrong value, so this check adds the second bad sound.
            TypeUnitsFirst(game, (result + 2) % 100);
            Player.Click(game.checkButton);
            Assert.Equal(2, Played("bad"));

            TypeUnitsFirst(game, result);
            Player.Click(game.checkButton);
            // The second click comes while the snail moves and must be ignored, leaving one good
            // sound. After 1.1 seconds the snail is expected 5.52 units right of x -8, compared to
            // three decimals.
            Player.Click(game.checkButton);
            Player.Run(1.1f);
            Assert.Equal(1, Played("good"));
            Assert.Equal(-8f + 5.52f, game.snail.transform.position.x, 3);

            // The second sum has new terms, so the result is read again.
            TypeUnitsFirst(game, Result(game));
            Player.Click(game.checkButton);
            Player.Run(1.1f);

            Assert.Equal(50, Clasa2ScoreHolder.LastScore);
            Assert.Equal("Outro", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void BuratinoCountsEachRowsShapesAndIgnoresARepeatedWrongCount()
        {
            BuratinoShapeCounterGame game = SceneHelpers.Build<BuratinoShapeCounterGame>("game", g =>
            {
                g.clickFXClip = SceneHelpers.Clip("click");
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.buratino = Scenes.Make("buratino", g.transform).AddComponent<ObjectSequence>();
                // Two puppets are added: the first has rows of 2 and 3 shapes, the second rows of
                // 4 and 1. Shapes counts from whichever puppet the sequence currently shows.
                Puppet(g.buratino, 2, 3);
                Puppet(g.buratino, 4, 1);
                g.highlight = Scenes.Sequence("highlight", g.transform, "neutral", "right", "wrong");
                g.shapeDisplays = new[] { 0, 1 }.Select(r => Scenes.NumberDisplay("count", 2, Scenes.Make("row" + r, g.transform, 0f, -2f * r).transform)).ToArray();
                g.checkButtons = new[] { Scenes.Sprite("check0", g.transform), Scenes.Sprite("check1", g.transform) };
                g.keyboard = SceneHelpers.Keyboard(g.transform, "CLEAR");
            });
            Player.Frame();
            // The second row's check button is expected to stay hidden until the first row is
            // answered.
            Assert.False(game.checkButtons[1].activeSelf);

            // One more than the real count is always a wrong answer.
            string wrong = (Shapes(game, 0) + 1).ToString();
            SceneHelpers.Type(game.keyboard, wrong);
            Player.Click(game.checkButtons[0]);
            // A first wrong count turns the highlight to wrong and hides the typed number.
            Assert.Equal("wrong", game.highlight.CurrentChild.name);
            Assert.False(game.shapeDisplays[0].gameObject.activeSelf);
            // Typing and checking the same wrong count again must not play a second bad sound.
            // After 0.6 seconds the number stays shown and the highlight is neutral again.
            SceneHelpers.Type(game.keyboard, wrong);
            Player.Click(game.checkButtons[0]);
            Player.Run(0.6f);
            Assert.Equal(1, Played("bad"));
            Assert.Equal(wrong, Scenes.ShownNumber(game.shapeDisplays[0]));
            Assert.Equal("neutral", game.highlight.CurrentChild.name);

            // CLEAR empties the display before the right count is typed.
            SceneHelpers.Type(game.keyboard, "CLEAR");
            SceneHelpers.Type(game.keyboard, Shapes(game, 0).ToString());
            Player.Click(game.checkButtons[0]);
            Assert.Equal("right", game.highlight.CurrentChild.name);
            // After the right answer the second row's check button appears, and the highlight
            // moves to that row's y of -2.
            Player.Run(1.1f);
            Assert.True(game.checkButtons[1].activeSelf);
            Assert.Equal(-2f, game.highlight.transform.position.y);

            SceneHelpers.Type(game.keyboard, Shapes(game, 1).ToString());
            Player.Click(game.checkButtons[1]);
            Player.Run(1.1f);

            Assert.Equal(50, Clasa2ScoreHolder.LastScore);
            Assert.Equal("Outro", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Makes a prefab with an ObjectSequence and one sprite child per given name, in order.
        /// </summary>
        static ObjectSequence PrefabSequence(string name, params string[] children)
        {
            ObjectSequence sequence = Player.Prefab(name).AddComponent<ObjectSequence>();
            foreach (string child in children)
                Scenes.Sprite(child, sequence.transform);
            return sequence;
        }

        /// <summary>A prefab of looks, each with its word anchor as child 0.</summary>
        static ObjectSequence Looks(string name, params string[] looks)
        {
            ObjectSequence sequence = PrefabSequence(name, looks);
            foreach (GameObject look in sequence.children)
                Scenes.Make("anchor", look.transform);
            return sequence;
        }

        /// <summary>The mushroom whose shown word rhymes, or does not rhyme, with the snail's word.</summary>
        static GameObject Shroom(bool rhymes)
        {
            ObjectSequence[] shown = Object.FindObjectsOfType<ObjectSequence>();
            // Reads the snail's word through two levels of sequence, first the current group and
            // then its current word. Single throws unless exactly one snail word clone exists.
            string snailWord = shown.Single(s => s.name == "snailWords(Clone)").GetCurrentSavedComponent<ObjectSequence>().CurrentChild.name;
            // A mushroom word rhymes when it ends with the snail word's last two letters; for sac
            // the ending ac matches lac but not pom or nor. The parent of the chosen word clone is
            // what the test clicks.
            return shown.First(s => s.name == "shroomWords(Clone)" && s.CurrentChild.name.EndsWith(snailWord.Substring(snailWord.Length - 2)) == rhymes)
                .transform.parent.gameObject;
        }

        /// <summary>
        /// Parses both shown terms and lets the operator sequence decide: + adds, and any other
        /// name subtracts.
        /// </summary>
        static int Result(SnailCalcGame game)
        {
            int first = int.Parse(Scenes.ShownNumber(game.firstTerm)), second = int.Parse(Scenes.ShownNumber(game.secondTerm));
            return game.opSequence.CurrentChild.name == "+" ? first + second : first - second;
        }

        /// <summary>
        /// Types the digits in reverse, so 47 is sent as 7 then 4, and a one-digit value such as 5
        /// stays 5.
        /// </summary>
        static void TypeUnitsFirst(SnailCalcGame game, int value) =>
            SceneHelpers.Type(game.keyboard, new string(value.ToString().Reverse().ToArray()));

        /// <summary>
        /// Adds a puppet under the sequence and stores the per-row counts on its Buratino
        /// component. It then creates that many sprites per row, named shape0, shape1 and so on.
        /// </summary>
        static void Puppet(ObjectSequence buratino, params int[] counts)
        {
            GameObject puppet = Scenes.Make("puppet", buratino.transform);
            puppet.AddComponent<Buratino>().shapeCount = counts;
            for (int row = 0; row < counts.Length; row++)
                for (int i = 0; i < counts[row]; i++)
                    Scenes.Sprite("shape" + row, puppet.transform);
        }

        /// <summary>
        /// Counts sprites named shape plus the row under the currently shown puppet; for example,
        /// row 1 of the first puppet gives 3.
        /// </summary>
        static int Shapes(BuratinoShapeCounterGame game, int row) =>
            game.buratino.CurrentChild.GetComponentsInChildren<SpriteRenderer>().Count(s => s.name == "shape" + row);
    }
}

/*
 * Plays four chapter-9 games end to end and checks the sounds, visible state and final score of
 * each. Each test builds a small scene with Build, which configures the game on an inactive object
 * and sets its sound clips by reflection. The test then clicks or types answers through Player.
 * Helper readers such as Asked, Shapes, Cell and Gap recover the randomly chosen question from the
 * scene's currently shown children, so no test depends on what the game picked. AssertOutro
 * finally checks that Outro is loaded with the score the planted mistakes should give.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clasa2.Example;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using Games.Cap9.Game1;
using Games.Cap9.Game2;
using Games.Cap9.Game3;
using Games.Cap9.Game4;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

using static Clasa2.Tests.SceneHelpers;

namespace Clasa2.Tests
{
    public class Cap9Tests
    {
        static readonly string[] Terms = "0123456789+-*/=".Select(c => c.ToString()).ToArray();
        /// <summary>
        /// Answer finds a button by its index in this array, so the punctuation buttons are built
        /// in this same order.
        /// </summary>
        static readonly string[] Signs = "-:,.!?".Select(c => c.ToString()).ToArray();

        public Cap9Tests()
        {
            // xUnit creates a new instance for every test, so this reset runs before each one.
            Player.Reset();
        }

        [Fact]
        public void GhostShapesTakeTheAskedResultAsANumberOrACalcAndCountARepeatedWrongCalcOnce()
        {
            // Two shapes, each with two two-digit displays, sit under the carpet's layout. For
            // each shape the bubble holds a sequence of the four operators. The calc has digit
            // keys plus ADD, SUBTRACT and DELETE, and six term slots.
            GhostShapeCalcGame game = Build<GhostShapeCalcGame>(g =>
            {
                g.calcGenerator = new SimpleCalcGenerator();
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.carpet = Scenes.Make("carpet", g.transform).AddComponent<ObjectSequence>();
                g.bubble = Scenes.Make("bubble", g.transform).AddComponent<ObjectSequence>();
                GameObject layout = Scenes.Make("layout", g.carpet.transform);
                for (int i = 0; i < 2; i++)
                {
                    GameObject shape = Scenes.Make("shape" + i, layout.transform);
                    Scenes.NumberDisplay("first", 2, shape.transform);
                    Scenes.NumberDisplay("second", 2, shape.transform);
                    shape.AddComponent<Shape>();
                    // The pointer gets the same name as its shape, which lets Asked find the shape
                    // with Find(pointer.name).
                    ObjectSequence pointer = Scenes.Sequence("shape" + i, g.bubble.transform, Terms.Skip(10).Take(4).ToArray());
                    for (int op = 0; op < 4; op++)
                        pointer.children[op].AddComponent<BubbleOperation>().operation = (MathOperation)op;
                }
                CalcController calc = g.calcController = Scenes.Make("calc", g.transform).AddComponent<CalcController>();
                calc.keyboard = SceneHelpers.Keyboard(g.transform, "ADD", "SUBTRACT", "DELETE");
                calc.blinker = Scenes.Sprite("cursor", g.transform).AddComponent<Blinker>();
                calc.terms = Enumerable.Range(0, 6).Select(i => Scenes.Sequence("term", calc.transform, Terms)).ToArray();
            });
            Player.Frame();
            // Typed joins only active terms, so an empty string means no term is shown yet.
            Assert.Equal("", Typed(game));

            int result = Asked(game);
            // The calc types as result+1, for example "12+1" when 12 is asked, which is a wrong
            // answer.
            Keys(game, result.ToString(), "ADD", "1");
            Assert.Equal(result + "+1", Typed(game));
            Player.Click(game.checkButton);
            // A second check of the same wrong calc must not add a second "bad" sound.
            Player.Click(game.checkButton);
            Assert.Equal(1, Played("bad"));
            // Two deletes remove "1" and then "+", leaving the bare number, which is accepted.
            Keys(game, "DELETE", "DELETE");
            Assert.Equal(result.ToString(), Typed(game));
            Assert.True(game.calcController.blinker.gameObject.activeSelf);
            Player.Click(game.checkButton);
            Player.Run(1.8f);

            // A calc equal to the asked result must also be accepted: for 9, the test types
            // "10-1".
            result = Asked(game);
            Keys(game, (result + 1).ToString(), "SUBTRACT", "1");
            Assert.False(game.calcController.blinker.gameObject.activeSelf);
            Player.Click(game.checkButton);
            // Both questions were answered right, one of them after a mistake, so "good" has
            // played twice.
            Assert.Equal(2, Played("good"));
            Player.Run(0.6f);

            // One of the two questions had a wrong answer, which gives 50.
            AssertOutro(50);
        }

        [Fact]
        public void WaterlilyTakesHowManyMoreShapesTheLeftShowsAndIgnoresARepeatedWrongDigit()
        {
            // The first level's two groups show 3+2 and 2 shapes; the second level's show 4 and
            // 1+1. The test never assumes which group lands on which side.
            WaterlilyShapeGame game = Build<WaterlilyShapeGame>(g =>
            {
                g.toAsk = 2;
                g.character = Scenes.Sequence("character", g.transform, "calm", "happy", "sad");
                g.leftPosition = Scenes.Make("left", g.transform, -4f).transform;
                g.rightPosition = Scenes.Make("right", g.transform, 4f).transform;
                g.keyboard = SceneHelpers.Keyboard(g.transform);
                g.arr = new[] { new MultidimensionalShapeArray(2) };
                g.arr[0].elements[0] = new WaterlilyLevelDefintion { levelPrefab = Lilies(3, 2), answerPrefab = Lilies(2) };
                g.arr[0].elements[1] = new WaterlilyLevelDefintion { levelPrefab = Lilies(4), answerPrefab = Lilies(1, 1) };
            });
            Player.Frame();

            // Shapes reads both sides at x = -4 and x = 4. For example, 5 on the left and 2 on the
            // right give 3, so 4 is typed twice as the wrong digit.
            int more = Shapes(-4f) - Shapes(4f);
            SceneHelpers.Type(game.keyboard, (more + 1).ToString());
            SceneHelpers.Type(game.keyboard, (more + 1).ToString());
            Assert.Equal(1, Played("bad"));
            Assert.Equal("sad", game.character.CurrentChild.name);
            SceneHelpers.Type(game.keyboard, more.ToString());
            Assert.Equal("happy", game.character.CurrentChild.name);
            // After the right answer, both sides show equally many shapes.
            Assert.Equal(Shapes(-4f), Shapes(4f));

            Player.Run(1.8f);
            // Once the next level has been given time to start, the character is calm again.
            Assert.Equal("calm", game.character.CurrentChild.name);
            SceneHelpers.Type(game.keyboard, (Shapes(-4f) - Shapes(4f)).ToString());
            Player.Run(0.6f);

            AssertOutro(50);
        }

        [Fact]
        public void AladinPlacesTheAskedShapeOnTheAskedCellAndIgnoresTheCellWhileNoShapeIsPicked()
        {
            // Each bubble (CERC, PATRAT) has letter sequences "_A".."_E" and number sequences
            // "_1".."_5". The level holds one shape sequence per bubble, and each look has a
            // border. The 5×5 grid cells each get a frame (child 0) and a hidden overlay (child
            // 1).
            AladinShapeGame game = Build<AladinShapeGame>(g =>
            {
                g.aladin = Scenes.Sequence("aladin", g.transform, "calm", "happy", "sad");
                g.bubbleSequence = Scenes.Make("bubble", g.transform).AddComponent<AladinBubble>();
                AladinLevel level = Scenes.Make("level", g.transform).AddComponent<AladinLevel>();
                level.levelShapeDefinitions = new List<ShapeQuestionDefinition>();
                foreach (string type in new[] { "CERC", "PATRAT" })
                {
                    GameObject bubble = Scenes.Make(type, g.bubbleSequence.transform);
                    Scenes.Sequence("letter", bubble.transform, "_A", "_B", "_C", "_D", "_E");
                    Scenes.Sequence("number", bubble.transform, "_1", "_2", "_3", "_4", "_5");
                    level.levelShapeDefinitions.Add(new ShapeQuestionDefinition { accepted = true });
                    ObjectSequence shape = Scenes.Sequence("shape", level.transform, "CERC", "PATRAT");
                    foreach (GameObject look in shape.children)
                        Scenes.Sprite("border", look.transform);
                    // The first sequence shows CERC and the second shows PATRAT, so the level
                    // offers one shape of each type.
                    shape.setCurrentChildIndex(level.levelShapeDefinitions.Count - 1);
                }
                g.levels = new[] { level };
                g._grid = new GridRep { rows = Enumerable.Range(0, 5).Select(r => new MultiDimensionalArray<GameObject>(5)).ToArray() };
                foreach (GameObject[] row in g._grid.rows.Select(r => r.elements))
                    for (int col = 0; col < 5; col++)
                    {
                        row[col] = Scenes.Sprite("cell", g.transform);
                        Scenes.Sprite("frame", row[col].transform);
                        Scenes.Sprite("overlay", row[col].transform).SetActive(false);
                    }
            });
            Player.Frame();

            GameObject cell = Cell(game), shape = AskedShape(game);
            Player.Enter(cell);
            // Hovering a cell shows its overlay.
            Assert.True(cell.transform.GetChild(1).gameObject.activeSelf);
            Player.Exit(cell);
            Player.Click(shape);
            // Picking a shape shows its border, its first child.
            Assert.True(shape.transform.GetChild(0).gameObject.activeSelf);
            // Any other cell in the first row is a wrong place.
            Player.Click(game._grid.rows[0].elements.First(c => c != cell));
            Assert.Equal("sad", game.aladin.CurrentChild.name);
            Player.Click(cell);
            Assert.Equal("happy", game.aladin.CurrentChild.name);
            Player.Run(1.2f);
            // The placed shape ends up two levels below the asked cell.
            Assert.Equal(cell.transform, shape.transform.parent.parent);

            cell = Cell(game);
            // With no shape picked, clicking even the right cell changes nothing: Aladin stays
            // calm.
            Player.Click(cell);
            Assert.Equal("calm", game.aladin.CurrentChild.name);
            Player.Click(AskedShape(game));
            Player.Click(cell);
            // The second question is answered right, so the only "bad" sound is the one from the
            // first question.
            Assert.Equal(1, Played("bad"));
            Player.Run(1.2f);

            AssertOutro(50);
        }

        [Fact]
        public void PunctuationAsksTheGapsInOrderAndCountsARepeatedWrongSignOnce()
        {
            // Each of the three sentence sets holds one two-gap sentence. Two questions therefore
            // ask four gaps in turn.
            PunctuationGame game = Build<PunctuationGame>(g =>
            {
                g.toAsk = 2;
                g.Image = Scenes.Sequence("image", g.transform, Enumerable.Range(0, 12).Select(i => "picture" + i).ToArray());
                g.buttons = Signs.Select(s => Mark(s, g.transform)).ToArray();
                g.sentenceSet0 = new[] { Sentence(g.transform, "-", ".") };
                g.sentenceSet2 = new[] { Sentence(g.transform, ",", "!") };
                g.sentenceSet3 = new[] { Sentence(g.transform, ":", "?") };
            });
            Player.Frame();

            // Picks the first sign in Signs that differs from the asked one, and answers with it
            // twice.
            string wrong = Signs.First(s => s != Gap(game).sign);
            Answer(game, wrong);
            Answer(game, wrong);
            Assert.Equal(1, Played("bad"));
            for (int gap = 0; gap < 4; gap++)
            {
                PunctuationPlaceHolder asked = Gap(game);
                Answer(game, asked.sign);
                Assert.Equal("filled", asked.symbol.CurrentChild.name);
                if (gap == 1)
                    Player.Run(0.8f);
            }

            // Four gaps, one of them with a wrong answer, give 75. That is the same share as four
            // questions with one missed in GameRuleTests.
            AssertOutro(75);
        }

        /// <summary>
        /// Every game built here must declare public goodFXClip and badFXClip fields; starsFX is
        /// set only where it exists. Each clip is named after its field without "FXClip", for
        /// example "goodFXClip" (10 characters) minus 6 gives "good". These are the names Played
        /// counts.
        /// </summary>
        static T Build<T>(Action<T> scene) where T : Component => SceneHelpers.Build<T>("game", g =>
        {
            foreach (string clip in new[] { "goodFXClip", "badFXClip" })
                typeof(T).GetField(clip).SetValue(g, SceneHelpers.Clip(clip.Substring(0, clip.Length - 6)));
            typeof(T).GetField("starsFX")?.SetValue(g, Scenes.Effect<ParticleSystemCleaner>("stars"));
            scene(g);
        });

        static void Keys(GhostShapeCalcGame game, params string[] keys)
        {
            foreach (string key in keys)
                SceneHelpers.Type(game.calcController.keyboard, key);
        }

        /// <summary>
        /// Concatenates the current character of every active term slot, for example "12", "+", "1"
        /// gives "12+1".
        /// </summary>
        static string Typed(GhostShapeCalcGame game) =>
            string.Concat(game.calcController.terms.Where(t => t.gameObject.activeSelf).Select(t => t.CurrentChild.name));

        /// <summary>The result of the shape that the bubble points at, with the sign the bubble shows.</summary>
        static int Asked(GhostShapeCalcGame game)
        {
            GameObject pointer = game.bubble.CurrentChild;
            // Finds, under the shown carpet child, the shape named like the pointer, and reads its
            // two displays in child order as the first and second operand.
            int[] t = game.carpet.CurrentChild.transform.Find(pointer.name).GetComponentsInChildren<ObjectSequenceNumberDisplay>()
                .Select(d => int.Parse(Scenes.ShownNumber(d))).ToArray();
            string sign = pointer.GetComponent<ObjectSequence>().CurrentChild.name;
            // Division is integer division. For example, 12 and 3 give 15, 9, 36 or 4 for "+",
            // "-", "*" and "/".
            return sign == "+" ? t[0] + t[1] : sign == "-" ? t[0] - t[1] : sign == "*" ? t[0] * t[1] : t[0] / t[1];
        }

        /// <summary>A group of lilies, each with its shapes and one hidden shape.</summary>
        static GameObject Lilies(params int[] shapes)
        {
            GameObject group = Player.Prefab("lilies");
            foreach (int count in shapes)
            {
                GameObject lily = Scenes.Make("lily", group.transform);
                // Each lily gets count+1 sprites, and only the last is hidden. For example,
                // Lilies(3, 2) shows 3 and 2 shapes and keeps one hidden shape per lily.
                for (int i = 0; i <= count; i++)
                    Scenes.Sprite("shape", lily.transform).SetActive(i < count);
            }
            return group;
        }

        /// <summary>
        /// FindObjectsOfType skips inactive objects, so hidden shapes count only once shown. A
        /// sprite is counted when its lily's parent group sits exactly at x.
        /// </summary>
        static int Shapes(float x) => UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.transform.parent?.parent?.position.x == x);

        /// <summary>
        /// The asked cell is the one named by the bubble's current letter and number joined, for
        /// example "_B" + "_3" gives "_B_3".
        /// </summary>
        static GameObject Cell(AladinShapeGame game) => game._grid.rows.SelectMany(r => r.elements)
            .Single(c => c.name == game.bubbleSequence.bubbleLetter.CurrentChild.name + game.bubbleSequence.bubbleNumber.CurrentChild.name);

        /// <summary>
        /// Returns the shown look of the level sequence whose current look has the same name as the
        /// bubble's current child (CERC or PATRAT).
        /// </summary>
        static GameObject AskedShape(AladinShapeGame game) => game.levels[0].GetComponentsInChildren<ObjectSequence>()
            .First(s => s.CurrentChild.name == game.bubbleSequence.CurrentChild.name).CurrentChild;

        /// <summary>A sign: its sign sprites, and its gap and filled looks, each in the art of the four sets.</summary>
        static PunctuationPlaceHolder Mark(string sign, Transform parent)
        {
            PunctuationPlaceHolder mark = Scenes.Make(sign, parent).AddComponent<PunctuationPlaceHolder>();
            mark.sign = sign;
            mark.signSequence = Scenes.Sequence("sign", mark.transform, Signs);
            mark.symbol = Scenes.Sequence("symbol", mark.transform, "gap", "filled");
            // Each look, gap or filled, holds four sprites, one per sentence set, and each sprite
            // can blink.
            foreach (GameObject look in mark.symbol.children)
            {
                look.AddComponent<ObjectSequence>();
                for (int set = 0; set < 4; set++)
                    Scenes.Sprite("set" + set, look.transform).AddComponent<Blinker>();
            }
            return mark;
        }

        static PunctuationSentence Sentence(Transform parent, params string[] signs)
        {
            PunctuationSentence sentence = Scenes.Make("sentence", parent).AddComponent<PunctuationSentence>();
            sentence.marks = signs.Select(s => Mark(s, sentence.transform)).ToArray();
            return sentence;
        }

        /// <summary>The shown sentence's first empty gap, which blinks.</summary>
        static PunctuationPlaceHolder Gap(PunctuationGame game)
        {
            // Exactly one sentence is active. Its first mark whose sign is still hidden is the gap
            // being asked.
            PunctuationPlaceHolder gap = new[] { game.sentenceSet0, game.sentenceSet2, game.sentenceSet3 }.SelectMany(s => s)
                .Single(s => s.gameObject.activeSelf).marks.First(m => !m.signSequence.gameObject.activeSelf);
            Assert.True(gap.symbol.GetSavedComponentAt<ObjectSequence>(0).GetCurrentSavedComponent<Blinker>().blink);
            return gap;
        }

        /// <summary>
        /// Clicks the button built for that sign, found by the sign's position in Signs.
        /// </summary>
        static void Answer(PunctuationGame game, string sign) => Player.Click(game.buttons[Array.IndexOf(Signs, sign)].gameObject);
    }
}

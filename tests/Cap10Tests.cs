using System.Linq;
using Clasa2.Example;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Clasa2.Tests
{
    public class Cap10Tests
    {
        public Cap10Tests()
        {
            Player.Reset();
        }

        static int Played(string clip) => SoundManager.getInstance().GetComponents<AudioSource>().Count(s => s.clip.name == clip);

        static void AssertEnded(int score)
        {
            Assert.Equal("Outro", SceneManager.GetActiveScene().name);
            Assert.Equal(score, Clasa2ScoreHolder.LastScore);
        }

        static int Number(ObjectSequenceNumberDisplay display) => int.Parse(Scenes.ShownNumber(display));

        [Fact]
        public void RoboCalcTakesRunningSumsUnitsFirstAndWalksTheRobotWithTheSmallerTotal()
        {
            Games.Cap10.Game1.RoboCalcGame game = SceneHelpers.Build<Games.Cap10.Game1.RoboCalcGame>("game", g =>
            {
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.starsFX = Scenes.Effect<ParticleSystemEvent>("stars");
                g.robotNumbers = new[] { Scenes.NumberDisplay("red", 2, g.transform), Scenes.NumberDisplay("blue", 2, g.transform) };
                g.robots = new[] { Scenes.Sprite("robot0", g.transform), Scenes.Sprite("robot1", g.transform) };
                g.calc = Scenes.Make("calc", g.transform);
                g.firstTerm = Scenes.NumberDisplay("first", 2, g.calc.transform);
                g.secondTerm = At(Scenes.NumberDisplay("second", 2, g.calc.transform), 2f);
                g.equal = Scenes.Sprite("equal", g.calc.transform, 3f);
                g.resultTerm = At(Scenes.NumberDisplay("result", 2, g.calc.transform), 4f);
                g.outline = Scenes.Sprite("outline", g.calc.transform, 4f);
                g.blinkers = new[] { 4f, 5f }.Select(x => Scenes.Sprite("blinker", g.calc.transform, x).AddComponent<Blinker>()).ToArray();
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.kBoard = SceneHelpers.Keyboard(g.transform, "CLEAR");
                g.redWayCalcPrefabs = new[] { Way("redWay", 5, 3, 4) };
                g.blueWayCalcPrefabs = new[] { Way("blueWay", 2, 6, 9) };
                g.calcOffsetX = 0.5f;
                g.toAsk = 2;
                foreach (Transform moved in new[] { g.secondTerm.transform, g.equal.transform, g.resultTerm.transform, g.outline.transform }
                    .Concat(g.blinkers.Select(b => b.transform)).Concat(g.robots.Select(r => r.transform)))
                    moved.gameObject.AddComponent<ObjectResetter>();
            });
            Player.Frame();

            // A wrong sum, then the same one again: the second check is ignored and leaves it shown.
            int wrong = Number(game.firstTerm) + Number(game.secondTerm) + 1;
            for (int i = 0; i < 2; i++)
            {
                SceneHelpers.Type(game.kBoard, Reverse(wrong));
                Player.Click(game.checkButton);
            }
            Assert.Equal(wrong.ToString(), Scenes.ShownNumber(game.resultTerm));
            Player.Click(game.robots[1]);
            Assert.Equal(1, Played("bad"));
            SceneHelpers.Type(game.kBoard, "CLEAR");
            SceneHelpers.Type(game.kBoard, "CLEAR");

            for (int step = 0; step < 4; step++)
            {
                int sum = Number(game.firstTerm) + Number(game.secondTerm);
                SceneHelpers.Type(game.kBoard, Reverse(sum));
                Assert.Equal(sum.ToString(), Scenes.ShownNumber(game.resultTerm));
                // Two digits stay in place, whatever the path's own pair of numbers adds up to.
                Assert.Equal(sum < 10 ? 3f : 3.5f, game.resultTerm.transform.position.x);
                Player.Click(game.checkButton);
                Player.Run(0.6f);
            }
            Assert.False(game.calc.activeSelf);
            Assert.Equal((12, 17), (Number(game.robotNumbers[0]), Number(game.robotNumbers[1])));

            Player.Click(game.robots[0]);
            Player.Run(2.5f);
            Assert.NotEqual(Vector3.zero, game.robots[0].transform.position);
            Player.Run(3.2f);
            AssertEnded(75);
        }

        [Fact]
        public void LabDivisionKeepsARepeatedWrongQuotientTypedAndFillsTheShownTubesByTheRightOne()
        {
            string[] frames = Enumerable.Range(0, 22).Select(i => i.ToString()).ToArray();
            Games.Cap10.Game2.LabDivisionGame game = SceneHelpers.Build<Games.Cap10.Game2.LabDivisionGame>("game", g =>
            {
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.calcGen = new SimpleCalcGenerator
                {
                    useAddition = false,
                    useDivision = true,
                    firstTermRange = new NumberRange(2, 15),
                    secondTermRange = new NumberRange(2, 3),
                    resultRange = new NumberRange(1, 5)
                };
                g.eprobete = Enumerable.Range(0, 3).Select(i => Scenes.Sequence("tube" + i, g.transform, frames)).ToArray();
                g.bigGlass = Scenes.Sequence("glass", g.transform, "a", "b");
                g.bigEmptyGlass = Scenes.Sequence("emptyGlass", g.transform, "a", "b");
                g.firstTerm = Scenes.NumberDisplay("first", 2, g.transform);
                g.firstTermOnGlass = Scenes.NumberDisplay("onGlass", 2, g.transform);
                g.secondTerm = Scenes.NumberDisplay("second", 1, g.transform);
                g.typer = Scenes.Make("typer", g.transform).AddComponent<MathNumberTyper>();
                g.typer.keyboard = g.keyboard = SceneHelpers.Keyboard(g.transform, "CLEAR");
                g.typer.display = Scenes.NumberDisplay("typed", 2, g.transform);
                g.checkBtn = Scenes.Sprite("check", g.transform);
                g.goodEffectPrefab = Scenes.Effect<ParticleSystemCleaner>("bubbles");
                g.toAsk = 2;
            });
            Player.Frame();

            int quotient = Number(game.firstTerm) / Number(game.secondTerm);
            for (int i = 0; i < 2; i++)
            {
                SceneHelpers.Type(game.keyboard, (quotient + 1).ToString());
                Player.Click(game.checkBtn);
            }
            Assert.Equal(1, Played("bad"));
            Assert.Equal((quotient + 1).ToString(), Scenes.ShownNumber(game.typer.display));

            SceneHelpers.Type(game.keyboard, "CLEAR");
            SceneHelpers.Type(game.keyboard, quotient.ToString());
            Player.Click(game.checkBtn);
            Assert.False(game.bigGlass.gameObject.activeSelf);
            int empty = game.bigEmptyGlass.CurrentChildIndex == 0 ? 0 : 11;
            Assert.Equal(Enumerable.Repeat((empty + quotient).ToString(), Number(game.secondTerm)),
                game.eprobete.Where(t => t.gameObject.activeSelf).Select(t => t.CurrentChild.name));

            Player.Run(2.8f);
            SceneHelpers.Type(game.keyboard, (Number(game.firstTerm) / Number(game.secondTerm)).ToString());
            Player.Click(game.checkBtn);
            Player.Run(2.1f);
            AssertEnded(50);
        }

        [Fact]
        public void CantarIgnoresARepeatedWrongKidAndMarksTheKidHoldingWeightTimesCount()
        {
            string[] items = { "apple", "pear", "melon" };
            Games.Cap10.Game3.CantarGame game = SceneHelpers.Build<Games.Cap10.Game3.CantarGame>("game", g =>
            {
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.objectsOnCantar = Scenes.Make("cantar", g.transform).AddComponent<ObjectSequence>();
                foreach (string item in items)
                    Scenes.Sequence(item, g.objectsOnCantar.transform, "1", "2", "3", "4", "5");
                g.referenceObject = Scenes.Sequence("reference", g.transform, items);
                g.kids = items.Select(i => Scenes.Sequence("kid", g.transform, "normal", "marked")).ToArray();
                g.kidNumbers = items.Select(i => Scenes.NumberDisplay("number", 2, g.transform)).ToArray();
                g.cantarDisplay = Scenes.NumberDisplay("total", 2, g.transform);
                g.referenceDisplay = Scenes.NumberDisplay("weight", 1, g.transform);
                g.calcGen = new SimpleCalcGenerator
                {
                    useAddition = false,
                    useMultiplication = true,
                    firstTermRange = new NumberRange(2, 9),
                    secondTermRange = new NumberRange(2, 5),
                    resultRange = new NumberRange(1, 45)
                };
                g.goodEffectPrefab = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.toAsk = 2;
            });
            Player.Frame();

            ObjectSequence wrong = game.kids.First(k => k != Kid(game));
            Player.Click(wrong.gameObject);
            Player.Click(wrong.gameObject);
            Assert.Equal(1, Played("bad"));
            Assert.False(game.cantarDisplay.gameObject.activeSelf);

            ObjectSequence right = Kid(game);
            Player.Click(right.gameObject);
            Assert.Equal("marked", right.CurrentChild.name);
            Assert.Equal(Scenes.ShownNumber(game.kidNumbers[System.Array.IndexOf(game.kids, right)]), Scenes.ShownNumber(game.cantarDisplay));

            Player.Run(2.3f);
            Assert.Equal("normal", right.CurrentChild.name);
            Player.Click(Kid(game).gameObject);
            Player.Run(1.6f);
            AssertEnded(50);
        }

        /// <summary>The kid holding the weight of one object times the count on the scale.</summary>
        static ObjectSequence Kid(Games.Cap10.Game3.CantarGame game)
        {
            int count = int.Parse(game.objectsOnCantar.GetCurrentSavedComponent<ObjectSequence>().CurrentChild.name);
            return game.kids.Where((k, i) => Number(game.kidNumbers[i]) == Number(game.referenceDisplay) * count).Single();
        }

        [Fact]
        public void PluralBalloonClearsARepeatedWrongWordAndRisesOnTheShownPlural()
        {
            string[] alphabet = "aăâbcdefghiîjklmnopqrsștțuvwxyz".Select(c => c.ToString()).ToArray();
            Games.Cap10.Game4.PluralBaloonGame game = SceneHelpers.Build<Games.Cap10.Game4.PluralBaloonGame>("game", g =>
            {
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.clickFXClip = SceneHelpers.Clip("click");
                g.keys = Enumerable.Range(0, 15).Select(i => Scenes.Sequence("key", g.transform, alphabet)).ToArray();
                g.question = Scenes.Sequence("question", g.transform, "flori", "cărți");
                g.ereaser = Scenes.Sprite("eraser", g.transform);
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.bigBaloon = Scenes.Sprite("balloon", g.transform).AddComponent<ObjectResetter>();
                g.wordRenderer = Scenes.Make("word", g.transform).AddComponent<Games.Cap2.Game4.WordRenderer>();
                g.wordRenderer.letters = Enumerable.Range(0, 6).Select(i => Scenes.Sequence("slot", g.wordRenderer.transform, alphabet.Append("caret").ToArray())).ToArray();
                g.toAsk = 2;
            });
            Player.Frame();

            string wrong = game.question.CurrentChild.name + "e";
            for (int i = 0; i < 2; i++)
            {
                Spell(game, wrong);
                Assert.Equal(wrong, string.Concat(game.wordRenderer.letters.Where(l => l.gameObject.activeSelf).Select(l => l.CurrentChild.name)).Replace("caret", ""));
                Player.Click(game.checkButton);
            }
            Assert.Equal(1, Played("bad"));
            Assert.Equal("", game.wordRenderer.Word);

            string first = game.question.CurrentChild.name;
            Spell(game, first);
            Player.Click(game.checkButton);
            Player.Run(2f);
            Assert.True(game.bigBaloon.transform.position.y > 0f);
            Assert.DoesNotContain(game.wordRenderer.letters, l => l.gameObject.activeSelf && l.CurrentChild.name == "caret");

            Player.Run(2.8f);
            Assert.Equal(0f, game.bigBaloon.transform.position.y);
            Assert.NotEqual(first, game.question.CurrentChild.name);
            Spell(game, game.question.CurrentChild.name);
            Player.Click(game.checkButton);
            Player.Run(4.1f);
            AssertEnded(50);
        }

        /// <summary>Clicks, for each letter of the word, a key that shows it.</summary>
        static void Spell(Games.Cap10.Game4.PluralBaloonGame game, string word)
        {
            foreach (char letter in word)
                Player.Click(game.keys.First(k => k.CurrentChild.name == letter.ToString()).gameObject);
        }

        [Fact]
        public void ClockIgnoresARepeatedWrongTimeAndTakesTheNeedlesSetWithTheMouse()
        {
            Scenes.Make("camera").AddComponent<Camera>();
            Games.Cap10.Game5.ClockLearnGame game = SceneHelpers.Build<Games.Cap10.Game5.ClockLearnGame>("game", g =>
            {
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.starsFX = Scenes.Effect<ParticleSystemEvent>("stars");
                g.clock = Scenes.Make("clock", g.transform).AddComponent<Games.Cap10.Game5.Clock>();
                g.clock.hours = Enumerable.Range(1, 12).Select(h =>
                {
                    double angle = h * System.Math.PI / 6;
                    var mark = Scenes.Make(h.ToString(), g.clock.transform, 2f * (float)System.Math.Sin(angle), 2f * (float)System.Math.Cos(angle))
                        .AddComponent<Games.Cap10.Game5.Hour>();
                    mark.hours = new[] { h + 12, h };
                    mark.minutes = h * 5 % 60;
                    return mark;
                }).ToArray();
                g.clock.hourNeedle = Needle<Games.Cap10.Game5.HourNeedle>(g.clock, 1f);
                g.clock.hourNeedle.transform.eulerAngles = new Vector3(0f, 0f, 270f);
                g.clock.minutesNeedle = Needle<Games.Cap10.Game5.MinutesNeedle>(g.clock, 1.6f);
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.bubbleQuestions = Scenes.Make("bubbles", g.transform).AddComponent<ObjectSequence>();
                foreach (string type in new[] { "fixed", "minutes", "any", "half", "quarter" })
                {
                    var bubble = Scenes.Make(type, g.bubbleQuestions.transform).AddComponent<Games.Cap10.Game5.Question>();
                    bool minutes = type == "minutes" || type == "any";
                    bubble.numbers = new[] { Scenes.NumberDisplay("hour", 2, bubble.transform), minutes ? Scenes.NumberDisplay("minutes", 2, bubble.transform) : null };
                }
                g.toAsk = 2;
            });
            Player.Frame();

            Player.Click(game.checkButton);
            Player.Click(game.checkButton);
            Assert.Equal(1, Played("bad"));

            float turned = SetAskedTime(game);
            Player.Click(game.checkButton);
            Assert.Equal(1, Played("good"));
            Assert.Equal(turned, game.clock.hourNeedle.transform.eulerAngles.z, 3);

            Player.Run(2.3f);
            Assert.Equal(270f, game.clock.hourNeedle.transform.eulerAngles.z, 3);
            SetAskedTime(game);
            Player.Click(game.checkButton);
            Player.Run(0.6f);
            AssertEnded(50);
        }

        /// <summary>
        /// Reads the shown bubble, then sets each needle: a click picks it up, the mouse turns it to
        /// its mark, and a click beside the needles drops it there. Gives the hour needle's turn once
        /// the time is accepted: past its mark by half a degree a minute.
        /// </summary>
        static float SetAskedTime(Games.Cap10.Game5.ClockLearnGame game)
        {
            GameObject bubble = game.bubbleQuestions.CurrentChild;
            ObjectSequenceNumberDisplay[] numbers = bubble.GetComponent<Games.Cap10.Game5.Question>().numbers;
            int hour = Number(numbers[0]);
            int minutes = numbers[1] != null ? Number(numbers[1]) : bubble.name == "half" ? 30 : bubble.name == "quarter" ? 15 : 0;
            foreach ((LookAtMouse needle, int mark) in new[] { ((LookAtMouse)game.clock.hourNeedle, hour + 11), (game.clock.minutesNeedle, minutes / 5 + 11) })
            {
                Player.MouseTo(needle.transform.GetChild(0).position);
                Player.Click(needle.gameObject);
                Player.MouseTo(game.clock.hours[mark % 12].transform.position);
                Player.Frame();
                Player.Click(null);
            }
            return (720f - 30 * hour - minutes / 2f) % 360f;
        }

        static T Needle<T>(Games.Cap10.Game5.Clock clock, float length) where T : LookAtMouse
        {
            GameObject needle = Scenes.Sprite(typeof(T).Name, clock.transform);
            Scenes.Make("head", needle.transform, 0f, length);
            BoxCollider2D box = needle.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.2f, length);
            box.offset = new Vector2(0f, length / 2);
            return needle.AddComponent<T>();
        }

        static ObjectSequenceNumberDisplay At(ObjectSequenceNumberDisplay display, float x)
        {
            display.transform.position = new Vector3(x, 0f);
            return display;
        }

        static string Reverse(int number) => new string(number.ToString().Reverse().ToArray());

        /// <summary>A robot's path prefab: its numbers in order, and two waypoints.</summary>
        static Games.Cap10.Game1.RoboWayCalc Way(string name, params int[] numbers)
        {
            GameObject prefab = Player.Prefab(name);
            Games.Cap10.Game1.RoboWayCalc way = prefab.AddComponent<Games.Cap10.Game1.RoboWayCalc>();
            way.waypoints = new[] { Scenes.Make("start", prefab.transform).transform, Scenes.Make("end", prefab.transform, 5f, 2f).transform };
            foreach (int n in numbers)
                Scenes.NumberDisplay("n" + n, 2, prefab.transform).setNumber(n);
            return way;
        }
    }
}

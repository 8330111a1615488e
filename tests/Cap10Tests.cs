/*
 * Plays each Cap10 game through the simulated mouse: a test builds the game's objects by hand,
 * lets one frame start it, and answers wrong twice to check that the bad clip plays only once. It
 * then answers right by reading the numbers the game shows and working out the answer as a pupil
 * would. Player.Reset seeds Random with 1234, so values drawn from it repeat on every run. Every
 * game asks two questions (toAsk = 2), and after the second right answer the test waits and
 * expects the outro.
 */
using System;
using System.Linq;
using Clasa2.Example;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using Games.Cap10.Game1;
using Games.Cap10.Game2;
using Games.Cap10.Game3;
using Games.Cap10.Game4;
using Games.Cap10.Game5;
using Games.Cap10.Game6;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

using static Clasa2.Tests.SceneHelpers;

namespace Clasa2.Tests
{
    public class Cap10Tests
    {
        public Cap10Tests()
        {
            Player.Reset();
        }

        /// <summary>
        /// This builds a generator limited to one operation, multiplication when multiply is true
        /// and division otherwise, with addition off and the terms and result bounded by the given
        /// ranges.
        /// </summary>
        static SimpleCalcGenerator Calcs(bool multiply, NumberRange first, NumberRange second, NumberRange result) => new SimpleCalcGenerator
        {
            useAddition = false,
            useMultiplication = multiply,
            useDivision = !multiply,
            firstTermRange = first,
            secondTermRange = second,
            resultRange = result
        };

        /// <summary>
        /// This gives names 0 to count-1, for example "0", "1", "2" for 3, as children of sequences
        /// whose shown child name is read as a number.
        /// </summary>
        static string[] Numbers(int count) => Enumerable.Range(0, count).Select(i => i.ToString()).ToArray();

        [Fact]
        public void RoboCalcTakesRunningSumsUnitsFirstAndWalksTheRobotWithTheSmallerTotal()
        {
            RoboCalcGame game = SceneHelpers.Build<RoboCalcGame>("game", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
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
                // The red path's numbers 5, 3 and 4 add up to 12 and the blue path's 2, 6 and 9
                // add up to 17, the totals checked after the sums, so red has the smaller total.
                g.redWayCalcPrefabs = new[] { Way("redWay", 5, 3, 4) };
                g.blueWayCalcPrefabs = new[] { Way("blueWay", 2, 6, 9) };
                g.calcOffsetX = 0.5f;
                g.toAsk = 2;
                foreach (Transform part in g.calc.transform)
                    part.gameObject.AddComponent<ObjectResetter>();
            });
            Player.Frame();

            // A wrong sum, then the same one again: the second check is ignored and leaves it shown.
            int wrong = Number(game.firstTerm) + Number(game.secondTerm) + 1;
            for (int i = 0; i < 2; i++)
            {
                // Sums are typed reversed, units digit first, so a wrong sum of 13 is typed as
                // "31".
                SceneHelpers.Type(game.kBoard, Reverse(wrong));
                Player.Click(game.checkButton);
            }
            Assert.Equal(wrong.ToString(), Scenes.ShownNumber(game.resultTerm));
            Player.Click(game.robots[1]);
            // After two wrong checks and a robot click while the calc is shown, the bad clip has
            // still played only once.
            Assert.Equal(1, Played("bad"));
            SceneHelpers.Type(game.kBoard, "CLEAR");

            for (int step = 0; step < 4; step++)
            {
                int sum = Number(game.firstTerm) + Number(game.secondTerm);
                SceneHelpers.Type(game.kBoard, Reverse(sum));
                // Two digits stay in place, whatever the path's own pair of numbers adds up to.
                Assert.Equal(sum < 10 ? 3f : 3.5f, game.resultTerm.transform.position.x);
                Player.Click(game.checkButton);
                Player.Run(0.6f);
            }
            Assert.False(game.calc.activeSelf);
            Assert.Equal((12, 17), (Number(game.robotNumbers[0]), Number(game.robotNumbers[1])));

            // A click on red, the robot with the smaller total, sets it walking; it has left the
            // origin after 2.5 s, and the outro follows 3.2 s later.
            Player.Click(game.robots[0]);
            Player.Run(2.5f);
            Assert.NotEqual(Vector3.zero, game.robots[0].transform.position);
            Player.Run(3.2f);
            AssertOutro(75);
        }

        [Fact]
        public void LabDivisionKeepsARepeatedWrongQuotientTypedAndFillsTheShownTubesByTheRightOne()
        {
            LabDivisionGame game = SceneHelpers.Build<LabDivisionGame>("game", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                // Divisors of 2 or 3 and quotients of 1 to 5 keep each filled tube's index at 16
                // or below, inside the 22 children 0 to 21 that each tube gets.
                g.calcGen = Calcs(false, new NumberRange(2, 15), new NumberRange(2, 3), new NumberRange(1, 5));
                g.eprobete = Enumerable.Range(0, 3).Select(i => Scenes.Sequence("tube" + i, g.transform, Numbers(22))).ToArray();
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

            // Integer division gives the quotient (12 / 3 = 4, for example), and quotient + 1 is
            // the wrong answer typed twice.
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
            // The tube children come in two sets of 11 to match the empty glass's two states: in
            // state 0 a shown tube stands at the quotient, otherwise at 11 plus the quotient (15
            // for a quotient of 4), and as many tubes show as the divisor.
            int empty = game.bigEmptyGlass.CurrentChildIndex == 0 ? 0 : 11;
            Assert.Equal(Enumerable.Repeat((empty + quotient).ToString(), Number(game.secondTerm)),
                game.eprobete.Where(t => t.gameObject.activeSelf).Select(t => t.CurrentChild.name));

            Player.Run(2.8f);
            // The second quotient is computed from the new terms after the 2.8 s pause.
            SceneHelpers.Type(game.keyboard, (Number(game.firstTerm) / Number(game.secondTerm)).ToString());
            Player.Click(game.checkBtn);
            Player.Run(2.1f);
            AssertOutro(50);
        }

        [Fact]
        public void CantarIgnoresARepeatedWrongKidAndMarksTheKidHoldingWeightTimesCount()
        {
            string[] items = { "apple", "pear", "melon" };
            CantarGame game = SceneHelpers.Build<CantarGame>("game", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.objectsOnCantar = Scenes.Make("cantar", g.transform).AddComponent<ObjectSequence>();
                foreach (string item in items)
                    Scenes.Sequence(item, g.objectsOnCantar.transform, "1", "2", "3", "4", "5");
                g.referenceObject = Scenes.Sequence("reference", g.transform, items);
                g.kids = items.Select(i => Scenes.Sequence("kid", g.transform, "normal", "marked")).ToArray();
                g.kidNumbers = items.Select(i => Scenes.NumberDisplay("number", 2, g.transform)).ToArray();
                g.cantarDisplay = Scenes.NumberDisplay("total", 2, g.transform);
                g.referenceDisplay = Scenes.NumberDisplay("weight", 1, g.transform);
                // A weight from 2 to 9 times a count from 2 to 5 reaches at most 45, the top of
                // the result range.
                g.calcGen = Calcs(true, new NumberRange(2, 9), new NumberRange(2, 5), new NumberRange(1, 45));
                g.goodEffectPrefab = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.toAsk = 2;
            });
            Player.Frame();

            // Any kid other than the right one is picked, so both clicks are wrong.
            ObjectSequence wrong = game.kids.First(k => k != Kid(game));
            Player.Click(wrong.gameObject);
            Player.Click(wrong.gameObject);
            Assert.Equal(1, Played("bad"));
            Assert.False(game.cantarDisplay.gameObject.activeSelf);

            ObjectSequence right = Kid(game);
            Player.Click(right.gameObject);
            Assert.Equal("marked", right.CurrentChild.name);
            Assert.Equal(Scenes.ShownNumber(game.kidNumbers[Array.IndexOf(game.kids, right)]), Scenes.ShownNumber(game.cantarDisplay));

            // After 2.3 s the marked kid is back to normal for the second question.
            Player.Run(2.3f);
            Assert.Equal("normal", right.CurrentChild.name);
            Player.Click(Kid(game).gameObject);
            Player.Run(1.6f);
            AssertOutro(50);
        }

        /// <summary>The kid holding the weight of one object times the count on the scale.</summary>
        static ObjectSequence Kid(CantarGame game)
        {
            // This reads the count from the current item's shown child and returns the only kid
            // whose number equals the reference weight times that count, so a weight of 3 and a
            // count of 4 give the kid showing 12; Single throws if no kid or more than one kid
            // matches.
            int count = int.Parse(game.objectsOnCantar.GetCurrentSavedComponent<ObjectSequence>().CurrentChild.name);
            return game.kids.Where((k, i) => Number(game.kidNumbers[i]) == Number(game.referenceDisplay) * count).Single();
        }

        [Fact]
        public void PluralBalloonClearsARepeatedWrongWordAndRisesOnTheShownPlural()
        {
            string[] alphabet = "aăâbcdefghiîjklmnopqrsștțuvwxyz".Select(c => c.ToString()).ToArray();
            PluralBaloonGame game = SceneHelpers.Build<PluralBaloonGame>("game", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.clickFXClip = SceneHelpers.Clip("click");
                g.keys = Enumerable.Range(0, 15).Select(i => Scenes.Sequence("key", g.transform, alphabet)).ToArray();
                g.question = Scenes.Sequence("question", g.transform, "flori", "cărți");
                g.ereaser = Scenes.Sprite("eraser", g.transform);
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.bigBaloon = Scenes.Sprite("balloon", g.transform).AddComponent<ObjectResetter>();
                g.wordRenderer = Scenes.Make("word", g.transform).AddComponent<Games.Cap2.Game4.WordRenderer>();
                // There are six letter slots, each holding every letter plus a caret child, so six
                // letters are the most the renderer can show.
                g.wordRenderer.letters = Enumerable.Range(0, 6).Select(i => Scenes.Sequence("slot", g.wordRenderer.transform, alphabet.Append("caret").ToArray())).ToArray();
                g.toAsk = 2;
            });
            Player.Frame();

            string wrong = game.question.CurrentChild.name + "e";
            for (int i = 0; i < 2; i++)
            {
                Spell(game, wrong);
                // With the caret removed, the active slots must spell the typed word.
                Assert.Equal(wrong, string.Concat(game.wordRenderer.letters.Where(l => l.gameObject.activeSelf).Select(l => l.CurrentChild.name)).Replace("caret", ""));
                Player.Click(game.checkButton);
            }
            Assert.Equal(1, Played("bad"));
            // The second wrong check clears the word, although the bad clip has played only once.
            Assert.Equal("", game.wordRenderer.Word);

            string first = game.question.CurrentChild.name;
            Spell(game, first);
            Player.Click(game.checkButton);
            Player.Run(2f);
            // After a right word the balloon has risen and no caret remains; 2.8 s later it is
            // back at y 0 and another word is asked.
            Assert.True(game.bigBaloon.transform.position.y > 0f);
            Assert.DoesNotContain(game.wordRenderer.letters, l => l.gameObject.activeSelf && l.CurrentChild.name == "caret");

            Player.Run(2.8f);
            Assert.Equal(0f, game.bigBaloon.transform.position.y);
            Assert.NotEqual(first, game.question.CurrentChild.name);
            Spell(game, game.question.CurrentChild.name);
            Player.Click(game.checkButton);
            Player.Run(4.1f);
            AssertOutro(50);
        }

        /// <summary>Clicks, for each letter of the word, a key that shows it.</summary>
        static void Spell(PluralBaloonGame game, string word)
        {
            // For each letter this clicks the first key now showing it; First throws if no key
            // shows that letter.
            foreach (char letter in word)
                Player.Click(game.keys.First(k => k.CurrentChild.name == letter.ToString()).gameObject);
        }

        [Fact]
        public void ClockIgnoresARepeatedWrongTimeAndTakesTheNeedlesSetWithTheMouse()
        {
            // With a camera at the origin, Player.MouseTo sets the mouse position equal to the
            // world point.
            Scenes.Make("camera").AddComponent<Camera>();
            ClockLearnGame game = SceneHelpers.Build<ClockLearnGame>("game", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.starsFX = Scenes.Effect<ParticleSystemEvent>("stars");
                g.clock = Scenes.Make("clock", g.transform).AddComponent<Clock>();
                g.clock.hours = Enumerable.Range(1, 12).Select(h =>
                {
                    // Mark h sits 2 units from the centre at h times 30 degrees clockwise from the
                    // top, so 12 is at (0, 2) and 3 at (2, 0); it stands for hours h and h + 12
                    // and for minute h × 5 mod 60, which is 0 for the 12.
                    var mark = Scenes.Make(h.ToString(), g.clock.transform, 2f * (float)Math.Sin(h * Math.PI / 6), 2f * (float)Math.Cos(h * Math.PI / 6)).AddComponent<Hour>();
                    mark.hours = new[] { h + 12, h };
                    mark.minutes = h * 5 % 60;
                    return mark;
                }).ToArray();
                g.clock.hourNeedle = Needle<HourNeedle>(g.clock, 1f);
                // The start angle of 270 is what SetAskedTime's formula gives for 3:00.
                g.clock.hourNeedle.transform.eulerAngles = new Vector3(0f, 0f, 270f);
                g.clock.minutesNeedle = Needle<MinutesNeedle>(g.clock, 1.6f);
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.bubbleQuestions = Scenes.Make("bubbles", g.transform).AddComponent<ObjectSequence>();
                foreach (string type in new[] { "fixed", "minutes", "any", "half", "quarter" })
                {
                    var bubble = Scenes.Make(type, g.bubbleQuestions.transform).AddComponent<Question>();
                    bool minutes = type == "minutes" || type == "any";
                    // Only the minutes and any bubbles get a minutes display; the others leave it
                    // null, and SetAskedTime reads their minutes from the bubble's name.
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
            // The hour needle keeps the angle it was turned to when the check is taken, and after
            // 2.3 s it is back at 270.
            Assert.Equal(turned, game.clock.hourNeedle.transform.eulerAngles.z, 3);

            Player.Run(2.3f);
            Assert.Equal(270f, game.clock.hourNeedle.transform.eulerAngles.z, 3);
            SetAskedTime(game);
            Player.Click(game.checkButton);
            Player.Run(0.6f);
            AssertOutro(50);
        }

        /// <summary>
        /// Sets each needle to the shown bubble's time: picked up, turned by the mouse, dropped by a
        /// click beside the needles. Gives the hour needle's turn past its mark once the time is right.
        /// </summary>
        static float SetAskedTime(ClockLearnGame game)
        {
            GameObject bubble = game.bubbleQuestions.CurrentChild;
            ObjectSequenceNumberDisplay[] numbers = bubble.GetComponent<Question>().numbers;
            int hour = Number(numbers[0]);
            // A bubble without a minutes display gives 30 for half, 15 for quarter and 0
            // otherwise.
            int minutes = numbers[1] != null ? Number(numbers[1]) : bubble.name == "half" ? 30 : bubble.name == "quarter" ? 15 : 0;
            // hours[0] is mark 1, so index (hour + 11) mod 12 is the hour's own mark (15 gives
            // index 2, which is mark 3); the minute needle aims at mark minutes / 5, so 30 gives
            // index 5, which is mark 6.
            foreach ((LookAtMouse needle, int mark) in new[] { ((LookAtMouse)game.clock.hourNeedle, hour + 11), (game.clock.minutesNeedle, minutes / 5 + 11) })
            {
                Player.Click(needle.gameObject);
                Player.MouseTo(game.clock.hours[mark % 12].transform.position);
                Player.Frame();
                // Click(null) sends no mouse messages, because SendMouse skips null and Release
                // finds nothing pressed, but Press still sets the mouse-down frame, so
                // Input.GetMouseButtonDown reports a click in the next frame.
                Player.Click(null);
            }
            // The angle turns 30 degrees per hour and half a degree per minute, with z falling
            // clockwise; adding 720 keeps it positive for ordinary clock times, so 3:30 and 15:30
            // both give 255.
            return (720f - 30 * hour - minutes / 2f) % 360f;
        }

        static T Needle<T>(Clock clock, float length) where T : LookAtMouse
        {
            GameObject needle = Scenes.Sprite(typeof(T).Name, clock.transform);
            Scenes.Make("head", needle.transform, 0f, length);
            // The head child sits at the tip, length units up, and the box collider covers the
            // needle's length.
            needle.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, length);
            return needle.AddComponent<T>();
        }

        [Fact]
        public void CashierIgnoresAMinusAtNoNotesAndARepeatedWrongDrawerAndTakesTheChange()
        {
            CashierGame game = SceneHelpers.Build<CashierGame>("game", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.allControlers = new[] { 1, 5, 10, 50, 100 }.Select(value =>
                {
                    var note = Scenes.Make("note" + value, g.transform).AddComponent<BanknoteControler>();
                    note.baseValue = value;
                    // Each note controller shows its count through ten children, 0 to 9.
                    note.numberDisplay = Scenes.Sequence("count", note.transform, Numbers(10));
                    note.addButton = Scenes.Sprite("plus", note.transform);
                    note.subtractButton = Scenes.Sprite("minus", note.transform);
                    return note;
                }).ToArray();
                g.cashDrawerNumberDisplay = Scenes.NumberDisplay("drawer", 3, g.transform);
                g.items = Scenes.Sequence("items", g.transform, "ball", "doll", "bike");
                g.noteInHand = Scenes.Make("inHand", g.transform).AddComponent<BanknoteRenderer>();
                foreach (string note in new[] { "1_leu", "5_lei", "10_lei", "50_lei", "100_lei", "200_lei", "500_lei" })
                    Scenes.Sprite(note, g.noteInHand.transform);
                g.itemPriceDisplay = Scenes.NumberDisplay("price", 3, g.transform);
                g.checkMarkButton = Scenes.Sprite("check", g.transform);
                g.goodEffectPrefab = Scenes.Effect<ParticleSystemCleaner>("coins");
                g.goodEffectTarget = g.transform;
                g.toAsk = 2;
                LeiIndicator lei = Scenes.Make("lei", g.transform).AddComponent<LeiIndicator>();
                lei.linkedDisplay = g.cashDrawerNumberDisplay;
                lei.indicator = Scenes.Sequence("word", lei.transform, "lei", "de lei");
            });
            Player.Frame();

            Player.Click(game.allControlers[0].subtractButton);
            Player.Click(game.checkMarkButton);
            Player.Click(game.checkMarkButton);
            // Minus with no notes taken leaves the drawer at 0.
            Assert.Equal("0", Scenes.ShownNumber(game.cashDrawerNumberDisplay));
            Assert.Equal(1, Played("bad"));

            int change = Pay(game);
            Assert.Equal(change.ToString(), Scenes.ShownNumber(game.cashDrawerNumberDisplay));
            // The expected word follows the last two digits of the change: "de lei" from 20 upward
            // (63 or 120, for example) and "lei" below (17 or 105, for example).
            Assert.Equal(change % 100 >= 20 ? "de lei" : "lei", game.GetComponentInChildren<LeiIndicator>().indicator.CurrentChild.name);
            Player.Click(game.checkMarkButton);
            Assert.Equal(1, Played("good"));

            Player.Run(2.8f);
            // 2.8 s after the right answer every note count is back at 0 for the second question.
            Assert.All(game.allControlers, c => Assert.Equal("0", c.numberDisplay.CurrentChild.name));
            Pay(game);
            Player.Click(game.checkMarkButton);
            Player.Run(2.1f);
            AssertOutro(50);
        }

        /// <summary>Puts the change for the note in hand into the drawer, the largest notes first.</summary>
        static int Pay(CashierGame game)
        {
            // The note in hand is read from its shown child's name before the underscore, so
            // 100_lei gives 100, and the change is that value minus the price.
            int change = int.Parse(game.noteInHand.CurrentChild.name.Split('_')[0]) - Number(game.itemPriceDisplay);
            int left = change;
            // Notes are added greedily from the largest: a change of 63 adds one 50, one 10 and
            // three 1s, and no 5.
            foreach (BanknoteControler note in game.allControlers.OrderByDescending(c => c.baseValue))
            {
                for (int i = 0; i < left / note.baseValue; i++)
                    Player.Click(note.addButton);
                left %= note.baseValue;
            }
            return change;
        }

        static ObjectSequenceNumberDisplay At(ObjectSequenceNumberDisplay display, float x)
        {
            display.transform.position = new Vector3(x, 0f);
            return display;
        }

        /// <summary>
        /// The digits are reversed, so 12 becomes "21", units first as the calc expects them.
        /// </summary>
        static string Reverse(int number) => new string(number.ToString().Reverse().ToArray());

        /// <summary>A robot's path prefab: its numbers in order, and two waypoints.</summary>
        static RoboWayCalc Way(string name, params int[] numbers)
        {
            // A prefab asset gets no messages until it is instantiated; its waypoints run from the
            // origin to (5, 2), and each number gets its own two-digit display set to it.
            GameObject prefab = Player.Prefab(name);
            RoboWayCalc way = prefab.AddComponent<RoboWayCalc>();
            way.waypoints = new[] { Scenes.Make("start", prefab.transform).transform, Scenes.Make("end", prefab.transform, 5f, 2f).transform };
            foreach (int n in numbers)
                Scenes.NumberDisplay("n" + n, 2, prefab.transform).setNumber(n);
            return way;
        }
    }
}

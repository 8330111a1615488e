/*
 * Exercises six chapter-eight games in built scenes. Each test defines local functions that read
 * the current question back from the scene and derive right and wrong choices from it. It then
 * checks feedback, timed animations, the reset of used objects and the final Outro score. Most
 * tests click a wrong choice twice and expect the bad sound only once, then answer two questions.
 * The kids division test instead plays nine rounds, and the mushroom test clicks several targets
 * per round. Sounds assigns the two feedback clips through reflection, so it works for any game
 * class with public goodFXClip and badFXClip fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clasa2.Example;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using Games.Cap8.Game1;
using Games.Cap8.Game2;
using Games.Cap8.Game3;
using Games.Cap8.Game4;
using Games.Cap8.Game5;
using Games.Cap8.Game6;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Clasa2.Tests.SceneHelpers;

namespace Clasa2.Tests
{
    public class Cap8Tests
    {
        public Cap8Tests()
        {
            // Runs before each test because xUnit makes a fresh instance per test, so Player state
            // starts over every time.
            Player.Reset();
        }

        [Fact]
        public void LanternsTakeTheHiddenMemberOfTheShownSum()
        {
            LanternCalcGame game = Build<LanternCalcGame>("game", g =>
            {
                Sounds(g);
                g.toAsk = 2;
                g.calcGen = new SimpleCalcGenerator { firstTermRange = new NumberRange(10, 50), secondTermRange = new NumberRange(1, 40), resultRange = new NumberRange(20, 90) };
                // Two calculations are built: one hides the first term and the other hides the
                // result. Which one is shown is read back through Shown.
                g.calcs = new[] { Lanterns(g.transform, LanternCalc.HiddenMemeberEnum.FIRST), Lanterns(g.transform, LanternCalc.HiddenMemeberEnum.RESUL) };
            });
            // The shown calculation is the single active one. Single throws if none or more than
            // one is active.
            LanternCalc Shown() => game.calcs.Single(c => c.gameObject.activeSelf);
            // Works out the hidden member from the visible ones. With a hidden first term, result
            // minus second, for example 45 - 15 = 30. Otherwise first plus second, for example 30
            // + 15 = 45.
            int Hidden(LanternCalc c) => c.HiddenMember == LanternCalc.HiddenMemeberEnum.FIRST
                ? Number(c.resultTerm) - Number(c.secondTerm) : Number(c.firstTerm) + Number(c.secondTerm);
            // Takes the first lantern of the shown calculation whose number does or does not equal
            // the hidden member.
            Lantern Pick(bool right) => Shown().options.First(l => (Number(l.number) == Hidden(Shown())) == right);

            Player.Run(0.04f);
            LanternCalc first = Shown();
            Player.Click(Pick(false).gameObject);
            Player.Click(Pick(false).gameObject);
            Assert.Equal(1, Played("bad"));

            Lantern lit = Pick(true);
            Player.Click(lit.gameObject);
            Player.Run(0.6f);
            // After 0.6 s the chosen lantern's grayscale amount must be 0, while the other
            // lanterns of that calculation are fully transparent.
            Assert.Equal(0f, lit.effect._EffectAmount);
            Assert.All(first.options.Where(l => l != lit), l => Assert.Equal(0f, l.sRenderer.color.a));
            // After 3.2 s more another calculation is shown. Every lantern of the first one must
            // be opaque, fully gray and back at y = 0.
            Player.Run(3.2f);
            Assert.NotEqual(first, Shown());
            Assert.All(first.options, l => Assert.True(l.sRenderer.color.a == 1f && l.effect._EffectAmount == 1f && l.transform.position.y == 0f));

            Player.Click(Pick(true).gameObject);
            Player.Run(3f);
            AssertOutro(50);
        }

        static LanternCalc Lanterns(Transform parent, LanternCalc.HiddenMemeberEnum hidden)
        {
            GameObject go = Scenes.Make("calc" + hidden, parent);
            // Built inactive, so a calculation becomes visible only when the game activates it,
            // and Shown relies on that.
            go.SetActive(false);
            LanternCalc calc = go.AddComponent<LanternCalc>();
            calc.HiddenMember = hidden;
            calc.firstTerm = Scenes.NumberDisplay("first", 2, go.transform);
            calc.secondTerm = Scenes.NumberDisplay("second", 2, go.transform);
            calc.resultTerm = Scenes.NumberDisplay("result", 2, go.transform);
            // Three lanterns at x = -3, 0 and 3, each with its own grayscale effect, number and
            // resetter.
            calc.options = Enumerable.Range(0, 3).Select(i =>
            {
                Lantern lantern = Scenes.Sprite("lantern" + i, go.transform, i * 3f - 3f).AddComponent<Lantern>();
                lantern.sRenderer = lantern.GetComponent<SpriteRenderer>();
                lantern.effect = lantern.gameObject.AddComponent<_2dxFX_GrayScale>();
                lantern.number = Scenes.NumberDisplay("number", 2, lantern.transform);
                lantern.reseter = lantern.gameObject.AddComponent<ObjectResetter>();
                return lantern;
            }).ToArray();
            return calc;
        }

        [Fact]
        public void SentenceKidsWordFillsTheGapOfItsSentence()
        {
            // Words are named sentence plus suffix. The word that fits sentence "a" is "a_1", and
            // the word for "b" is "b_1".
            string[] words = { "a_1", "a_2", "a_3", "b_1", "b_2", "b_3" };
            SentenceKidGame game = Build<SentenceKidGame>("game", g =>
            {
                Sounds(g);
                g.toAsk = 2;
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.sentence = Scenes.Sequence("sentence", g.transform, "a", "b");
                foreach (GameObject s in g.sentence.children)
                    Scenes.Sequence("gap", s.transform, words).transform.position = new Vector3(0f, 2f);
                g.answerBox = Enumerable.Range(0, 3).Select(i => Scenes.Sequence("box" + i, g.transform, words)).ToArray();
                foreach (ObjectSequence box in g.answerBox)
                {
                    // Boxes are placed at x = -3, 0 and 3 along y = -3. The test later expects
                    // them all back on y = -3.
                    box.transform.position = new Vector3(Array.IndexOf(g.answerBox, box) * 3f - 3f, -3f);
                    box.gameObject.AddComponent<ObjectResetter>();
                }
            });
            // The right box is the one showing the shown sentence's name plus "_1".
            ObjectSequence Box(bool right) => game.answerBox.First(b => (b.CurrentChild.name == game.sentence.CurrentChild.name + "_1") == right);
            ObjectSequence Gap() => game.sentence.CurrentChild.GetComponentInChildren<ObjectSequence>();

            Player.Frame();
            string first = game.sentence.CurrentChild.name;
            // The three boxes must start with three different words.
            Assert.Equal(3, game.answerBox.Select(b => b.CurrentChild.name).Distinct().Count());
            Player.Click(Box(false).gameObject);
            Player.Click(Box(false).gameObject);
            Assert.Equal(1, Played("bad"));

            ObjectSequence right = Box(true);
            Player.Click(right.gameObject);
            Player.Run(0.6f);
            // After 0.6 s the gap shows the fitting word at full opacity, and the clicked box's
            // word has faded out.
            Assert.Equal(first + "_1", Gap().CurrentChild.name);
            Assert.Equal(1f, Gap().CurrentChild.GetComponent<SpriteRenderer>().color.a);
            Assert.Equal(0f, right.CurrentChild.GetComponent<SpriteRenderer>().color.a);
            // After 1.3 s more the sentence has changed, its gap is transparent again, and every
            // box is back on y = -3 and opaque.
            Player.Run(1.3f);
            Assert.NotEqual(first, game.sentence.CurrentChild.name);
            Assert.Equal(0f, Gap().CurrentChild.GetComponent<SpriteRenderer>().color.a);
            Assert.All(game.answerBox, b => Assert.True(b.transform.position.y == -3f && b.CurrentChild.GetComponent<SpriteRenderer>().color.a == 1f));

            Player.Run(0.4f);
            Player.Click(Box(true).gameObject);
            Player.Run(2f);
            AssertOutro(50);
        }

        [Fact]
        public void KidsDivisionStarsTheKidWithTheLargerQuotientForNineRounds()
        {
            KidsDivisionCalcGame game = Build<KidsDivisionCalcGame>("game", g =>
            {
                Sounds(g);
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                // Divisors 2 to 5 and quotients 1 to 9, so each first term fits two digits and
                // each divisor fits one.
                g._calcGenerator = new SimpleCalcGenerator { useAddition = false, useDivision = true, secondTermRange = new NumberRange(2, 5), resultRange = new NumberRange(1, 9) };
                g.girlCalcTerms = new[] { Scenes.NumberDisplay("girlFirst", 2, g.transform), Scenes.NumberDisplay("girlSecond", 1, g.transform) };
                g.boyCalcTerms = new[] { Scenes.NumberDisplay("boyFirst", 2, g.transform), Scenes.NumberDisplay("boySecond", 1, g.transform) };
                g.girlStars = Enumerable.Range(0, 5).Select(i => Scenes.Sprite("girlStar", g.transform).transform).ToArray();
                g.boyStars = Enumerable.Range(0, 5).Select(i => Scenes.Sprite("boyStar", g.transform).transform).ToArray();
                g.bubbles = new[] { Scenes.Sprite("girlBubble", g.transform), Scenes.Sprite("boyBubble", g.transform) };
            });
            int Quotient(ObjectSequenceNumberDisplay[] terms) => Number(terms[0]) / Number(terms[1]);
            // Bubble 0 is the girl's and bubble 1 the boy's. The right bubble is the girl's only
            // when her quotient is strictly larger, so on a tie it is the boy's.
            GameObject Bubble(bool right) => game.bubbles[(Quotient(game.girlCalcTerms) > Quotient(game.boyCalcTerms)) == right ? 0 : 1];
            // Counts the active stars over both kids.
            int Stars() => game.girlStars.Concat(game.boyStars).Count(s => s.gameObject.activeSelf);

            Player.Frame();
            Assert.Equal(0, Stars());
            Player.Click(Bubble(false));
            Player.Click(Bubble(false));
            Assert.Equal(1, Played("bad"));
            // The right bubble is clicked twice each round, yet only one star may be added per
            // round. After nine rounds, nine stars are active.
            for (int round = 1; round <= 9; round++)
            {
                Player.Click(Bubble(true));
                Player.Click(Bubble(true));
                Assert.Equal(round, Stars());
                Player.Run(1.8f);
            }
            // Nine rounds, preceded by one counted mistake, end in the Outro with 75.
            AssertOutro(75);
        }

        [Fact]
        public void PlayingCardsTakeTheTypedDigitOfTheSumOnCheck()
        {
            PlayingCardsCalcGame game = Build<PlayingCardsCalcGame>("game", g =>
            {
                Sounds(g);
                g.toAsk = 2;
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                // All ranges are 0 to 9, so the sum is a single digit that one key press can type.
                g.calcGenerator = new SimpleCalcGenerator { firstTermRange = new NumberRange(0, 9), secondTermRange = new NumberRange(0, 9), resultRange = new NumberRange(0, 9) };
                g.firstTerm = Scenes.NumberDisplay("first", 1, g.transform);
                g.secondTerm = Scenes.NumberDisplay("second", 1, g.transform);
                g.resultTerm = Scenes.NumberDisplay("result", 1, g.transform);
                g.blinker = Scenes.Sprite("blinker", g.transform).AddComponent<Blinker>();
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.keyboard = Keyboard(g.transform, "CLEAR");
            });
            string Sum() => (Number(game.firstTerm) + Number(game.secondTerm)).ToString();
            // A hidden result display counts as nothing typed.
            string Typed() => game.resultTerm.gameObject.activeSelf ? Scenes.ShownNumber(game.resultTerm) : "";

            Player.Frame();
            // (sum + 1) % 10 is always a wrong digit. For example, sum 9 gives "0".
            string wrong = ((int.Parse(Sum()) + 1) % 10).ToString();
            for (int i = 0; i < 2; i++)
            {
                Type(game.keyboard, wrong);
                Assert.Equal(wrong, Typed());
                Player.Click(game.checkButton);
            }
            Assert.Equal(1, Played("bad"));
            // After a wrong check the typed digit stays shown; only CLEAR empties it and turns the
            // blinker on.
            Assert.Equal(wrong, Typed());
            Type(game.keyboard, "CLEAR");
            Assert.Equal("", Typed());
            Assert.True(game.blinker.blink);

            // Typing a digit must stop the blinker.
            Type(game.keyboard, Sum());
            Assert.False(game.blinker.blink);
            Player.Click(game.checkButton);
            // After 1.3 s the next sum is shown with an empty, blinking result.
            Player.Run(1.3f);
            Assert.Equal("", Typed());
            Assert.True(game.blinker.blink);
            Type(game.keyboard, Sum());
            Player.Click(game.checkButton);
            Player.Run(0.6f);
            AssertOutro(50);
        }

        [Fact]
        public void SoseticaTakesTheSelectedPartsThatMakeTheAskedFraction()
        {
            string[] keys = { "o-jumatate", "un-sfert", "doua-sferturi", "patru-patrimi" };
            // The number of parts that must be selected for each bubble key.
            Dictionary<string, int> parts = new Dictionary<string, int> { { "o-jumatate", 2 }, { "un-sfert", 1 }, { "doua-sferturi", 2 }, { "patru-patrimi", 4 } };
            SoseticaShapes game = Build<SoseticaShapes>("game", g =>
            {
                Sounds(g);
                g.toAsk = 2;
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.bubble = Scenes.Sequence("bubble", g.transform, keys);
                g.soseticaFace = Scenes.Sequence("face", g.transform, "calm", "happy", "sad");
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.shape = Scenes.Sequence("shape", g.transform, "Patrat_in4", "Dreptunghi_in4_orizontala");
                foreach (GameObject child in g.shape.children)
                {
                    Shape shape = child.AddComponent<Shape>();
                    shape.fullColor = Color.white;
                    shape.triggerColor = Color.red;
                    // Four parts laid out on a two-by-two grid at (0,0), (1,0), (0,1) and (1,1).
                    shape.clickableParts = Enumerable.Range(0, 4).Select(i => Scenes.Sprite("part" + i, child.transform, i % 2, i / 2)).ToArray();
                    // Every key is accepted on every shape, so any key drawn with any shape is a
                    // valid question.
                    shape.questionDefintions = keys.Select(k => new QuestionDefinition { question = k, accepted = true }).ToList();
                }
            });
            Shape Current() => game.shape.CurrentChild.GetComponent<Shape>();
            // Clicks only the parts whose red state differs from the wanted one, so that exactly
            // the first count parts end up red. This assumes a click toggles a part between red
            // and not red.
            void Select(int count)
            {
                for (int i = 0; i < 4; i++)
                    if ((i < count) != (Current().clickableParts[i].GetComponent<SpriteRenderer>().color.Equals(Color.red)))
                        Player.Click(Current().clickableParts[i]);
            }
            int Asked() => parts[game.bubble.CurrentChild.name];

            Player.Frame();
            string firstShape = game.shape.CurrentChild.name, firstKey = game.bubble.CurrentChild.name;
            // Three parts match no key, since the counts are 1, 2 and 4, so checking must show the
            // sad face.
            Select(3);
            Player.Click(game.checkButton);
            Assert.Equal("sad", game.soseticaFace.CurrentChild.name);
            Player.Click(game.checkButton);
            Assert.Equal(1, Played("bad"));

            Select(Asked());
            Assert.Equal(Asked(), Current().clickableParts.Count(p => p.GetComponent<SpriteRenderer>().color.Equals(Color.red)));
            Player.Click(game.checkButton);
            Assert.Equal("happy", game.soseticaFace.CurrentChild.name);
            // After 1.3 s the face is calm again, and the shape and key have changed for the next
            // question.
            Player.Run(1.3f);
            Assert.Equal("calm", game.soseticaFace.CurrentChild.name);
            Assert.NotEqual(firstShape, game.shape.CurrentChild.name);
            Assert.NotEqual(firstKey, game.bubble.CurrentChild.name);

            Player.Run(0.5f);
            Select(Asked());
            Player.Click(game.checkButton);
            Player.Run(0.6f);
            AssertOutro(50);
        }

        [Fact]
        public void MushroomJumperLandsOnEveryMushroomOfTheTargetNumber()
        {
            MushroomJumperGame game = Build<MushroomJumperGame>("game", g =>
            {
                Sounds(g);
                g.toAsk = 2;
                // Subtraction with first terms 0 to 19, second terms 0 to 9 and results 0 to 9, so
                // every target fits the kid's one-digit display.
                g.calcGen = new SimpleCalcGenerator { useAddition = false, useSubstraction = true, canHaveTrecere = true, firstTermRange = new NumberRange(0, 19), secondTermRange = new NumberRange(0, 9), resultRange = new NumberRange(0, 9) };
                // Six mushrooms at x = -4 to 6, between the kid at x = -7 and the end point at x =
                // 9.
                g.allShrooms = Enumerable.Range(0, 6).Select(i => Mushroom(g.transform, i * 2f - 4f)).ToArray();
                g.character = Scenes.Make("kid", g.transform, -7f).AddComponent<MushroomJumperChar>();
                g.character.bula = Scenes.Sprite("bubble", g.character.transform);
                g.character.nrDisplay = Scenes.NumberDisplay("target", 1, g.character.bula.transform);
                g.character.character = Scenes.Sequence("pose", g.character.transform, "idle", "sad", "jump");
                g.character.resetter = g.character.gameObject.AddComponent<ObjectResetter>();
                g.FinalJumpPosition = Scenes.Make("end", g.transform, 9f).transform;
            });
            MushroomJumperChar kid = game.character;
            // Mushrooms whose difference does or does not equal the kid's target number.
            Mushroom[] Matching(bool right) => game.allShrooms.Where(m => (Number(m.firstTerm) - Number(m.secondTerm) == Number(kid.nrDisplay)) == right).ToArray();

            Player.Frame();
            Mushroom[] good = Matching(true);
            // Two or three mushrooms are expected to carry the target difference.
            Assert.InRange(good.Length, 2, 3);
            Player.Click(Matching(false)[0].gameObject);
            Player.Click(Matching(false)[0].gameObject);
            // A wrong mushroom makes the kid show the sad pose.
            Assert.Equal("sad", kid.character.CurrentChild.name);
            foreach (Mushroom m in good)
            {
                Player.Click(m.gameObject);
                // A selected mushroom turns to 0.7 opacity.
                Assert.Equal(0.7f, m.shroom.CurrentChild.GetComponent<SpriteRenderer>().color.a);
            }
            // Steps frames until the kid reaches the end point. The 1000-frame cap makes a stuck
            // jump fail the asserts below rather than loop forever.
            for (int f = 0; f < 1000 && kid.transform.position.x < 9f; f++)
                Player.Frame();
            // Each selected mushroom must be landed on, with its calculation hidden.
            Assert.All(good, m => Assert.True(m.shroom.CurrentChild.name == "landed" && !m.calcHolder.activeSelf));
            Assert.Equal(1, Played("bad"));

            Player.Run(0.8f);
            // After 0.8 s the kid is back at (-7, 0), idle and showing its bubble. Every mushroom
            // is whole, opaque and showing its calculation.
            Assert.Equal(new Vector3(-7f, 0f), kid.transform.position);
            Assert.True(kid.bula.activeSelf && kid.character.CurrentChild.name == "idle");
            Assert.All(game.allShrooms, m => Assert.True(m.shroom.CurrentChild.name == "whole" && m.calcHolder.activeSelf && m.shroom.CurrentChild.GetComponent<SpriteRenderer>().color.a == 1f));
            foreach (Mushroom m in Matching(true))
                Player.Click(m.gameObject);
            // The second set of matching mushrooms is clicked, and 12 s covers the whole jump run
            // up to the Outro, which expects 75.
            Player.Run(12f);
            AssertOutro(75);
        }

        static Mushroom Mushroom(Transform parent, float x)
        {
            Mushroom mushroom = Scenes.Make("mushroom", parent, x).AddComponent<Mushroom>();
            mushroom.shroom = Scenes.Sequence("shroom", mushroom.transform, "whole", "landed");
            // Both terms are placed under one holder, so hiding the holder hides the whole
            // calculation.
            mushroom.calcHolder = Scenes.Make("calc", mushroom.transform);
            mushroom.firstTerm = Scenes.NumberDisplay("first", 2, mushroom.calcHolder.transform);
            mushroom.secondTerm = Scenes.NumberDisplay("second", 1, mushroom.calcHolder.transform);
            mushroom.JumpTarget = Scenes.Make("top", mushroom.transform, x, 1f).transform;
            return mushroom;
        }

        static void Sounds(Component game)
        {
            // GetField finds only public instance fields and returns null when there is none, so a
            // game without these fields throws here.
            game.GetType().GetField("goodFXClip").SetValue(game, Clip("good"));
            game.GetType().GetField("badFXClip").SetValue(game, Clip("bad"));
        }
    }
}

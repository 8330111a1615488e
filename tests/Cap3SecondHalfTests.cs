/*
 * Drives the last six chapter-3 games through scripted play. Each fact builds a game, advances
 * frames and seconds, clicks or types, and checks which clips played and what is shown. The three
 * sum games share a scene built by SumScene and are answered with TypeSum. Both helpers take the
 * game as dynamic, so one helper serves each game type whose fields carry the same names. The
 * other helpers read the current question off the scene to find the right button.
 */
using System.Linq;
using Clasa2.Example;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using Games.Cap3.Game7;
using Games.Cap3.Game8;
using Games.Cap3.Game9;
using Games.Cap3.Game10;
using Games.Cap3.Game11;
using Games.Cap3.Game12;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

using static Clasa2.Tests.SceneHelpers;

namespace Clasa2.Tests
{
    public class Cap3SecondHalfTests
    {
        public Cap3SecondHalfTests()
        {
            // xUnit creates a new instance for each fact, so this reset runs before every fact.
            Player.Reset();
        }

        [Fact]
        public void NutProblemsTakeTheMissingTermFromTheButtonsProblemByProblem()
        {
            NutProblemaGame game = SceneHelpers.Build<NutProblemaGame>("Cap3_Game7", g =>
            {
                g.toAskPerLevel = 1;
                Clips(out g.goodFXClip, out g.badFXClip);
                g.probleme = new[] { Problem(), Problem() };
                // Three four-slot answer displays sit at x 0, 3 and 6, at y -4.
                g.numberButtons = Enumerable.Range(0, 3).Select(i => Display("answer" + i, 4, i * 3f, -4f)).ToArray();
                foreach (ObjectSequenceNumberDisplay button in g.numberButtons)
                    button.gameObject.AddComponent<SpriteRenderer>();
            });
            Player.Frame();

            for (int q = 0; q < 2; q++)
            {
                NutProblema problem = game.probleme[q];
                // While one problem is asked, the other is expected to be inactive.
                Assert.False(game.probleme[1 - q].gameObject.activeSelf);
                bool firstHidden = problem.questionMarks[0].activeSelf;
                // If the mark over the first term is shown, the first term is the missing one. For
                // example, a result of 58 and a second term of 23 give 35.
                int missing = Number(problem.resultTerm) - Number(firstHidden ? problem.secondTerm : problem.firstTerm);
                // Single requires exactly one button to show the missing value.
                ObjectSequenceNumberDisplay right = game.numberButtons.Single(b => Number(b) == missing);
                if (q == 0)
                {
                    GameObject wrong = game.numberButtons.First(b => b != right).gameObject;
                    Player.Click(wrong);
                    Player.Click(wrong);
                    Assert.Equal(1, Played("bad"));
                }
                // Two clicks on the right button raise the "good" count by one per problem.
                Player.Click(right.gameObject);
                Player.Click(right.gameObject);
                Assert.Equal(q + 1, Played("good"));
                // After one second the right button is expected at the hidden mark's position,
                // with both marks hidden; 2.2 more seconds start the next problem.
                Player.Run(1f);
                Assert.Equal(problem.questionMarks[firstHidden ? 0 : 1].transform.position, right.transform.position);
                Assert.DoesNotContain(problem.questionMarks, m => m.activeSelf);
                Player.Run(2.2f);
            }

            AssertOutro(50);
        }

        [Fact]
        public void SynonymsAreFoundForPicThenPocAndADoubleClickCountsOnce()
        {
            SynonymyTypeGame game = SceneHelpers.Build<SynonymyTypeGame>("Cap3_Game8", g =>
            {
                g.toAsk = 2;
                Clips(out g.goodFXClip, out g.badFXClip);
                g.blinkRenderers = new[] { Scenes.Sprite("arrow0").GetComponent<SpriteRenderer>(), Scenes.Sprite("arrow1").GetComponent<SpriteRenderer>() };
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                // Every bubble and button sequence lists the same eight words, in four pairs of
                // "_1" and "_2" synonyms.
                g.pic_ric_bubbleSequence = new[] { Words("pic"), Words("ric") };
                g.poc_roc_bubbleSequence = new[] { Words("poc"), Words("roc") };
                g.answerButtonsSequences = Enumerable.Range(0, 4).Select(i => Words("answer" + i)).ToArray();
            });
            Player.Run(0.6f);

            for (int q = 0; q < 2; q++)
            {
                Assert.All(game.answerButtonsSequences, b => Assert.True(b.CurrentChild.activeSelf));
                GameObject pic = Synonym(game, game.pic_ric_bubbleSequence[0]);
                GameObject poc = Synonym(game, game.poc_roc_bubbleSequence[0]);
                if (q == 0)
                {
                    // The wrong button is the first one showing neither synonym.
                    GameObject wrong = game.answerButtonsSequences.First(b => b.gameObject != pic && b.gameObject != poc).gameObject;
                    Player.Click(wrong);
                    Player.Click(wrong);
                    Assert.Equal(1, Played("bad"));
                }
                // Two clicks on pic followed by 0.8 seconds show the second bubble at alpha 1.
                // With poc as well, each question adds two "good", and the double click on pic
                // counts once.
                Player.Click(pic);
                Player.Click(pic);
                Player.Run(0.8f);
                Assert.Equal(1f, game.pic_ric_bubbleSequence[1].CurrentChild.GetComponent<SpriteRenderer>().color.a);
                Player.Click(poc);
                Assert.Equal(2 * q + 2, Played("good"));
                Player.Run(2f);
            }

            AssertOutro(50);
        }

        [Fact]
        public void OppositeSentencesFillTheGapWithTheRightButton()
        {
            OpositeSentences game = SceneHelpers.Build<OpositeSentences>("Cap3_Game9", g =>
            {
                g.toAsk = 2;
                Clips(out g.goodFXClip, out g.badFXClip);
                g.sentences = Scenes.Make("sentences").AddComponent<ObjectSequence>();
                for (int i = 0; i < 3; i++)
                    Variants("gap", Scenes.Make("sentence" + i, g.sentences.transform).transform).transform.position = new Vector3(2f, 3f);
                g.buttons = Enumerable.Range(0, 3).Select(i => Variants("button" + i, null)).ToArray();
            });
            Player.Frame();

            for (int q = 0; q < 2; q++)
            {
                // The gap is the current sentence's first child, and its word is expected to stay
                // hidden until it is answered.
                ObjectSequence gap = game.sentences.CurrentChild.transform.GetChild(0).GetComponent<ObjectSequence>();
                Assert.False(gap.CurrentChild.activeSelf);
                ObjectSequence right = game.buttons.Single(b => Word(b) == "right");
                if (q == 0)
                {
                    GameObject wrong = game.buttons.First(b => b != right).gameObject;
                    Player.Click(wrong);
                    Player.Click(wrong);
                    Assert.Equal(1, Played("bad"));
                }
                // The right button moves to the gap within 0.5 seconds; a second click on it is
                // not scored again, so "good" stays at q + 1.
                Player.Click(right.gameObject);
                Player.Run(0.5f);
                Assert.Equal(gap.transform.position, right.transform.position);
                Player.Click(right.gameObject);
                Assert.Equal(q + 1, Played("good"));
                Player.Run(1.3f);
            }

            AssertOutro(50);
        }

        [Fact]
        public void TruckWaitsAtTheMarkerBacksUpAfterAWrongSumAndDrivesOnAfterTheRightOne()
        {
            TruckCalcGame game = SceneHelpers.Build<TruckCalcGame>("Cap3_Game10", g =>
            {
                SumScene(g, "BACKSPACE");
                // Terms of 50 to 59 give sums of 100 to 118, which fill the three-slot result.
                g.calcGenerator = new SimpleCalcGenerator { firstTermRange = new NumberRange(50, 59), secondTermRange = new NumberRange(50, 59), resultRange = new NumberRange(100, 119) };
                g.bornaRenderer = Scenes.Make("road").AddComponent<BornaRenderer>();
                g.bornaRenderer.middleBorna = Scenes.Make("middle").transform;
                g.bornaRenderer.lastBorna = Scenes.Make("last", null, 10f).transform;
                g.bornaRenderer.firstTerm = g.firstTerm;
                g.bornaRenderer.secondTerm = g.secondTerm;
                g.maxTruckTorque = 100f;
                g.maxSpeed = -600f;
                g.truck = Player.Prefab("truck").AddComponent<Truck>();
                GameObject look = Scenes.Make("look", g.truck.transform);
                // The truck starts at x -8. Its look has a gravity-free rigidbody, a trigger
                // collider and two wheel joints.
                g.truck.transform.position = new Vector3(-8f, 0f);
                look.AddComponent<Rigidbody2D>().gravityScale = 0f;
                look.AddComponent<BoxCollider2D>().isTrigger = true;
                look.AddComponent<WheelJoint2D>();
                look.AddComponent<WheelJoint2D>();
                // firstPoint (x -4) and endPoint (x 8) start active; badPoint (x 2) and backPoint
                // (x -1) start hidden.
                Point("firstPoint", -4f);
                Point("endPoint", 8f);
                g.badPoint = Point("badPoint", 2f, false);
                g.backPoint = Point("backPoint", -1f, false);
            });
            Player.Frame();
            // A check with nothing typed, then one second, leaves the truck expected at x -5 to
            // zero decimal places, short of firstPoint.
            Player.Click(game.checkButton);
            Player.Run(1f);
            Assert.Equal(-5f, TruckX(), 0);

            // A sum one too high plays "bad" and shows badPoint. 1.5 seconds later the truck is
            // expected near x 0, with both points and the result hidden.
            TypeSum(game, 1);
            Player.Click(game.checkButton);
            Assert.Equal(1, Played("bad"));
            Assert.True(game.badPoint.activeSelf);
            Player.Run(1.5f);
            Assert.Equal(0f, TruckX(), 0);
            Assert.False(game.badPoint.activeSelf || game.backPoint.activeSelf || game.resultTerm.gameObject.activeSelf);

            // The wrong digits are erased before the right sum is typed.
            SceneHelpers.Type(game.keyboard, "BACKSPACE");
            TypeSum(game, 0);
            Player.Click(game.checkButton);
            Player.Run(2.2f);
            // The next question is expected to need carrying, e.g. 57 + 56, where 7 + 6 = 13.
            Assert.True(Number(game.firstTerm) % 10 + Number(game.secondTerm) % 10 >= 10);
            Player.Run(1f);
            Assert.Equal(-5f, TruckX(), 0);
            // A digit typed once the three slots are full adds nothing.
            TypeSum(game, 0);
            SceneHelpers.Type(game.keyboard, "1");
            Player.Click(game.checkButton);
            Player.Run(1.5f);
            AssertOutro(50);
        }

        [Fact]
        public void AccountantMouseTakesTheSumUnitsFirstAndRefusesAResultOfAHundred()
        {
            AccountantMouseCalcGame game = SceneHelpers.Build<AccountantMouseCalcGame>("Cap3_Game11", g =>
            {
                // Uses the shared scene with DELETE as the erase key, plus a click clip.
                SumScene(g, "DELETE");
                g.clickFXClip = SceneHelpers.Clip("click");
            });
            Player.Frame();

            // A sum one too high plays "bad" and clears the result.
            TypeSum(game, 1);
            Player.Click(game.checkButton);
            Assert.Equal(1, Played("bad"));
            Assert.False(game.resultTerm.gameObject.activeSelf);

            // Sums here reach at most 96, so a "5" typed next would go into a hundreds place. The
            // result must still show the sum: for 64, typing "46" and then "5" leaves 64.
            int sum = TypeSum(game, 0);
            SceneHelpers.Type(game.keyboard, "5");
            Assert.Equal(sum, Number(game.resultTerm));
            // 1.8 seconds after the right answer the result is cleared, and the next question is
            // expected to need carrying.
            Player.Click(game.checkButton);
            Player.Run(1.8f);
            Assert.False(game.resultTerm.gameObject.activeSelf);
            Assert.True(Number(game.firstTerm) % 10 + Number(game.secondTerm) % 10 >= 10);

            TypeSum(game, 0);
            Player.Click(game.checkButton);
            Player.Run(0.6f);
            AssertOutro(50);
        }

        [Fact]
        public void GrapesStopTheClicksForTheWrongSoundAndShowOnlyTheRetypedDigits()
        {
            GrapesCalcGame game = SceneHelpers.Build<GrapesCalcGame>("Cap3_Game12", g =>
            {
                SumScene(g, "DELETE");
                g.clickFXClip = SceneHelpers.Clip("click");
                // Three-digit sums: the first, with no carrying, has a tens digit of 0.
                g.calcGenerator = new SimpleCalcGenerator { firstTermRange = new NumberRange(50, 59), secondTermRange = new NumberRange(50, 59), resultRange = new NumberRange(100, 119) };
            });
            Player.Frame();

            // DELETE with nothing typed leaves the result hidden.
            SceneHelpers.Type(game.keyboard, "DELETE");
            Assert.False(game.resultTerm.gameObject.activeSelf);
            // The wrong sum leaves a tens digit other than the right sum's 0.
            TypeSum(game, 10);
            Player.Click(game.checkButton);
            // The click clip is expected not to have played for any of these presses or for the
            // check, and "bad" once.
            Assert.Equal(0, Played("click"));
            Assert.Equal(1, Played("bad"));

            // After the right sum, each active result digit is expected opaque and each inactive
            // one fully transparent.
            int sum = TypeSum(game, 0);
            Assert.Equal(sum, Number(game.resultTerm));
            Assert.All(game.resultTerm.numbers, n => Assert.Equal(n.gameObject.activeSelf ? 1f : 0f, n.CurrentChild.GetComponent<SpriteRenderer>().color.a));
            Player.Click(game.checkButton);
            Player.Run(1.8f);
            Assert.True(Number(game.firstTerm) % 10 + Number(game.secondTerm) % 10 >= 10);

            // Answers the second question so that the game reaches its outro.
            TypeSum(game, 0);
            Player.Click(game.checkButton);
            Player.Run(0.6f);
            AssertOutro(50);
        }

        // The sum games' shared scene: terms, a three-digit result, keyboard, check button, blinkers.
        static void SumScene(dynamic game, string eraseKey)
        {
            // With dynamic, each assignment is bound at run time, so a game type missing one of
            // these fields throws a RuntimeBinderException when the fact builds it.
            game.goodFXClip = SceneHelpers.Clip("good");
            game.badFXClip = SceneHelpers.Clip("bad");
            game.toAsk = 2;
            game.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
            game.calcGenerator = Calcs();
            game.firstTerm = Display("first", 2);
            game.secondTerm = Display("second", 2);
            game.resultTerm = Display("result", 3);
            game.keyboard = SceneHelpers.Keyboard(null, eraseKey);
            game.checkButton = Scenes.Sprite("check");
            // One blinker per result slot, three in all.
            game.numberBlinker = Enumerable.Range(0, 3).Select(i => Scenes.Sprite("blink" + i).AddComponent<Blinker>()).ToArray();
        }

        // Reads the sum off the screen and types it, plus extra, units first.
        static int TypeSum(dynamic game, int extra)
        {
            // For example, 34 + 27 = 61 with extra 1 gives 62, typed as "26".
            int sum = Number(game.firstTerm) + Number(game.secondTerm) + extra;
            SceneHelpers.Type(game.keyboard, new string(sum.ToString().Reverse().ToArray()));
            return sum;
        }

        static ObjectSequence Words(string name)
        {
            // The names are in synonym pairs: even index for "_1" and the next odd index for "_2".
            ObjectSequence words = Scenes.Sequence(name, null, "big_1", "large_2", "fast_1", "quick_2", "small_1", "little_2", "glad_1", "happy_2");
            foreach (GameObject word in words.children)
                word.AddComponent<WordType>();
            return words;
        }

        static GameObject Synonym(SynonymyTypeGame game, ObjectSequence bubble)
        {
            // XOR with 1 gives the pair partner: index 0 (big_1) becomes 1 (large_2), and 5
            // (little_2) becomes 4 (small_1). All button sequences share this order, so the first
            // one's names serve for every button.
            int index = System.Array.IndexOf(game.answerButtonsSequences[0].children.Select(w => w.name).ToArray(), bubble.CurrentChild.name);
            string synonym = game.answerButtonsSequences[0].children[index ^ 1].name;
            // Single requires exactly one button to show the synonym.
            return game.answerButtonsSequences.Single(b => b.CurrentChild.name == synonym).gameObject;
        }

        // A sequence of three sentences, each a sequence of its three words: the right opposite first.
        static ObjectSequence Variants(string name, Transform parent)
        {
            ObjectSequence sequence = Scenes.Make(name, parent).AddComponent<ObjectSequence>();
            for (int i = 0; i < 3; i++)
                Scenes.Sequence("sentence" + i, sequence.transform, "right", "wrong", "other");
            return sequence;
        }

        /// <summary>
        /// Takes the sentence sequence the button currently shows, then that sentence's shown word.
        /// </summary>
        static string Word(ObjectSequence button) => button.GetCurrentSavedComponent<ObjectSequence>().CurrentChild.name;

        static GameObject Point(string name, float x, bool active = true)
        {
            // Each point gets a trigger collider and starts active unless the caller asks
            // otherwise.
            GameObject point = Scenes.Make(name, null, x);
            point.AddComponent<BoxCollider2D>().isTrigger = true;
            point.SetActive(active);
            return point;
        }

        /// <summary>
        /// Single throws unless exactly one Truck exists; the position read is that of its current
        /// child, not the Truck's own.
        /// </summary>
        static float TruckX() => Object.FindObjectsOfType<Truck>().Single().CurrentChild.transform.position.x;

        static NutProblema Problem()
        {
            return SceneHelpers.Build<NutProblema>("problem", p =>
            {
                p.firstTerm = Display("first", 2, -3f);
                p.secondTerm = Display("second", 2, 0f);
                p.resultTerm = Display("result", 2, 3f);
                // The two marks sit above the first term (x -3) and the second (x 0), so either
                // term can be the hidden one.
                p.questionMarks = new[] { Scenes.Sprite("?", p.transform, -3f, 1f), Scenes.Sprite("?", p.transform, 0f, 1f) };
                p.calcGen = Calcs();
            });
        }

        static SimpleCalcGenerator Calcs()
        {
            // Terms of 11 to 48 give sums of 22 to 96, which fit two slots and stay within the
            // result range.
            return new SimpleCalcGenerator
            {
                firstTermRange = new NumberRange(11, 48),
                secondTermRange = new NumberRange(11, 48),
                resultRange = new NumberRange(20, 99)
            };
        }

        static ObjectSequenceNumberDisplay Display(string name, int slots, float x = 0f, float y = 0f)
        {
            ObjectSequenceNumberDisplay display = Scenes.NumberDisplay(name, slots);
            // Places the display at (x, y) after creating it, at the origin by default.
            display.transform.position = new Vector3(x, y);
            return display;
        }

    }
}

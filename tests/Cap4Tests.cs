/*
 * Drives each of the eight chapter 4 games from a freshly reset player, the way a pupil would play
 * them. Every fact builds the game's scene through Build, filling the game's fields with sprites,
 * sequences, number displays and effects made by the Scenes helpers. It then clicks, advances time
 * with Player.Run, and asserts on the sounds played, the shown child of sequences, colours,
 * positions and added components. Static helpers shared by several facts read numbers back off
 * displays, create sliding or pulsing DOTween components, and type answers into a math keyboard
 * units first. Every fact ends with AssertOutro.
 */
using System.Linq;
using Clasa2.Example;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using Games.Cap4.Game1;
using Games.Cap4.Game2;
using Games.Cap4.Game3;
using Games.Cap4.Game4;
using Games.Cap4.Game5;
using Games.Cap4.Game6;
using Games.Cap4.Game7;
using Games.Cap4.Game8;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Clasa2.Tests.SceneHelpers;

namespace Clasa2.Tests
{
    /// <summary>
    /// The chapter 4 games, each played from Start as a pupil would, to Outro.
    /// </summary>
    public class Cap4Tests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each fact, so Player.Reset runs before
        /// every test and none of them sees another's player state.
        /// </summary>
        public Cap4Tests()
        {
            Player.Reset();
        }

        /// <summary>
        /// Builds one sentence with three question frames (UNDE, CAND, CINE) that starts fully
        /// faded, and two bubbles that each show one of the same three words. Each bubble has a
        /// mouth sequence still, glad, sad. The loop below plays two rounds, matching toAsk 2.
        /// </summary>
        [Fact]
        public void BrownieBubblesAreAnsweredByTheirFramesInTurnAndOneWrongFrameABubbleCounts()
        {
            GameObject sentences = Player.Prefab("sentences");
            GameObject sentence = Scenes.Sprite("sentence", sentences.transform);
            // _Fade starts at 1, and each round asserts it is 0 before answering. A click that
            // comes before that point is the one the test expects to be ignored.
            sentence.AddComponent<_2dxFX_NewTeleportation>()._Fade = 1f;
            // Each frame is named after its question, which is how Frame finds the frame that
            // answers a bubble.
            foreach (BrownieQuestion.Question q in new[] { BrownieQuestion.Question.UNDE, BrownieQuestion.Question.CAND, BrownieQuestion.Question.CINE })
                Scenes.Sprite(q.ToString(), sentence.transform).AddComponent<QuestionFrame>().question = q;
            BrownieQuestions game = Build<BrownieQuestions>("Cap4_Game1", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.sentencePrefab = sentences.AddComponent<ObjectSequence>();
                g.bubbleQuestions = new ObjectSequence[2];
                g.mouthSequences = new ObjectSequence[2];
                for (int b = 0; b < 2; b++)
                {
                    // Child names are BrownieQuestion enum names, parsed just below, and are also
                    // the names of the matching frames.
                    g.bubbleQuestions[b] = Scenes.Sequence("bubble" + b, g.transform, "UNDE", "CAND", "CINE");
                    // The bubble root gets its own renderer because the test reads its colour
                    // after the bubbles are answered.
                    g.bubbleQuestions[b].gameObject.AddComponent<SpriteRenderer>();
                    foreach (GameObject word in g.bubbleQuestions[b].children)
                        word.AddComponent<BrownieQuestion>().question = System.Enum.Parse<BrownieQuestion.Question>(word.name);
                    g.mouthSequences[b] = Scenes.Sequence("mouth" + b, g.transform, "still", "glad", "sad");
                }
                g.toAsk = 2;
            });

            Player.Run(0.2f);
            // Before the sentence has faded in, its frames take no clicks.
            Player.Click(Frame(game.bubbleQuestions[0].CurrentChild.name));
            // The mouth is still on "still", so the early click was judged neither right nor
            // wrong.
            Assert.Equal("still", game.mouthSequences[0].CurrentChild.name);
            // This brings the total to 1.6 s, by which time the frames are expected to take
            // clicks.
            Player.Run(1.4f);

            // Only the first wrong frame for a bubble counts.
            foreach (QuestionFrame wrong in Object.FindObjectsOfType<QuestionFrame>().Where(f => f.name != game.bubbleQuestions[0].CurrentChild.name))
                Player.Click(wrong.gameObject);
            // Both wrong frames were clicked, but only one bad sound is expected, and the first
            // mouth turns sad.
            Assert.Equal("sad", game.mouthSequences[0].CurrentChild.name);
            Assert.Equal(1, Played("bad"));
            for (int round = 0; round < 2; round++)
            {
                // Single also requires that exactly one teleportation effect exists in the scene.
                Assert.Equal(0f, Object.FindObjectsOfType<_2dxFX_NewTeleportation>().Single()._Fade);
                // The bubbles are answered in order, each one through the frame named after its
                // current word.
                foreach (ObjectSequence bubble in game.bubbleQuestions)
                    Player.Click(Frame(bubble.CurrentChild.name));
                // The last bubble is answered: the frame left over takes no clicks.
                Player.Click(Object.FindObjectsOfType<QuestionFrame>().First(f => game.bubbleQuestions.All(b => b.CurrentChild.name != f.name)).gameObject);
                // Both mouths end glad once both bubbles are answered.
                Assert.All(game.mouthSequences, m => Assert.Equal("glad", m.CurrentChild.name));
                Assert.Equal(Color.white, game.bubbleQuestions[1].GetComponent<SpriteRenderer>().color);
                // 2.7 s lets the game move on to the next sentence, or to the outro after the
                // second round.
                Player.Run(2.7f);
            }

            AssertOutro(50);
        }

        /// <summary>
        /// First throws when no frame has the name, so a missing frame fails the test instead of
        /// returning null.
        /// </summary>
        static GameObject Frame(string question) =>
            Object.FindObjectsOfType<QuestionFrame>().First(f => f.name == question).gameObject;

        /// <summary>
        /// Three toys each carry a three-digit display. The game generates additions with carrying,
        /// and the pupil picks the toy that shows the sum. Two questions are asked.
        /// </summary>
        [Fact]
        public void LoanToTensTakesTheToyWithTheSumGreysAWrongToyOnceAndSlidesTheToysOutAndIn()
        {
            LoanToTensGame game = Build<LoanToTensGame>("Cap4_Game2", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.calcGenerator = Carrying();
                g.firstTerm = Scenes.NumberDisplay("first", 2, g.transform);
                g.secondTerm = Scenes.NumberDisplay("second", 2, g.transform);
                g.resultTerm = Scenes.NumberDisplay("result", 2, g.transform);
                // The calculation and each toy get a Scale tween from zero, so the test can check
                // they have grown back to scale 1 before each question.
                g.calcTween = Slide(Scenes.Make("calc", g.transform));
                g.toys = new GameObject[3];
                for (int t = 0; t < 3; t++)
                {
                    // Toys are spaced 3 units apart along x.
                    g.toys[t] = Scenes.Sprite("toy" + t, g.transform, t * 3f);
                    Scenes.NumberDisplay("number", 3, g.toys[t].transform);
                }
                g.toysTweens = g.toys.Select(Slide).ToArray();
                g.toAsk = 2;
            });

            // After 1.5 s the toys are expected to be scaled in and to take clicks.
            Player.Run(1.5f);
            // This is the first toy whose number is not the sum. First assumes at least one such
            // toy exists.
            GameObject wrong = game.toys.First(t => Shown(t) != Sum(game.firstTerm, game.secondTerm));
            // The same wrong toy is clicked twice, and only one bad sound is expected.
            Player.Click(wrong);
            Player.Click(wrong);
            Assert.Equal(1, Played("bad"));
            // Every renderer under the wrong toy gets a grayscale component.
            Assert.All(wrong.GetComponentsInChildren<SpriteRenderer>(), s => Assert.NotNull(s.GetComponent<_2dxFX_GrayScale>()));
            // The result stays hidden after a wrong answer.
            Assert.False(game.resultTerm.gameObject.activeSelf);
            for (int question = 0; question < 2; question++)
            {
                Assert.All(game.toys, t => Assert.Equal(1f, t.transform.localScale.x));
                // The grey from the wrong click is present during the first question only. By the
                // second question no grayscale component remains.
                Assert.Equal(question == 0, Object.FindObjectsOfType<_2dxFX_GrayScale>().Any());
                int sum = Sum(game.firstTerm, game.secondTerm);
                Player.Click(game.toys.First(t => Shown(t) == sum));
                // The right click shows the sum in the result display, compared as sum.ToString().
                Assert.Equal(sum.ToString(), Scenes.ShownNumber(game.resultTerm));
                // 3.5 s covers sliding the toys out and back in before the next question.
                Player.Run(3.5f);
            }

            AssertOutro(50);
        }

        /// <summary>
        /// Starts the object at scale zero and adds a Scale tween toward Vector3.one. autoKill
        /// false keeps the tween after it completes, so the same component can be played again for
        /// later slides.
        /// </summary>
        static DOTweenAnimation Slide(GameObject go)
        {
            go.transform.localScale = Vector3.zero;
            DOTweenAnimation slide = go.AddComponent<DOTweenAnimation>();
            slide.animationType = DOTweenAnimation.AnimationType.Scale;
            slide.endValueV3 = Vector3.one;
            slide.autoKill = false;
            return slide;
        }

        /// <summary>
        /// Parses the shown text of both displays, so "37" and "45" give 82. int.Parse throws if
        /// either display shows nothing.
        /// </summary>
        static int Sum(ObjectSequenceNumberDisplay first, ObjectSequenceNumberDisplay second) =>
            int.Parse(Scenes.ShownNumber(first)) + int.Parse(Scenes.ShownNumber(second));

        /// <summary>
        /// Reads the first number display found under the toy, which is the "number" display added
        /// when the scene is built.
        /// </summary>
        static int Shown(GameObject toy) => int.Parse(Scenes.ShownNumber(toy.GetComponentInChildren<ObjectSequenceNumberDisplay>()));

        /// <summary>
        /// Two question bulbs, î and â, answer a row of bulbs made from bulbPrefab that hide
        /// letters. Level 1 is expected to show one broken bulb and level 2 two.
        /// </summary>
        [Fact]
        public void BulbsLightTheHiddenLettersInTurnAndPlayALevel2WordAfterLevel1()
        {
            BulbsWordGame game = Build<BulbsWordGame>("Cap4_Game3", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.bulbPrefab = Bulb(Player.Prefab("bulb"));
                g.questionBulbs = new[] { Bulb(Scenes.Make("î", g.transform)), Bulb(Scenes.Make("â", g.transform)) };
                foreach (GameObject q in g.questionBulbs)
                {
                    // Points each question bulb's letter sequence at its own name's index in
                    // Letters: "î" gives 11 and "â" gives 2.
                    Letter(q.transform).setCurrentChildIndex(Letters.IndexOf(q.name));
                    // Child 0 is the anim sequence, and index 2 is lit1, so both question bulbs
                    // start lit.
                    q.transform.GetChild(0).GetComponent<ObjectSequence>().setCurrentChildIndex(2);
                }
                g.X_MIN = -5;
                g.X_MAX = 5;
                g.toAsk_level1 = 1;
                g.toAsk_level2 = 1;
            });

            // After 1.5 s level 1 shows a single broken bulb.
            Player.Run(1.5f);
            Assert.Single(Broken());
            // This is the question bulb whose letter is not the one hidden in the broken bulb.
            GameObject wrong = game.questionBulbs.First(q => q.name != Letter(Broken()[0].transform.parent).CurrentChild.name);
            Player.Click(wrong);
            Player.Click(wrong);
            Assert.Equal(1, Played("bad"));
            // The wrong question bulb's anim sequence goes to dark.
            Assert.Equal("dark", wrong.transform.GetChild(0).GetComponent<ObjectSequence>().CurrentChild.name);
            // Level 1 hides one letter and level 2 two. Each broken bulb is answered leftmost
            // first, and it stops being broken once answered.
            foreach (int letters in new[] { 1, 2 })
            {
                Assert.Equal(letters, Broken().Length);
                for (int l = 0; l < letters; l++)
                {
                    // The pupil knows the word: the letter hidden in the leftmost broken bulb.
                    ObjectSequence bulb = Broken()[0];
                    GameObject letter = Letter(bulb.transform.parent).CurrentChild;
                    Player.Click(game.questionBulbs.First(q => q.name == letter.name));
                    // The found letter turns fully white, and its bulb shows lit1 or lit2.
                    Assert.Equal(Color.white, letter.GetComponent<SpriteRenderer>().color);
                    Assert.StartsWith("lit", bulb.CurrentChild.name);
                    // 0.7 s passes between letters and 2.5 s between levels.
                    Player.Run(0.7f);
                }
                Player.Run(2.5f);
            }

            AssertOutro(50);
        }

        /// <summary>
        /// These are the child names of every bulb's letter sequence, in this order, so a
        /// character's index here is its child index.
        /// </summary>
        const string Letters = "aăâbcdefghiîjklmnopqrsștțuvwxyz";

        /// <summary>
        /// Gives a bulb two children. Child 0 is an anim sequence tagged "bulb" with the states
        /// dark, broken, lit1 and lit2, each with a paused yoyo pulse to 1.1 that loops forever
        /// (loops -1). Child 1 is a letters sequence with one child per character of Letters.
        /// Letter and the GetChild(0) lookups depend on this order.
        /// </summary>
        static GameObject Bulb(GameObject bulb)
        {
            ObjectSequence states = Scenes.Sequence("anim", bulb.transform, "dark", "broken", "lit1", "lit2");
            states.tag = "bulb";
            foreach (GameObject state in states.children)
            {
                DOTweenAnimation pulse = state.AddComponent<DOTweenAnimation>();
                pulse.animationType = DOTweenAnimation.AnimationType.Scale;
                pulse.endValueV3 = new Vector3(1.1f, 1.1f, 1f);
                pulse.loops = -1;
                pulse.loopType = LoopType.Yoyo;
                pulse.autoPlay = false;
            }
            Scenes.Sequence("letters", bulb.transform, Letters.Select(c => c.ToString()).ToArray());
            return bulb;
        }

        static ObjectSequence Letter(Transform bulb) => bulb.GetChild(1).GetComponent<ObjectSequence>();

        /// <summary>The row's broken bulbs, left to right.</summary>
        static ObjectSequence[] Broken() => Object.FindObjectsOfType<ObjectSequence>()
            .Where(s => s.name == "anim" && s.CurrentChild.name == "broken").OrderBy(s => s.transform.position.x).ToArray();

        /// <summary>
        /// Additions with carrying are typed units first on a keyboard. A wrong answer clears the
        /// result and a third digit is refused. After the right answer the next sum appears, and
        /// the first box blinks again.
        /// </summary>
        [Fact]
        public void SantaTakesTheTypedSumUnitsFirstRefusesAHundredsDigitAndFadesToTheNextSum()
        {
            SantaCalcGame game = Build<SantaCalcGame>("Cap4_Game4", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.clickFXClip = Clip("click");
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.calcGenerator = Carrying();
                // CalcScene supplies the displays, the blinkers, the keyboard and the check
                // button.
                CalcScene(g.transform, out g.firstTerm, out g.secondTerm, out g.resultTerm, out g.numberBlinker, out g.keyboard, out g.checkButton);
                g.toAsk = 2;
            });

            Player.Run(0.1f);
            int sum = Sum(game.firstTerm, game.secondTerm);
            // sum - 1 is never right. After check the result display is expected to read an empty
            // string.
            Answer(game.keyboard, game.checkButton, sum - 1);
            Assert.Equal("", Scenes.ShownNumber(game.resultTerm));
            Assert.Equal(1, Played("bad"));
            // A third digit would make a hundred: it is refused.
            Type(game.keyboard, Units(sum) + "1");
            Assert.Equal(sum.ToString(), Scenes.ShownNumber(game.resultTerm));
            Player.Click(game.checkButton);
            // 2 s covers the change to the next sum.
            Player.Run(2f);

            Assert.Equal("", Scenes.ShownNumber(game.resultTerm));
            // The first box under the result blinks again for the new sum.
            Assert.True(game.numberBlinker[0].blink);
            Answer(game.keyboard, game.checkButton, Sum(game.firstTerm, game.secondTerm));
            Player.Run(0.7f);
            AssertOutro(50);
        }

        /// <summary>
        /// Two sentences, of types SFAT and URARE, are each matched to one of three symbol frames
        /// (SALUT, SFAT, URARE). A wrong frame turns grey, and the frames slide down and back up
        /// between sentences.
        /// </summary>
        [Fact]
        public void ExclamationTakesTheFrameOfTheSentencesTypeGreysAWrongOneAndSlidesTheFramesBackForTheNext()
        {
            ExclamationSymbolGame game = Build<ExclamationSymbolGame>("Cap4_Game5", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.spofFX = Scenes.Effect<ParticleSystemCleaner>("spof");
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars", 1f);
                g.brownie = Scenes.Sequence("brownie", g.transform, "brownie0", "brownie1");
                g.bubbleSentence = Scenes.Sequence("sentences", g.transform, "SFAT", "URARE");
                foreach (GameObject sentence in g.bubbleSentence.children)
                {
                    sentence.AddComponent<SymbolType>().symbolType = System.Enum.Parse<SymbolType.Type>(sentence.name);
                    // Each sentence starts fully faded. The current one is expected at _Fade 0
                    // while it is asked.
                    sentence.AddComponent<_2dxFX_NewTeleportation>()._Fade = 1f;
                }
                g.symbolFrames = new[] { "SALUT", "SFAT", "URARE" }.Select((type, i) =>
                {
                    // Frames are placed at y -6. SCREEN_Y -3 is the height at which the test
                    // expects them while they can be answered.
                    SymbolFrame frame = Scenes.Sprite(type, g.transform, i * 3f, -6f).AddComponent<SymbolFrame>();
                    frame.symbolType = System.Enum.Parse<SymbolType.Type>(type);
                    frame.SCREEN_Y = -3f;
                    // Every frame has a label child and a symbol child. A clone of a symbol is
                    // what the test later finds at the origin.
                    Scenes.Sprite("label", frame.transform);
                    Scenes.Sprite("symbol", frame.transform);
                    return frame;
                }).ToArray();
                g.toAsk = 2;
            });

            // The frames take no clicks while they slide in.
            Player.Click(game.symbolFrames[0].gameObject);
            // 1 s lets the frames reach y -3.
            Player.Run(1f);
            // This is the first frame not named after the shown sentence.
            SymbolFrame wrong = game.symbolFrames.First(f => f.name != game.bubbleSentence.CurrentChild.name);
            Player.Click(wrong.gameObject);
            Assert.Equal(1, Played("bad"));
            // The wrong frame is greyed through a _2dxFX_AL_GrayScale component on every renderer
            // under it.
            Assert.All(wrong.GetComponentsInChildren<SpriteRenderer>(), s => Assert.NotNull(s.GetComponent<_2dxFX_AL_GrayScale>()));
            for (int sentence = 0; sentence < 2; sentence++)
            {
                // The frames sit at y -3, compared to three decimal places, at the start of each
                // sentence.
                Assert.All(game.symbolFrames, f => Assert.Equal(-3f, f.transform.position.y, 3));
                Assert.Equal(0f, game.bubbleSentence.GetCurrentSavedComponent<_2dxFX_NewTeleportation>()._Fade);
                // Grey remains only during the first sentence.
                Assert.Equal(sentence == 0, Object.FindObjectsOfType<_2dxFX_AL_GrayScale>().Any());
                Player.Click(game.symbolFrames.First(f => f.name == game.bubbleSentence.CurrentChild.name).gameObject);
                Player.Run(0.6f);
                // 0.6 s after the right click, exactly one untagged object named symbol(Clone)
                // sits at the origin. Single fails if there is none or more than one.
                Assert.Equal(Vector3.zero, GameObject.FindGameObjectsWithTag("Untagged").Single(o => o.name == "symbol(Clone)").transform.position);
                // By then the frames are back at y -6.
                Assert.All(game.symbolFrames, f => Assert.Equal(-6f, f.transform.position.y, 3));
                // 2.5 s brings the next sentence, or the outro.
                Player.Run(2.5f);
            }

            AssertOutro(50);
        }

        /// <summary>
        /// A correct sum swings the bell's walls into the ball and rings the bell. After 3 s more
        /// the ball is back at its start and the bell is upright, ready for the second sum.
        /// </summary>
        [Fact]
        public void HandbellRingsWhenTheRightSumSwingsItsWallsIntoTheBallAndResetsTheBallForTheNextSum()
        {
            HandbellCalcGame game = Build<HandbellCalcGame>("Cap4_Game6", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.clickFXClip = Clip("click");
                g.bellFXClip = Clip("bell");
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.calcGenerator = Carrying();
                CalcScene(g.transform, out g.firstTerm, out g.secondTerm, out g.resultTerm, out g.numberBlinker, out g.keyboard, out g.checkButton);
                g.bell = Scenes.Sprite("bell", g.transform, -2.27f).transform;
                foreach (float x in new[] { -2.87f, -1.67f })
                {
                    // The two walls are tagged "wall" and have thin 0.2 by 1 box colliders, at the
                    // x values -2.87 and -1.67 given to Scenes.Make.
                    GameObject wall = Scenes.Make("wall", g.bell, x, -2.16f);
                    wall.tag = "wall";
                    wall.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 1f);
                }
                g.ball = Scenes.Sprite("ball", g.transform, -2.27f, -2.16f).transform;
                g.ball.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
                // gravityScale 0 stops physics from pulling the ball down, so it only moves when
                // something acts on it.
                g.ball.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
                g.toAsk = 2;
            });

            Player.Run(0.1f);
            int sum = Sum(game.firstTerm, game.secondTerm);
            // The same wrong answer is given twice, and only one bad sound is expected.
            Answer(game.keyboard, game.checkButton, sum + 1);
            Answer(game.keyboard, game.checkButton, sum + 1);
            Assert.Equal(1, Played("bad"));
            // A digit past the result's three slots adds nothing.
            Type(game.keyboard, Units(sum) + "05");
            Player.Click(game.checkButton);
            Player.Run(1.5f);
            Assert.Equal(1, Played("bell"));
            // The ball has been knocked off its starting x.
            Assert.NotEqual(-2.27f, game.ball.position.x);
            Player.Run(3f);

            // 3 s later the ball is back at (-2.27, -2.16), and the bell's z angle is 0 to two
            // decimal places.
            Assert.Equal(new Vector3(-2.27f, -2.16f), game.ball.position);
            Assert.Equal(0f, game.bell.eulerAngles.z, 2);
            Answer(game.keyboard, game.checkButton, Sum(game.firstTerm, game.secondTerm));
            // 3.1 s leads to the outro after the second answer.
            Player.Run(3.1f);
            AssertOutro(50);
        }

        /// <summary>
        /// Additions with canHaveTrecere and mustHaveTrecere both set, a first term in the range 10
        /// to 80 and a result in the range 20 to 99.
        /// </summary>
        static SimpleCalcGenerator Carrying() => new SimpleCalcGenerator
        {
            canHaveTrecere = true, mustHaveTrecere = true, firstTermRange = new NumberRange(10, 80), resultRange = new NumberRange(20, 99)
        };

        /// <summary>The sum's displays, a blinking box under each of the result's slots, the keyboard and the check button.</summary>
        static void CalcScene(Transform root, out ObjectSequenceNumberDisplay first, out ObjectSequenceNumberDisplay second,
            out ObjectSequenceNumberDisplay result, out Blinker[] blinkers, out MathKeyboard keyboard, out GameObject check)
        {
            // The terms use two-digit displays and the result a three-digit one. One blinker is
            // made per result slot, each driving its own sprite renderer.
            first = Scenes.NumberDisplay("first", 2, root);
            second = Scenes.NumberDisplay("second", 2, root);
            result = Scenes.NumberDisplay("result", 3, root);
            blinkers = new Blinker[3];
            for (int i = 0; i < 3; i++)
            {
                blinkers[i] = Scenes.Sprite("box" + i, root).AddComponent<Blinker>();
                blinkers[i].blinkerRenderer = blinkers[i].GetComponent<SpriteRenderer>();
            }
            keyboard = Keyboard(root, "DELETE");
            check = Scenes.Sprite("check", root);
        }

        /// <summary>
        /// Reverses the decimal digits: 82 gives "28" and 105 gives "501". Answers are typed in
        /// this order.
        /// </summary>
        static string Units(int value) => new string(value.ToString().Reverse().ToArray());

        /// <summary>Types the value units first, as the result fills, and checks it.</summary>
        static void Answer(MathKeyboard keyboard, GameObject check, int value)
        {
            Type(keyboard, Units(value));
            Player.Click(check);
        }

        /// <summary>
        /// Four sentence types are each matched to the frame named the same, and every sentence is
        /// asked once, so there are four questions. A wrong frame is greyed for the first question
        /// only.
        /// </summary>
        [Fact]
        public void WordLackRevealsEachSentencesWordOnItsFrameAndGreysAWrongFrameOnce()
        {
            // These names are used as frame names, sentence names and WordLackType.WordType enum
            // names.
            string[] types = { "DINTR_O", "DINTR_UN", "INTR_O", "INTR_UN" };
            SentenceWordLack game = Build<SentenceWordLack>("Cap4_Game7", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.frames = types.Select((type, i) =>
                {
                    GameObject frame = Scenes.Sprite(type, g.transform, i * 3f);
                    // The test reads this component's Intensity to see whether a frame is greyed.
                    frame.AddComponent<EDUGrayscale>();
                    Words(frame.transform);
                    return frame.AddComponent<WordLackFrame>();
                }).ToArray();
                g.sentence = Scenes.Make("sentences", g.transform).AddComponent<ObjectSequence>();
                foreach (string type in types)
                {
                    // A sentence's blank line is the first renderer of its words, and stays shown.
                    GameObject sentence = Scenes.Sprite(type, g.sentence.transform);
                    Words(sentence.transform).gameObject.AddComponent<SpriteRenderer>();
                    sentence.AddComponent<WordLackType>();
                }
                // This runs after all the sentences exist. The true argument also includes
                // inactive children, so sentences not yet shown get their wordType too.
                foreach (WordLackType t in g.GetComponentsInChildren<WordLackType>(true))
                    t.wordType = System.Enum.Parse<WordLackType.WordType>(t.name);
            });

            Player.Run(0.1f);
            for (int asked = 0; asked < 4; asked++)
            {
                GameObject shown = game.sentence.CurrentChild;
                // The word currently shown in the asked sentence, which is expected to start fully
                // transparent.
                SpriteRenderer word = shown.GetComponentInChildren<ObjectSequence>().CurrentChild.GetComponent<SpriteRenderer>();
                Assert.Equal(0f, word.color.a);
                Assert.All(game.frames, f => Assert.Equal(0f, f.GetComponent<EDUGrayscale>().Intensity));
                WordLackFrame wrong = game.frames.First(f => f.name != shown.name);
                // Only on the first question is a wrong frame clicked, twice.
                for (int click = 0; click < 2 && asked == 0; click++)
                    Player.Click(wrong.gameObject);
                Player.Click(game.frames.First(f => f.name == shown.name).gameObject);
                // The wrong frame is at intensity 1 right after the first question's wrong clicks,
                // and at 0 on later questions.
                Assert.Equal(asked == 0 ? 1f : 0f, wrong.GetComponent<EDUGrayscale>().Intensity);
                // One bad sound is expected in total across all four questions.
                Assert.Equal(1, Played("bad"));
                Player.Run(0.4f);
                // 0.4 s after the right click the word is fully opaque.
                Assert.Equal(1f, word.color.a);
                Player.Run(0.4f);
            }

            AssertOutro(75);
        }

        /// <summary>
        /// Every frame and every sentence gets the same four word children, in the same order.
        /// </summary>
        static ObjectSequence Words(Transform parent) => Scenes.Sequence("words", parent, "dintr-o", "dintr-un", "într-o", "într-un");

        /// <summary>
        /// Two texts of two slots each are paired with two pictures, and three buttons show ".",
        /// "?" and "!". Each slot's sign appears when the matching button is pressed.
        /// </summary>
        [Fact]
        public void PunctuationShowsEachSlotsSignWhenItsButtonIsPressedAndTheTextsPictureGoesWithIt()
        {
            TextPunctuationMarks game = Build<TextPunctuationMarks>("Cap4_Game8", g =>
            {
                Clips(out g.goodFXClip, out g.badFXClip);
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.imageSequence = Scenes.Sequence("pictures", g.transform, "picture0", "picture1");
                g.txtSequence = Scenes.Sequence("texts", g.transform, "text0", "text1");
                // Slots in text0 hold signs 0 and 1 (". " and "?"), and slots in text1 hold signs
                // 2 and 1 ("!" and "?"). Each slot sequence also gets its own renderer.
                foreach (GameObject text in g.txtSequence.children)
                    for (int slot = 0; slot < 2; slot++)
                        Signs("slot" + slot, text.transform, text.name == "text0" ? slot : 2 - slot).gameObject.AddComponent<SpriteRenderer>();
                // The three buttons show signs 0, 1 and 2, that is ".", "?" and "!".
                g.markButtons = new[] { Signs("point", g.transform, 0), Signs("question", g.transform, 1), Signs("exclamation", g.transform, 2) };
                g.toAsk = 2;
            });

            Player.Run(0.1f);
            for (int text = 0; text < 2; text++)
            {
                // The picture index follows the text index.
                Assert.Equal(game.txtSequence.CurrentChildIndex, game.imageSequence.CurrentChildIndex);
                foreach (Transform slot in game.txtSequence.CurrentChild.transform)
                {
                    Player.Run(0.2f);
                    // Each slot's renderer is partly transparent while it waits for its sign.
                    Assert.True(slot.GetComponent<SpriteRenderer>().color.a < 1f);
                    // The pupil knows the text: the slot's sign, hidden until it is found.
                    GameObject sign = slot.GetComponent<ObjectSequence>().CurrentChild;
                    Assert.Equal(0f, sign.GetComponent<SpriteRenderer>().color.a);
                    ObjectSequence wrong = game.markButtons.First(b => b.CurrentChild.name != sign.name);
                    // Wrong buttons are clicked, twice, only for the first slot of the first text.
                    for (int click = 0; click < 2 && text + slot.GetSiblingIndex() == 0; click++)
                        Player.Click(wrong.gameObject);
                    Player.Click(game.markButtons.First(b => b.CurrentChild.name == sign.name).gameObject);
                    // The found sign turns fully white.
                    Assert.Equal(Color.white, sign.GetComponent<SpriteRenderer>().color);
                    Assert.Equal(1, Played("bad"));
                }
                Player.Run(0.7f);
            }

            AssertOutro(50);
        }

        /// <summary>
        /// Makes a sequence of ".", "?" and "!" showing the given index, so 0 shows "." and 2 shows
        /// "!".
        /// </summary>
        static ObjectSequence Signs(string name, Transform parent, int shown)
        {
            ObjectSequence signs = Scenes.Sequence(name, parent, ".", "?", "!");
            signs.setCurrentChildIndex(shown);
            return signs;
        }

    }
}

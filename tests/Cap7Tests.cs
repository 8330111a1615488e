/*
 * Drives six chapter-seven games through built scenes and checks how they behave. Each test wires
 * a game component's fields to generated objects, advances a frame, and most then click a wrong
 * choice twice and expect the bad sound to play once. They then give the right answers, advance
 * simulated time past the feedback, and expect the Outro scene with a given score. Static helpers
 * find the fitting or non-fitting choice by reading shown child names and displayed numbers.
 * Because of this, no test depends on which random question came up.
 */
using System.Collections.Generic;
using System.Linq;
using Clasa2.Example;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using Games.Cap7.Game1;
using Games.Cap7.Game2;
using Games.Cap7.Game3;
using Games.Cap7.Game4;
using Games.Cap7.Game5;
using Games.Cap7.Game6;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

using static Clasa2.Tests.SceneHelpers;

namespace Clasa2.Tests
{
    public class Cap7Tests
    {
        public Cap7Tests()
        {
            // xUnit creates a new instance of the class for each test, so this reset runs before
            // each one and Player state does not carry over between tests.
            Player.Reset();
        }

        /// <summary>
        /// Returns the name of the child a sequence currently shows. Words, groups, kinds and
        /// flower counts are all built with meaningful child names, so tests compare these names
        /// directly.
        /// </summary>
        static string Shown(ObjectSequence sequence) => sequence.CurrentChild.name;

        [Fact]
        public void BeetleWordCountsARepeatedWrongLadybirdOnceAndFillsTheWord()
        {
            // Asks two words. The score expected at the end is 50 here, while the mistake-free
            // six-question run below expects 100.
            BeetleWordGame game = BeetleScene(2);
            // One frame lets the game pick its first word and fill the ladybirds before the
            // helpers read them.
            Player.Frame();

            GameObject wrong = Ladybird(game, false);
            // The same wrong ladybird is clicked twice, yet the bad sound must be counted only
            // once.
            Player.Click(wrong);
            Player.Click(wrong);
            Assert.Equal(1, Played("bad"));

            GameObject right = Ladybird(game, true);
            Player.Click(right);
            // The clicked look's sibling index, 0 or 1, selects the matching awakened sprite that
            // must now be on its renderer.
            Assert.Same(game.awakenedSprites[right.transform.GetSiblingIndex()], right.GetComponent<SpriteRenderer>().sprite);
            // After 0.6 s the word's variant must hide its gap. Its slot must also show the group
            // the word is named after, for example slot "ce" for word "ce".
            Player.Run(0.6f);
            Transform variant = game.words.CurrentChild.transform.GetChild(0);
            Assert.False(variant.Find("gap").gameObject.activeSelf);
            Assert.Equal(game.words.CurrentChild.name, Shown(variant.GetComponentInChildren<ObjectSequence>()));

            // After 1.8 s more the second word is up, and the fitting ladybird is expected to be
            // the other one.
            Player.Run(1.8f);
            // Either ladybird may hold the fitting group.
            Assert.NotSame(right.transform.parent, Ladybird(game, true).transform.parent);
            Player.Click(Ladybird(game, true));
            Player.Run(1.2f);
            // Two questions answered, one of them after the repeated wrong click, lead to the
            // Outro with 50.
            AssertOutro(50);
        }

        [Fact]
        public void BeetleWordAskedMoreThanItsWordsStillGivesTheRightGroupToALadybird()
        {
            // Six questions but only four words, so words must repeat.
            BeetleWordGame game = BeetleScene(6);
            Player.Frame();
            for (int question = 0; question < 6; question++)
            {
                Player.Click(Ladybird(game, true));
                // 3 s covers the answer feedback, so the next word is shown before the next click.
                Player.Run(3f);
            }
            AssertOutro(100);
        }

        /// <summary>
        /// Builds four words named after the groups and two ladybirds. Each ladybird has two looks,
        /// and each look holds a sequence of all four groups. Ladybird can therefore match a look
        /// to the word by name.
        /// </summary>
        static BeetleWordGame BeetleScene(int toAsk)
        {
            // The same four names are used for words, slots and ladybird groups, so string
            // equality links them.
            string[] groups = { "ce", "ci", "ge", "gi" };
            return SceneHelpers.Build<BeetleWordGame>("game", g =>
            {
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.starsFX = Scenes.Effect<ParticleSystemEvent>("stars");
                g.toAsk = toAsk;
                g.awakenedSprites = new[] { new Sprite(), new Sprite() };
                // Each word is named after its missing group; its one variant shows the gap, then the
                // whole word with the found group in its slot.
                g.words = Scenes.Sequence("words", null, groups);
                foreach (GameObject word in g.words.children)
                {
                    // Gives each word its own sequence component; its one child is the variant
                    // made next.
                    word.AddComponent<ObjectSequence>();
                    GameObject variant = Scenes.Make("variant", word.transform);
                    Scenes.Sprite("gap", variant.transform);
                    // The slot sits under the "correct" sprite. It is the sequence that
                    // GetComponentInChildren finds when the test reads the filled-in group.
                    Scenes.Sequence("slot", Scenes.Sprite("correct", variant.transform).transform, groups);
                }
                g.lady_birds = new ObjectSequence[2];
                for (int i = 0; i < 2; i++)
                {
                    // Each ladybird switches between two looks. Both looks get a groups sequence,
                    // so whichever look is shown can be read.
                    g.lady_birds[i] = Scenes.Sequence("ladybird" + i, null, "look0", "look1");
                    foreach (GameObject look in g.lady_birds[i].children)
                        Scenes.Sequence("groups", look.transform, groups);
                }
            });
        }

        /// <summary>The shown look of a ladybird whose group fits the shown word, or of one whose group does not.</summary>
        static GameObject Ladybird(BeetleWordGame game, bool fits) =>
            game.lady_birds.Select(l => l.CurrentChild)
                .First(look => (Shown(look.GetComponentInChildren<ObjectSequence>()) == game.words.CurrentChild.name) == fits);

        [Fact]
        public void HalfAFlowerClearsEveryWrongResultAndGrowsTheRightCount()
        {
            // Division with the divisor fixed at 2 (range 2 to 2) and results from 1 to 5. The
            // right count therefore always names one of the five flower children "1" to "5".
            HalfAFlowerGame game = SceneHelpers.Build<HalfAFlowerGame>("game", g =>
            {
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.firstTerm = Scenes.NumberDisplay("first", 2, g.transform);
                g.secondTerm = Scenes.NumberDisplay("second", 1, g.transform);
                g.resultTyper = Scenes.Make("typer", g.transform).AddComponent<MathNumberTyper>();
                g.resultTyper.keyboard = SceneHelpers.Keyboard(g.transform);
                g.resultTyper.display = Scenes.NumberDisplay("typed", 2, g.transform);
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.flowers0 = Scenes.Sequence("flowers0", g.transform, "1", "2", "3", "4", "5");
                g.flowers1 = Scenes.Sequence("flowers1", g.transform, "1", "2", "3", "4", "5");
                g.goodEffectPrefab = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.calcGen = new SimpleCalcGenerator
                {
                    useAddition = false,
                    useDivision = true,
                    firstTermRange = new NumberRange(2, 10),
                    secondTermRange = new NumberRange(2, 2),
                    resultRange = new NumberRange(1, 5)
                };
                // One vase sequence with two looks; the test never reads it.
                g.vases = new[] { Scenes.Sequence("vase", g.transform, "red", "blue") };
                g.toAsk = 2;
            });
            Player.Frame();

            // Integer division of the shown terms, for example 8 / 2 = 4. With the divisor fixed
            // at 2, this is half the first term.
            int half = Number(game.firstTerm) / Number(game.secondTerm);
            for (int i = 0; i < 2; i++)
            {
                // The wrong value half + 1 is typed and checked twice. That gives one bad sound,
                // and the typed display must be back at "0" afterwards.
                SceneHelpers.Type(game.resultTyper.keyboard, (half + 1).ToString());
                Player.Click(game.checkButton);
            }
            Assert.Equal(1, Played("bad"));
            Assert.Equal("0", Scenes.ShownNumber(game.resultTyper.display));

            SceneHelpers.Type(game.resultTyper.keyboard, half.ToString());
            Player.Click(game.checkButton);
            // A right answer makes the first flower sequence show the child named after the count,
            // for example "4". The second flower sequence's shown child must be visible.
            Assert.Equal(half.ToString(), Shown(game.flowers0));
            Assert.True(game.flowers1.CurrentChild.activeInHierarchy);

            Player.Run(2.8f);
            // After 2.8 s the first flowers are hidden. The second question's terms are new, so
            // they are read again instead of reusing half.
            Assert.False(game.flowers0.gameObject.activeSelf);
            SceneHelpers.Type(game.resultTyper.keyboard, (Number(game.firstTerm) / Number(game.secondTerm)).ToString());
            Player.Click(game.checkButton);
            Player.Run(2.1f);
            // Both questions are answered, the first after one counted mistake, and the Outro must
            // show 50.
            AssertOutro(50);
        }

        [Fact]
        public void DuckNumberRoundsEndOnceEveryMultipleOfThreeWasShown()
        {
            // Heads are collected while building because the test clicks them later and reads
            // their numbers.
            List<GameObject> heads = new List<GameObject>();
            DuckNumberGame game = SceneHelpers.Build<DuckNumberGame>("game", g =>
            {
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.starsFX = Scenes.Effect<ParticleSystemEvent>("stars");
                g.ducks = new ObjectSequence[5];
                for (int i = 0; i < 5; i++)
                {
                    // Each duck is a sequence with a single "body" child. The body gets its own
                    // sequence, whose children are the head followed by three hidden "found"
                    // sprites.
                    g.ducks[i] = Scenes.Sequence("duck" + i, g.transform, "body");
                    ObjectSequence body = g.ducks[i].CurrentChild.AddComponent<ObjectSequence>();
                    heads.Add(Scenes.Sprite("head", body.transform));
                    Scenes.NumberDisplay("number", 2, heads[i].transform);
                    for (int found = 1; found <= 3; found++)
                        Scenes.Sprite("found" + found, body.transform).SetActive(false);
                }
            });
            Player.Frame();

            // Picks the first head whose number is not a multiple of three. First throws if every
            // shown number is a multiple.
            GameObject wrong = heads.First(h => DuckNumber(h) % 3 != 0);
            Player.Click(wrong);
            Player.Click(wrong);
            Assert.Equal(1, Played("bad"));

            List<int> found = new List<int>();
            int rounds = 0;
            // Each pass clicks every visible multiple of three and then waits 2 s, until the Outro
            // scene loads. The rounds variable counts the passes.
            for (; SceneManager.GetActiveScene().name != "Outro"; rounds++)
            {
                foreach (GameObject head in heads.Where(h => h.activeInHierarchy && DuckNumber(h) % 3 == 0).ToList())
                {
                    found.Add(DuckNumber(head));
                    Player.Click(head);
                    // A clicked head must hide itself, and its body sequence must switch to one of
                    // the "found" children.
                    Assert.False(head.activeSelf);
                    Assert.StartsWith("found", Shown(head.transform.parent.GetComponent<ObjectSequence>()));
                }
                Player.Run(2f);
            }

            // Across all rounds, ten different multiples of three must have been shown and
            // clicked.
            Assert.Equal(10, found.Distinct().Count());
            // The expected score depends on how many rounds were needed: 50 after exactly three,
            // otherwise 75.
            AssertOutro(rounds == 3 ? 50 : 75);
        }

        /// <summary>
        /// Reads the number display placed under a head.
        /// </summary>
        static int DuckNumber(GameObject head) => Number(head.GetComponentInChildren<ObjectSequenceNumberDisplay>());

        [Fact]
        public void ButterflyFliesTheRightWordIntoTheSentenceAndComesBack()
        {
            ButterflyMissingWordGame game = SceneHelpers.Build<ButterflyMissingWordGame>("game", g =>
            {
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.goodEffectPrefab = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.toAsk = 2;
                // Thirty sentence names: "sau0" to "sau14", then "s-au15" to "s-au29". A name's
                // prefix tells which word fits it.
                string[] names = Enumerable.Range(0, 30).Select(i => (i < 15 ? "sau" : "s-au") + i).ToArray();
                g.sentences = Scenes.Sequence("sentences", g.transform, names);
                foreach (GameObject sentence in g.sentences.children)
                {
                    FlowerSentence flowers = sentence.AddComponent<FlowerSentence>();
                    // The word children are ordered "sau" then "s-au", matching butterfly 0 and
                    // butterfly 1.
                    flowers.missingWord = Scenes.Sequence("word", sentence.transform, "sau", "s-au");
                    flowers.missingWord.gameObject.SetActive(false);
                    flowers.missingFlower = Scenes.Sequence("flower", sentence.transform, "bud", "1", "2", "3", "4", "bloom");
                    flowers.missingFlower.transform.position = new Vector3(0f, 2f);
                    flowers.normalFlowers = new[] { Scenes.Sequence("normal", sentence.transform, "bud", "red", "blue") };
                }
                g.butterflies = new GameObject[2];
                for (int i = 0; i < 2; i++)
                {
                    // Butterflies start at x = -3 and x = 3, both at y = -3. The test later
                    // expects the right one back at y = -3.
                    g.butterflies[i] = Scenes.Sprite("butterfly" + i, g.transform, i * 6f - 3f, -3f);
                    Scenes.Sprite("label", g.butterflies[i].transform);
                    g.butterflies[i].AddComponent<ObjectResetter>();
                }
            });
            Player.Frame();

            // Butterfly 1 answers names starting with "s-au" and butterfly 0 all others. "s-au"
            // names do not start with "sau", so the check is unambiguous.
            GameObject right = game.butterflies[Shown(game.sentences).StartsWith("s-au") ? 1 : 0];
            GameObject wrong = game.butterflies.Single(b => b != right);
            Player.Click(wrong);
            Player.Click(wrong);
            Assert.Equal(1, Played("bad"));

            Player.Click(right);
            // Child 0 is the label, which a right click must hide.
            Assert.False(right.transform.GetChild(0).gameObject.activeSelf);
            Player.Run(1.6f);
            FlowerSentence sentence = game.sentences.CurrentChild.GetComponent<FlowerSentence>();
            // After 1.6 s the sentence name must start with the word it shows, for example "sau3"
            // with "sau". The word must be visible, the missing flower at "bloom" and no normal
            // flower still a bud.
            Assert.StartsWith(Shown(sentence.missingWord), game.sentences.CurrentChild.name);
            Assert.True(sentence.missingWord.gameObject.activeSelf);
            Assert.Equal("bloom", Shown(sentence.missingFlower));
            Assert.All(sentence.normalFlowers, f => Assert.NotEqual("bud", Shown(f)));

            // After 2.9 s more a different sentence is shown. The right butterfly must be back in
            // place, at full scale and opacity, with its label visible.
            Player.Run(2.9f);
            Assert.NotSame(sentence, game.sentences.CurrentChild.GetComponent<FlowerSentence>());
            Assert.Equal(-3f, right.transform.position.y);
            Assert.Equal(1f, right.transform.localScale.x);
            Assert.Equal(1f, right.GetComponent<SpriteRenderer>().color.a);
            Assert.True(right.transform.GetChild(0).gameObject.activeSelf);

            // The right butterfly for the second sentence is chosen by the same prefix rule.
            Player.Click(game.butterflies[Shown(game.sentences).StartsWith("s-au") ? 1 : 0]);
            Player.Run(3.6f);
            AssertOutro(50);
        }

        [Fact]
        public void BirdDivisionSendsTheBranchBirdToTheHouseOfItsQuotient()
        {
            BirdDivisionGame game = SceneHelpers.Build<BirdDivisionGame>("game", g =>
            {
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.toAsk = 2;
                g.BirdOnBranch = Birds(g.transform);
                g.Houses = new BirdHouse[3];
                for (int i = 0; i < 3; i++)
                {
                    // Three houses at x = 0, 3 and 6. Each has a two-digit dividend, a one-digit
                    // divisor, its own bird pair and three looks.
                    BirdHouse house = g.Houses[i] = Scenes.Sprite("house" + i, g.transform, i * 3f).AddComponent<BirdHouse>();
                    house.firstTerm = Scenes.NumberDisplay("first", 2, house.transform);
                    house.secondTerm = Scenes.NumberDisplay("second", 1, house.transform);
                    house.bird = Birds(house.transform);
                    house.house = Scenes.Sequence("looks", house.transform, "red", "green", "blue");
                }
                // Divisors 2 to 5 and quotients 1 to 9, so every quotient fits a bird's one-digit
                // display.
                g.calcGen = new SimpleCalcGenerator
                {
                    useAddition = false,
                    useDivision = true,
                    firstTermRange = new NumberRange(2, 45),
                    secondTermRange = new NumberRange(2, 5),
                    resultRange = new NumberRange(1, 9)
                };
            });
            Player.Frame();

            // House is re-evaluated on each click. Two clicks on a non-fitting house give one bad
            // sound.
            Player.Click(House(game, false).gameObject);
            Player.Click(House(game, false).gameObject);
            Assert.Equal(1, Played("bad"));

            BirdHouse right = House(game, true);
            Player.Click(right.gameObject);
            Player.Run(1.1f);
            // After 1.1 s the house bird must copy the branch bird's look and number and be fully
            // opaque, while the branch bird becomes transparent.
            Assert.Equal(Shown(game.BirdOnBranch), Shown(right.bird));
            Assert.Equal(Number(game.BirdOnBranch.GetCurrentSavedComponent<Bird>().number), Number(right.bird.GetCurrentSavedComponent<Bird>().number));
            Assert.Equal(1f, right.bird.CurrentChild.GetComponent<SpriteRenderer>().color.a);
            Assert.Equal(0f, game.BirdOnBranch.CurrentChild.GetComponent<SpriteRenderer>().color.a);

            Player.Run(2.4f);
            // After 2.4 s more the house bird is hidden and the branch bird is opaque again for
            // the next question.
            Assert.False(right.bird.gameObject.activeSelf);
            Assert.Equal(1f, game.BirdOnBranch.CurrentChild.GetComponent<SpriteRenderer>().color.a);
            Player.Click(House(game, true).gameObject);
            Player.Run(2.1f);
            AssertOutro(50);
        }

        /// <summary>Two bird looks, each showing a one-digit number.</summary>
        static ObjectSequence Birds(Transform parent)
        {
            ObjectSequence birds = Scenes.Sequence("birds", parent, "blue", "red");
            foreach (GameObject bird in birds.children)
                bird.AddComponent<Bird>().number = Scenes.NumberDisplay("number", 1, bird.transform);
            return birds;
        }

        /// <summary>A house whose division gives the branch bird's number, or one whose division does not.</summary>
        static BirdHouse House(BirdDivisionGame game, bool fits) =>
            game.Houses.First(h => (Number(h.firstTerm) / Number(h.secondTerm) == Number(game.BirdOnBranch.GetCurrentSavedComponent<Bird>().number)) == fits);

        [Fact]
        public void OwlExercisesTakeTheKeyOfTheAnswerAndShowItInPlaceOfTheSign()
        {
            // The position of each kind matches the integer cast to ExerciseType on the exercise.
            // The accepted array at the same index lists the answers for that kind.
            string[] kinds = { "half", "quarter", "quotient", "third", "comparison" };
            int[][] accepted = { new[] { 4, 8, 12, 16 }, new[] { 8, 16, 20, 36 }, new[] { 2, 3, 4, 5 }, new[] { 6, 9, 15, 27 }, new[] { 2, 3, 4 } };
            OwlExercisesGame game = SceneHelpers.Build<OwlExercisesGame>("game", g =>
            {
                g.goodFXClip = SceneHelpers.Clip("good");
                g.badFXClip = SceneHelpers.Clip("bad");
                g.starsFX = Scenes.Effect<ParticleSystemEvent>("stars");
                // The result prefab is a number display. Unity names its instances with a
                // "(Clone)" suffix, which is why the test searches for "result(Clone)".
                g.resultNumberPrefab = Scenes.NumberDisplay("result", 2, Player.Prefab("result").transform);
                g.toAsk = 2;
                // Ten key sequences, each set to show its own digit, so keys[d] stands for the
                // digit d.
                g.keys = Enumerable.Range(0, 10).Select(d => Scenes.Sequence("key" + d, g.transform, "0", "1", "2", "3", "4", "5", "6", "7", "8", "9")).ToArray();
                for (int d = 0; d < 10; d++)
                    g.keys[d].setCurrentChildIndex(d);
                g.exercise = Scenes.Sequence("exercises", g.transform, kinds);
                for (int i = 0; i < kinds.Length; i++)
                {
                    OwlExercise exercise = g.exercise.children[i].AddComponent<OwlExercise>();
                    exercise.exerciseType = (OwlExercise.ExerciseType)i;
                    exercise.acceptedAnswers = accepted[i];
                    exercise.sign = Scenes.Sprite("sign", exercise.transform);
                    // The "quotient" and "comparison" kinds (indices 2 and 4) get two numbers; the
                    // others get one.
                    exercise.Numbers = Enumerable.Range(0, i == 2 || i == 4 ? 2 : 1).Select(n => Scenes.NumberDisplay("number" + n, 2, exercise.transform)).ToArray();
                    foreach (ObjectSequenceNumberDisplay number in exercise.Numbers)
                        number.gameObject.AddComponent<ObjectResetter>();
                }
            });
            Player.Frame();

            int answer = OwlAnswer(game);
            // (answer + 1) % 10 always names a different key. For example, answer 9 gives key 0.
            Player.Click(game.keys[(answer + 1) % 10].gameObject);
            Player.Click(game.keys[(answer + 1) % 10].gameObject);
            Assert.Equal(1, Played("bad"));

            Player.Click(game.keys[answer].gameObject);
            Transform exercise = game.exercise.CurrentChild.transform;
            // A right key must hide the exercise's sign and put a result clone in its place,
            // showing the answer.
            Assert.False(exercise.Find("sign").gameObject.activeSelf);
            Assert.Equal(answer.ToString(), Scenes.ShownNumber(exercise.Find("result(Clone)").GetComponent<ObjectSequenceNumberDisplay>()));

            Player.Run(2f);
            // After 2 s the result clone must be gone before the next exercise is answered.
            Assert.Null(exercise.Find("result(Clone)"));
            Player.Click(game.keys[OwlAnswer(game)].gameObject);
            Player.Run(1.3f);
            AssertOutro(50);
        }

        /// <summary>The answer to the shown exercise, worked out from its kind and its numbers.</summary>
        static int OwlAnswer(OwlExercisesGame game)
        {
            ObjectSequenceNumberDisplay[] numbers = game.exercise.GetCurrentSavedComponent<OwlExercise>().Numbers;
            int first = Number(numbers[0]);
            // Computes the expected key from the shown kind. Half, quarter and third divide the
            // first number by 2, 4 and 3.
            switch (Shown(game.exercise))
            {
                case "half": return first / 2;
                case "quarter": return first / 4;
                case "third": return first / 3;
                case "quotient": return first / Number(numbers[1]);
                // For "comparison" the second number is divided by the first. For example, numbers
                // 3 and 12 give 4.
                default: return Number(numbers[1]) / first;
            }
        }
    }
}

/*
 * Drives the first six chapter-3 games through scripted play in xUnit facts. Each fact builds a
 * game with Build, points its fields at scene objects made by Scenes and Player, and advances time
 * with Player.Frame and Player.Run. It then clicks or types, and checks how often each clip played
 * and what the scene shows. The helpers at the end read the current question off the scene to find
 * a right or wrong answer, so no fact depends on which question the game picked. Each fact ends
 * with AssertOutro.
 */
using System.Linq;
using Clasa2.Example;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using Games.Cap3.Game1;
using Games.Cap3.Game2;
using Games.Cap3.Game3;
using Games.Cap3.Game4;
using Games.Cap3.Game5;
using Games.Cap3.Game6;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Clasa2.Tests.SceneHelpers;

namespace Clasa2.Tests
{
    public class Cap3FirstHalfTests
    {
        public Cap3FirstHalfTests()
        {
            // xUnit creates a new instance of this class for every fact, so Player.Reset runs
            // before each fact rather than once for the whole class.
            Player.Reset();
        }

        [Fact]
        public void GirlQuizScoresAWrongOptionOnceAndEndsAfterTheLastStars()
        {
            GirlGrilaGame game = Build<GirlGrilaGame>("game", g =>
            {
                // Two questions are asked from three. Each button holds, per question, a sequence
                // of five answers (two "good" and three "bad"), so Option can find a button by the
                // name it currently shows.
                g.toAsk = 2;
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                g.starsFx = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.question = Scenes.Sequence("question", g.transform, "q0", "q1", "q2");
                g.answerButtons = new ObjectSequence[3];
                for (int b = 0; b < 3; b++)
                {
                    g.answerButtons[b] = Scenes.Make("button" + b, g.transform).AddComponent<ObjectSequence>();
                    for (int q = 0; q < 3; q++)
                        Scenes.Sequence("q" + q, g.answerButtons[b].transform, "good", "good", "bad", "bad", "bad");
                }
            });
            // The question index is read after one frame, when the game is showing its first
            // question, so that a later change can be detected.
            Player.Frame();
            uint first = game.question.CurrentChildIndex;

            // Two clicks on a wrong option and two on a right one are each expected to play their
            // clip once, so a repeated click is not scored again.
            Player.Click(Option(game, "bad"));
            Player.Click(Option(game, "bad"));
            Player.Click(Option(game, "good"));
            Player.Click(Option(game, "good"));
            Assert.Equal(1, Played("bad"));
            Assert.Equal(1, Played("good"));

            // After 2.1 seconds a new question is expected. Assert.Single with a predicate fails
            // for zero matches or for two, so exactly one of the three buttons must show "good".
            Player.Run(2.1f);
            Assert.NotEqual(first, game.question.CurrentChildIndex);
            Assert.Single(game.answerButtons, b => b.GetCurrentSavedComponent<ObjectSequence>().CurrentChild.name == "good");
            Player.Click(Option(game, "good"));
            Player.Run(0.6f);

            AssertOutro(50);
        }

        [Fact]
        public void RainLettersTakeOneAnswerACloudOnlyOnceItHasArrived()
        {
            RainLetterGame game = Build<RainLetterGame>("game", g =>
            {
                g.toAsk = 2;
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                // The cloud prefab has four letter sequences over the alphabet string, each child
                // named by its letter, so LetterButton can read the shown letters from names. Its
                // rain starts inactive.
                g.cloudPrefab = Player.Prefab("cloud").AddComponent<RainCloud>();
                g.cloudPrefab.letters = Enumerable.Range(0, 4).Select(i => Scenes.Sequence("letter" + i, g.cloudPrefab.transform,
                    "aăâbcdefghiîjklmnopqrsștțuvwxyz".Select(c => c.ToString()).ToArray())).ToArray();
                g.cloudPrefab.rain = Scenes.Make("rain", g.cloudPrefab.transform);
                g.cloudPrefab.rain.SetActive(false);
                g.character = Scenes.Sequence("character", g.transform, "idle", "sad", "happy", "happy");
                g.buttons = new[] { Scenes.Sprite("vocale", g.transform), Scenes.Sprite("consoane", g.transform) };
                // The path points sit at x -8, 0 and 8; the fact later expects a cloud to stop at
                // 0, on p1.
                g.cloudPath = new[] { Scenes.Make("p0", null, -8f).transform, Scenes.Make("p1").transform, Scenes.Make("p2", null, 8f).transform };
            });
            Player.Frame();
            // Clicks on both buttons before any cloud has arrived are expected to play neither
            // clip.
            Player.Click(game.buttons[0]);
            Player.Click(game.buttons[1]);
            Assert.Equal(0, Played("bad") + Played("good"));

            // After 1.2 seconds the cloud has arrived. A wrong click followed by a right one plays
            // only one "bad", because the cloud takes just its first answer. The character then
            // turns sad and the cloud's rain is active.
            Player.Run(1.2f);
            Player.Click(LetterButton(game, false));
            Player.Click(LetterButton(game, true));
            Assert.Equal(1, Played("bad"));
            Player.Run(1.3f);
            Assert.Equal("sad", game.character.CurrentChild.name);
            Assert.True(Object.FindObjectsOfType<RainCloud>().Single().rain.activeSelf);

            // After 2.9 more seconds a new cloud is expected at x 0, checked to two decimal
            // places, and a right answer makes the character happy.
            Player.Run(2.9f);
            Assert.Equal(0f, Object.FindObjectsOfType<RainCloud>().Single().transform.position.x, 2);
            Player.Click(LetterButton(game, true));
            Assert.Equal("happy", game.character.CurrentChild.name);
            Player.Run(3f);

            AssertOutro(50);
        }

        [Fact]
        public void BootsScoreARepeatedWrongSumOnceAndTheRightBootFliesToTheBox()
        {
            BootBoxGame game = Build<BootBoxGame>("game", g =>
            {
                g.toAsk = 2;
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                // Each term lies in 1 to 9, so every sum lies in 2 to 18 and fits the two-slot box
                // display.
                g.calcGen = new SimpleCalcGenerator { firstTermRange = new NumberRange(1, 9), secondTermRange = new NumberRange(1, 9), canHaveTrecere = true };
                g.boots = Enumerable.Range(0, 3).Select(i =>
                {
                    Boots boot = Scenes.Make("boot" + i, g.transform, i * 3f).AddComponent<Boots>();
                    boot.boot = Scenes.Sequence("look", boot.transform, "red", "blue", "green");
                    boot.firstTerm = Scenes.NumberDisplay("first", 2, boot.transform);
                    boot.secondTerm = Scenes.NumberDisplay("second", 2, boot.transform);
                    return boot;
                }).ToArray();
                g.boxNumber = Scenes.NumberDisplay("box", 2, g.transform);
                g.smallBootSpawnPoint = Scenes.Make("spawn").transform;
                g.smallBootTargetPoint = Scenes.Make("target", null, 5f).transform;
                // The small boot prefab gets one sprite per look, named like the boot's look
                // children, so its shown child can be compared by name with the chosen boot's.
                g.smallBootPrefab = Player.Prefab("smallBoot").AddComponent<ObjectSequence>();
                foreach (string look in new[] { "red", "blue", "green" })
                    Scenes.Sprite(look, g.smallBootPrefab.transform);
            });
            Player.Frame();
            // BootSum returns a string so it compares directly with ShownNumber. Two clicks on a
            // boot whose sum differs from the box play "bad" once.
            Boots wrong = game.boots.First(b => BootSum(b) != Scenes.ShownNumber(game.boxNumber));
            Player.Click(wrong.gameObject);
            Player.Click(wrong.gameObject);
            Assert.Equal(1, Played("bad"));

            Boots right = game.boots.First(b => BootSum(b) == Scenes.ShownNumber(game.boxNumber));
            Player.Click(right.gameObject);
            // 0.6 seconds after the right click, every renderer of the chosen boot is expected at
            // alpha 0, and exactly one small boot must exist. Unity names prefab instances with
            // "(Clone)" appended, which the Single lookup relies on.
            Player.Run(0.6f);
            Assert.All(right.GetComponentsInChildren<SpriteRenderer>(), s => Assert.Equal(0f, s.color.a));
            ObjectSequence small = Object.FindObjectsOfType<ObjectSequence>().Single(s => s.name == "smallBoot(Clone)");
            Assert.Equal(right.boot.CurrentChild.name, small.CurrentChild.name);

            // Unity overloads == so that a destroyed object compares equal to null; Assert.Null
            // would check only the C# reference. After 1.8 seconds the next right boot is expected
            // fully opaque again.
            Player.Run(1.8f);
            Assert.True(small == null);
            right = game.boots.First(b => BootSum(b) == Scenes.ShownNumber(game.boxNumber));
            Assert.Equal(1f, right.boot.CurrentChild.GetComponent<SpriteRenderer>().color.a);
            Player.Click(right.gameObject);
            Player.Run(1.7f);

            AssertOutro(50);
        }

        [Fact]
        public void FlowersScoreEachGoodSyllableAsAQuestionAndIgnoreRepeatedClicks()
        {
            FlowerGame game = Build<FlowerGame>("game", g =>
            {
                g.toAsk = 2;
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                g.word = Scenes.Sequence("word", g.transform, "mama", "casa");
                g.image = Scenes.Sequence("image", g.transform, "mama", "casa");
                g.flowers = Enumerable.Range(0, 4).Select(i =>
                {
                    Flower flower = Scenes.Sprite("flower" + i, g.transform, i * 2f).AddComponent<Flower>();
                    // Each flower holds one FlowerWord per word, each with four syllable sprites;
                    // the names of the word's two syllables end in "good", which is how Flowers
                    // tells them apart.
                    flower.words = new[] { new[] { "ma good", "ma good", "pe", "lu" }, new[] { "ca good", "sa good", "no", "ri" } }.Select(syllables =>
                    {
                        FlowerWord word = Scenes.Make("word", flower.transform).AddComponent<FlowerWord>();
                        word.allWords = syllables.Select(syllable => Scenes.Sprite(syllable, word.transform)).ToArray();
                        word.goodSyllablesCount = 2;
                        return word;
                    }).ToArray();
                    return flower;
                }).ToArray();
            });
            Player.Frame();
            // A wrong flower clicked twice and a good one clicked twice each play their clip once.
            Flower bad = Flowers(game, false).First();
            Player.Click(bad.gameObject);
            Player.Click(bad.gameObject);
            Flower[] good = Flowers(game, true);
            Player.Click(good[0].gameObject);
            Player.Click(good[0].gameObject);
            Assert.Equal(1, Played("bad"));
            Assert.Equal(1, Played("good"));
            // The found flower fades to exactly 0.7, and the word stays hidden at alpha 0 until
            // both of its syllables are found.
            Assert.Equal(0.7f, good[0].GetComponent<SpriteRenderer>().color.a);
            Assert.Equal(0f, game.word.CurrentChild.GetComponent<SpriteRenderer>().color.a);

            // The second good syllable completes the word: 0.7 seconds later the word shows at
            // alpha 1 and the last flower sits at the image's position.
            Player.Click(good[1].gameObject);
            Player.Run(0.7f);
            Assert.Equal(1f, game.word.CurrentChild.GetComponent<SpriteRenderer>().color.a);
            Assert.Equal(game.image.transform.position, good[1].transform.position);
            string first = game.word.CurrentChild.name;

            // 0.8 seconds later the second word is shown with the image of the same name. Clicking
            // every good flower then finishes it.
            Player.Run(0.8f);
            Assert.NotEqual(first, game.word.CurrentChild.name);
            Assert.Equal(game.word.CurrentChild.name, game.image.CurrentChild.name);
            foreach (Flower flower in Flowers(game, true))
                Player.Click(flower.gameObject);
            Player.Run(1.5f);

            AssertOutro(75);
        }

        [Fact]
        public void LeavesTakeTheSumUnitsFirstAndFallAgainAfterAQuickRightAnswer()
        {
            LeafGame game = Build<LeafGame>("game", g =>
            {
                g.toAsk = 2;
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                g.clickFXClip = Clip("click");
                g.windClip = Clip("wind");
                g.checkBtn = Scenes.Sprite("check", g.transform);
                g.mathKeyboard = Keyboard(g.transform, "BACKSPACE");
                g.firstTerm = Scenes.NumberDisplay("first", 2, g.transform);
                g.secondTerm = Scenes.NumberDisplay("second", 2, g.transform);
                g.resultTerm = Scenes.NumberDisplay("result", 2, g.transform);
                // Both terms lie in 11 to 49, so sums lie in 22 to 98, and the wrong sum (sum + 1,
                // at most 99) still fits the two slots.
                g.calcGen = new SimpleCalcGenerator { firstTermRange = new NumberRange(11, 49), secondTermRange = new NumberRange(11, 49) };
                g.carrets = new[] { "units", "tens" }.Select(c => Scenes.Sprite(c, g.transform).AddComponent<Blinker>()).ToArray();
                g.leafHolderPrefab = Player.Prefab("leaves").transform;
                for (int i = 0; i < 3; i++)
                    Scenes.Sequence("leaf" + i, g.leafHolderPrefab, "green", "red").transform.position = new Vector3(i, 4f);
            });
            Player.Frame();
            // A check with nothing typed is expected to play nothing, since the fact later counts
            // just one "bad".
            Player.Click(game.checkBtn);
            string sum = Sum(game), wrong = (int.Parse(sum) + 1).ToString();
            // Typing one digit and erasing it hides the result again and leaves the units caret
            // active.
            Type(game.mathKeyboard, "9");
            Type(game.mathKeyboard, "BACKSPACE");
            Assert.False(game.resultTerm.gameObject.activeSelf);
            Assert.True(game.carrets[0].gameObject.activeSelf);
            // Digits go in units first. For sum "57", wrong is "58"; Reversed types "85", and the
            // result shows "58".
            Type(game.mathKeyboard, Reversed(wrong));
            Assert.Equal(wrong, Scenes.ShownNumber(game.resultTerm));
            // Two checks on the wrong sum play "bad" once and clear the result.
            Player.Click(game.checkBtn);
            Player.Click(game.checkBtn);
            Assert.Equal(1, Played("bad"));
            Assert.False(game.resultTerm.gameObject.activeSelf);

            // 1.3 seconds after the right answer, a new sum is shown and at least one leaf is
            // still above y -5.8. Three seconds later no leaf objects remain.
            Type(game.mathKeyboard, Reversed(sum));
            Player.Click(game.checkBtn);
            Player.Run(1.3f);
            Assert.NotEqual(sum, Sum(game));
            Assert.Contains(Leaves(), l => l.position.y > -5.8f);
            Player.Run(3f);
            Assert.Empty(Leaves());

            Type(game.mathKeyboard, Reversed(Sum(game)));
            Player.Click(game.checkBtn);
            Player.Run(0.7f);

            AssertOutro(50);
        }

        [Fact]
        public void BirdsNeedOneMoreWordEachLevelAndIgnoreClicksOnceASentenceIsDone()
        {
            // Words ending in "bad" are the targets. The first sentence has one and the second has
            // two, which is the extra word needed on the next level.
            string[][] sentences = { new[] { "Ana", "cântă bad", "azi" }, new[] { "Ion", "citește bad", "scrie bad" } };
            FlyingBirdGame game = Build<FlyingBirdGame>("game", g =>
            {
                g.toAskPerLevel = 1;
                g.goodFXClip = Clip("good");
                g.badFXClip = Clip("bad");
                g.birds = Enumerable.Range(0, 3).Select(i =>
                {
                    FlyingBird bird = Scenes.Make("bird" + i, g.transform, i * 2f).AddComponent<FlyingBird>();
                    bird.gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>();
                    bird.BirdHolder = Scenes.Sprite("perched", bird.transform);
                    bird.BirdFlying = Scenes.Sprite("flying", bird.transform);
                    bird.BirdFlying.SetActive(false);
                    bird.flyTarget = Scenes.Make("sky", null, 10f, 10f).transform;
                    // Each bird's single Levels entry holds one level per sentence, each a
                    // sequence of that sentence's words, so bird i shows word i.
                    bird.Levels = new[] { Scenes.Make("levels", bird.transform).AddComponent<ObjectSequence>() };
                    foreach (string[] words in sentences)
                        Scenes.Sequence("sentence", Scenes.Make("level", bird.Levels[0].transform).AddComponent<ObjectSequence>().transform, words);
                    return bird;
                }).ToArray();
            });
            Player.Frame();
            // Clicking the target bird makes it fly: its flying sprite becomes active and its
            // perched one inactive. A following click on another bird plays no "bad", because the
            // sentence is already done.
            FlyingBird right = Bird(game, true);
            Player.Click(right.gameObject);
            Player.Click(Bird(game, false).gameObject);
            Assert.True(right.BirdFlying.activeSelf && !right.BirdHolder.activeSelf);
            Assert.Equal(0, Played("bad"));

            Player.Run(3.3f);
            // After 3.3 seconds the birds show the second sentence. Assert.Equal compares the
            // array with the selected names element by element.
            Assert.Equal(sentences[1], game.birds.Select(b => b.Word.CurrentChild.name));
            // One wrong click plays "bad"; the two target clicks then complete the sentence.
            Player.Click(Bird(game, false).gameObject);
            Player.Click(Bird(game, true).gameObject);
            Player.Click(Bird(game, true).gameObject);
            Assert.Equal(1, Played("bad"));
            Player.Run(3.3f);

            AssertOutro(50);
        }

        /// <summary>
        /// The button chosen is the first in array order whose saved ObjectSequence currently shows
        /// the given name.
        /// </summary>
        static GameObject Option(GirlGrilaGame game, string shown) =>
            game.answerButtons.First(b => b.GetCurrentSavedComponent<ObjectSequence>().CurrentChild.name == shown).gameObject;

        /// <summary>The button of the letters' group on the cloud, or of the other group.</summary>
        static GameObject LetterButton(RainLetterGame game, bool right)
        {
            // Single throws unless exactly one cloud exists.
            RainCloud cloud = Object.FindObjectsOfType<RainCloud>().Single();
            // A cloud counts as vowels only if all four shown letters are in the vowel string; a
            // mixed cloud counts as consonants.
            bool vowels = cloud.letters.All(l => "aăâeiîou".Contains(l.CurrentChild.name));
            // Button 0 is "vocale". For a consonant cloud with right false, vowels == right is
            // false == false, which gives button 0, the wrong group.
            return game.buttons[vowels == right ? 0 : 1];
        }

        /// <summary>
        /// For shown terms 4 and 7 this returns "11", to be compared with the box's string.
        /// </summary>
        static string BootSum(Boots boot) =>
            (int.Parse(Scenes.ShownNumber(boot.firstTerm)) + int.Parse(Scenes.ShownNumber(boot.secondTerm))).ToString();

        /// <summary>The shown flowers whose shown syllable is of the word, or not.</summary>
        static Flower[] Flowers(FlowerGame game, bool good) =>
            game.flowers.Where(f => f.gameObject.activeSelf
                && f.GetComponentsInChildren<FlowerWord>().SelectMany(w => w.allWords).Single(s => s.activeSelf).name.EndsWith("good") == good).ToArray();

        /// <summary>
        /// Adds the two shown terms and returns the sum as a string, e.g. "57", to be typed back or
        /// compared.
        /// </summary>
        static string Sum(LeafGame game) =>
            (int.Parse(Scenes.ShownNumber(game.firstTerm)) + int.Parse(Scenes.ShownNumber(game.secondTerm))).ToString();

        /// <summary>
        /// "57" becomes "75", the order in which the keyboard expects the digits, units first.
        /// </summary>
        static string Reversed(string digits) => new string(digits.Reverse().ToArray());

        /// <summary>
        /// Returns the current child of each leaf sequence, since the fact checks the height of
        /// that shown child.
        /// </summary>
        static Transform[] Leaves() =>
            Object.FindObjectsOfType<ObjectSequence>().Where(l => l.name.StartsWith("leaf")).Select(l => l.CurrentChild.transform).ToArray();

        /// <summary>A perched bird whose word is a target word, or not.</summary>
        static FlyingBird Bird(FlyingBirdGame game, bool target) =>
            game.birds.First(b => b.gameObject.activeSelf && b.BirdHolder.activeSelf && b.Word.CurrentChild.name.EndsWith("bad") == target);
    }
}

/*
 * Plays six chapter-two games from a freshly reset Player. Each test builds the game with Build,
 * wiring its public fields to small scene objects, then answers wrongly, answers rightly and
 * advances time. It asserts on sound counts, on what each sequence currently shows and on the
 * outro. Local functions inside each test read the live scene, such as which button fits or which
 * sign is correct, so the tests follow whatever question the game picks. Sounds assigns the good
 * and bad clips by reflection so every game shares one helper, and Inner reaches the sequence
 * shown inside another sequence.
 */
using System;
using System.Linq;
using Clasa2.Example;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using Games.Cap2.Game2;
using Games.Cap2.Game3;
using Games.Cap2.Game4;
using Games.Cap2.Game5;
using Games.Cap2.Game6;
using Games.Cap2.Game7;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;
using static Clasa2.Tests.SceneHelpers;

namespace Clasa2.Tests
{
    public class Cap2Tests
    {
        public Cap2Tests()
        {
            Player.Reset();
        }

        [Fact]
        public void PictureSentenceTakesTheSentenceThatFitsThePicture()
        {
            string[] pictures = { "cat", "dog", "sun" };
            PictureSentenceGame game = Build<PictureSentenceGame>("game", g =>
            {
                Sounds(g);
                g.toAsk = 2;
                g.image = Scenes.Sequence("image", g.transform, pictures);
                g.buttons = new SentenceButton[3];
                for (int b = 0; b < 3; b++)
                {
                    SentenceButton button = g.buttons[b] = Scenes.Sprite("button" + b, g.transform).AddComponent<SentenceButton>();
                    button.cadru = Scenes.Sequence("frame", button.transform, "blue", "green", "red");
                    button.text = Scenes.Make("text", button.transform).AddComponent<ObjectSequence>();
                    // Each button's text holds one nested sequence per picture, each with a
                    // fitting sentence and two others.
                    foreach (string picture in pictures)
                        Scenes.Sequence(picture, button.text.transform, "fits", "other", "another");
                }
            });
            // Picks a button by whether its shown sentence, inside the group for the current
            // picture, is the fitting one; First throws if no button matches.
            SentenceButton Pick(bool fits) => game.buttons.First(b => (Inner(b.text).CurrentChild.name == "fits") == fits);

            Player.Frame();
            string first = game.image.CurrentChild.name;
            // Every button is expected to show the sentence group of the first picture, and the
            // three frames to use three different colours.
            Assert.All(game.buttons, b => Assert.Equal(first, b.text.CurrentChild.name));
            Assert.Equal(3, game.buttons.Select(b => b.cadru.CurrentChild.name).Distinct().Count());
            // Two clicks on wrong buttons must play the bad sound only once.
            Player.Click(Pick(false).gameObject);
            Player.Click(Pick(false).gameObject);
            Assert.Equal(1, Played("bad"));

            SentenceButton right = Pick(true);
            Player.Click(right.gameObject);
            // 0.6 seconds after the right pick, every sprite of the other buttons is expected to
            // be fully transparent. 2.5 seconds later the picture has changed and every sprite is
            // white again.
            Player.Run(0.6f);
            Assert.All(game.buttons.Where(b => b != right).SelectMany(b => b.GetComponentsInChildren<SpriteRenderer>()), r => Assert.Equal(0f, r.color.a));
            Player.Run(2.5f);
            Assert.NotEqual(first, game.image.CurrentChild.name);
            Assert.All(game.buttons.SelectMany(b => b.GetComponentsInChildren<SpriteRenderer>()), r => Assert.Equal(Color.white, r.color));

            // A right pick in the second round ends the two asked pictures.
            Player.Click(Pick(true).gameObject);
            Player.Run(2.1f);
            AssertOutro(50);
        }

        [Fact]
        public void BookOrderShelvesTheSmallestBookFirstThenTheLargest()
        {
            BookOrderGame game = Build<BookOrderGame>("game", g =>
            {
                Sounds(g);
                g.arrow = Scenes.Sequence("arrow", g.transform, "increasing", "decreasing");
                g.topBookPrefab = Book(Player.Prefab("TopBook"));
                // Only the top book prefab gets a SortingGroup, which is how the test later finds
                // the books placed on the top shelf.
                g.topBookPrefab.gameObject.AddComponent<SortingGroup>();
                g.decorPrefab = Scenes.Sequence("Decor", Player.Prefab("shelfDecor").transform, "plant");
                // Six bottom books are spaced 1.5 units apart, from x 0 to 7.5.
                g.bottomBooks = Enumerable.Range(0, 6).Select(i => Book(Scenes.Make("book" + i, g.transform, i * 1.5f))).ToArray();
                g.topStartPosition = Scenes.Make("shelf", g.transform, -4f, 3f).transform;
            });
            // Reads the number from the cover a book currently shows.
            int Shown(ObjectSequence book) => Number(book.GetCurrentSavedComponent<ObjectSequenceNumberDisplay>());
            // Returns the active bottom books, smallest shown number first.
            ObjectSequence[] Bottom() => game.bottomBooks.Where(b => b.gameObject.activeSelf).OrderBy(Shown).ToArray();

            Player.Frame();
            int[] firstNumbers = Bottom().Select(Shown).ToArray();
            // With the arrow starting at increasing, the largest book is a wrong pick, and
            // clicking it twice must play one bad sound. The smallest remaining book is then taken
            // until none are left.
            Player.Click(Bottom().Last().gameObject);
            Player.Click(Bottom().Last().gameObject);
            Assert.Equal(1, Played("bad"));
            while (Bottom().Length > 0)
                Player.Click(Bottom().First().gameObject);

            // Shelved books read left to right must carry the starting numbers in ascending order,
            // with sorting orders 1 to 6.
            ObjectSequence[] top = UnityEngine.Object.FindObjectsOfType<SortingGroup>().Select(s => s.GetComponent<ObjectSequence>()).OrderBy(b => b.transform.position.x).ToArray();
            Assert.Equal(firstNumbers, top.Select(Shown));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, top.Select(b => b.GetComponent<SortingGroup>().sortingOrder));

            // After 1.6 seconds the arrow turns to decreasing, the top shelf is cleared and all
            // six bottom books are back. Taking the largest each time then finishes the game.
            Player.Run(1.6f);
            Assert.Equal("decreasing", game.arrow.CurrentChild.name);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<SortingGroup>());
            Assert.Equal(6, Bottom().Length);
            while (Bottom().Length > 0)
                Player.Click(Bottom().Last().gameObject);
            AssertOutro(75);
        }

        /// <summary>
        /// Gives a book an ObjectSequence and three coloured covers, each a three-digit number
        /// display with its own sprite; only the red cover starts active.
        /// </summary>
        static ObjectSequence Book(GameObject go)
        {
            ObjectSequence book = go.AddComponent<ObjectSequence>();
            foreach (string colour in new[] { "red", "green", "blue" })
            {
                GameObject cover = Scenes.NumberDisplay(colour, 3, go.transform).gameObject;
                cover.AddComponent<SpriteRenderer>();
                cover.SetActive(colour == "red");
            }
            return book;
        }

        [Fact]
        public void SingularTakesTheTypedSingularOnCheckAndClearsAWrongWord()
        {
            // These are the letters the keys can show. Each sequence child is named by one
            // character, which Type matches against every typed char.
            string alphabet = "aăâbcdefghiîjklmnopqrsștțuvwxyz";
            string[] letters = alphabet.Select(c => c.ToString()).ToArray();
            SingularGame game = Build<SingularGame>("game", g =>
            {
                Sounds(g);
                g.clickFXClip = Clip("click");
                g.toAsk = 2;
                // Fifteen keys can each show any letter, and eight word slots can show a letter or
                // a caret.
                g.keys = Enumerable.Range(0, 15).Select(i => Scenes.Sequence("key" + i, g.transform, letters)).ToArray();
                g.question = Scenes.Sequence("question", g.transform, "minge", "floare", "carte");
                g.ereaser = Scenes.Sprite("eraser", g.transform);
                g.checkButton = Scenes.Sprite("check", g.transform);
                g.wordRenderer = Scenes.Make("word", g.transform).AddComponent<WordRenderer>();
                g.wordRenderer.letters = Enumerable.Range(0, 8).Select(i => Scenes.Sequence("letter" + i, g.wordRenderer.transform, letters.Append("caret").ToArray())).ToArray();
            });
            // For each character, clicks the first key currently showing it; First throws if no
            // key shows that letter.
            void Type(string word)
            {
                foreach (char c in word)
                    Player.Click(game.keys.First(k => k.CurrentChild.name == c.ToString()).gameObject);
            }
            // Joins the shown names of the active slots and drops the caret; for example, slots m,
            // i and caret give mi.
            string Typed() => string.Concat(game.wordRenderer.letters.Where(l => l.gameObject.activeSelf).Select(l => l.CurrentChild.name)).Replace("caret", "");

            Player.Frame();
            string first = game.question.CurrentChild.name;
            // The word without its first letter, such as inge for minge, is wrong. Each check is
            // expected to clear the typed word, and checking the same wrong word again plays no
            // extra bad sound.
            for (int i = 0; i < 2; i++)
            {
                Type(first.Substring(1));
                Assert.Equal(first.Substring(1), Typed());
                Player.Click(game.checkButton);
                Assert.Equal("", Typed());
            }
            Assert.Equal(1, Played("bad"));

            // The eraser removes the extra letter, leaving the exact word, and a second check
            // click adds no second good sound.
            Type(first + "a");
            Player.Click(game.ereaser);
            Assert.Equal(first, Typed());
            Player.Click(game.checkButton);
            Player.Click(game.checkButton);
            Assert.Equal(1, Played("good"));
            // 1.3 seconds later a different word is asked and the typed word is empty.
            Player.Run(1.3f);
            string second = game.question.CurrentChild.name;
            Assert.NotEqual(first, second);
            Assert.Equal("", Typed());

            Type(second);
            Player.Click(game.checkButton);
            Player.Run(1.3f);
            AssertOutro(50);
        }

        [Fact]
        public void ColoringColoursTheShapesThatFitTheRuleOfEachColour()
        {
            string[] colours = { "brown", "red", "yellow", "green" };
            ColoringGame game = Build<ColoringGame>("game", g =>
            {
                Sounds(g);
                // The real colours are in the same order as the colour names, so an index into
                // colours picks its colour here.
                g.actualColors = new[] { new Color(0.5f, 0.3f, 0f, 1f), Color.red, new Color(1f, 1f, 0f, 1f), new Color(0f, 1f, 0f, 1f) };
                g.colors = Scenes.Sequence("colors", g.transform, colours);
                g.sentences = Scenes.Sequence("sentences", g.transform, "PAR_SMALL", "PAR_BIG", "IMPAR_SMALL", "IMPAR_BIG");
                // Each colour gets five shapes, each a sprite holding a three-digit number
                // display, twenty shapes in all.
                ObjectSequenceNumberDisplay[] Shapes() => Enumerable.Range(0, 5).Select(i => Scenes.NumberDisplay("number", 3, Scenes.Sprite("shape", g.transform).transform)).ToArray();
                g.brownDisplays = Shapes();
                g.redDisplays = Shapes();
                g.yellowDisplays = Shapes();
                g.greenDisplays = Shapes();
                g.colorHolders = colours.Select(c => Scenes.Sprite("part", Scenes.Make(c + "Holder", g.transform).transform).transform.parent.gameObject).ToArray();
            });
            // The sprite of each shape is the parent of its number display.
            SpriteRenderer[] shapes = game.GetComponentsInChildren<ObjectSequenceNumberDisplay>().Select(d => d.transform.parent.GetComponent<SpriteRenderer>()).ToArray();
            // Returns the first still-white shape whose rule matches, or does not match, the
            // current sentence.
            GameObject Shape(bool fits) => shapes.First(s => s.color.Equals(Color.white) && (Rule(s) == game.sentences.CurrentChild.name) == fits).gameObject;

            Player.Frame();
            Player.Click(Shape(false));
            Player.Click(Shape(false));
            Assert.Equal(1, Played("bad"));

            string[] shown = new string[20];
            // Twenty right picks colour every shape. Each pick is clicked twice and must add
            // exactly one good sound, and the shape must take the real colour of the colour shown
            // before the pick.
            for (int i = 0; i < 20; i++)
            {
                shown[i] = game.colors.CurrentChild.name;
                GameObject shape = Shape(true);
                Player.Click(shape);
                Player.Click(shape);
                Assert.Equal(i + 1, Played("good"));
                Assert.Equal(game.actualColors[Array.IndexOf(colours, shown[i])], shape.GetComponent<SpriteRenderer>().color);
            }
            // All four colours must have been asked during the twenty picks, and every colour
            // holder must have changed from white.
            Assert.Equal(colours.OrderBy(c => c), shown.Distinct().OrderBy(c => c));
            Assert.All(game.colorHolders, h => Assert.NotEqual(Color.white, h.GetComponentInChildren<SpriteRenderer>().color));
            Player.Run(1.1f);
            AssertOutro(75);
        }

        /// <summary>
        /// Builds the sentence name from a shape's number: even gives PAR and odd IMPAR, below 500
        /// gives SMALL and otherwise BIG. For example, 348 gives PAR_SMALL and 731 IMPAR_BIG.
        /// </summary>
        static string Rule(SpriteRenderer shape)
        {
            int n = Number(shape.GetComponentInChildren<ObjectSequenceNumberDisplay>());
            return (n % 2 == 0 ? "PAR" : "IMPAR") + (n < 500 ? "_SMALL" : "_BIG");
        }

        [Fact]
        public void RoundAppleRollsTheAppleIntoTheCartOfItsHundred()
        {
            RoundAppleGame game = Build<RoundAppleGame>("game", g =>
            {
                Sounds(g);
                g.toAskPerLevel = 1;
                g.path = Scenes.Make("path", g.transform).AddComponent<DOTweenPath>();
                // Eleven path waypoints run along y -2 from x -5 to 5.
                for (int i = 0; i <= 10; i++)
                    g.path.wps.Add(new Vector3(i - 5f, -2f));
                g.carts = new[] { Scenes.NumberDisplay("cartLeft", 3, g.transform), Scenes.NumberDisplay("cartRight", 3, g.transform) };
                g.bigApple = Scenes.NumberDisplay("bigApple", 3, g.transform);
                g.applePrefab = Scenes.NumberDisplay("apple", 3, Player.Prefab("applePrefab").transform);
                g.smallSpawnPoint = Scenes.Make("spawn", g.transform, -3f, 3f).transform;
                g.smallTargetPoint = Scenes.Make("target", g.transform, -5f, -2f).transform;
                g.arici = Scenes.Sprite("hedgehog", g.transform, -7f, -2f);
            });
            // Rounds to the nearest hundred with integer division, halves going up: 249 gives 299
            // / 100 * 100 = 200, and 250 gives 300.
            int Rounded() => (Number(game.bigApple) + 50) / 100 * 100;
            // Returns the cart whose number equals, or differs from, the rounded value.
            GameObject Cart(bool right) => game.carts.First(c => (Number(c) == Rounded()) == right).gameObject;

            Player.Frame();
            // A click before the apple has arrived is expected to give no good sound.
            Player.Click(Cart(true));
            Assert.Equal(0, Played("good"));
            // After 2 seconds the small apple clone carries the big apple's number and sits at the
            // target point, and the right cart shows 100 more than the left.
            Player.Run(2f);
            GameObject apple = UnityEngine.Object.FindObjectsOfType<ObjectSequenceNumberDisplay>().Single(d => d.name == "apple(Clone)").gameObject;
            Assert.Equal(Number(game.bigApple), Number(apple.GetComponent<ObjectSequenceNumberDisplay>()));
            Assert.Equal(game.smallTargetPoint.position, apple.transform.position);
            Assert.Equal(Number(game.carts[0]) + 100, Number(game.carts[1]));
            // Whether the value rounds down decides which side the apple rolls to.
            bool down = Rounded() < Number(game.bigApple);
            // A wrong click followed by a right one must play exactly one bad sound.
            Player.Click(Cart(false));
            Player.Click(Cart(true));
            Assert.Equal(1, Played("bad"));

            Player.Run(10f);
            // After 10 seconds the apple is expected at x -5 when rounding down, otherwise at 5,
            // at the game's cart height. Unity's equality then reports the destroyed apple as
            // null.
            Assert.Equal(new Vector3(down ? -5f : 5f, game.cartYTarget), apple.transform.position);
            Assert.True(apple == null);
            Player.Click(Cart(true));
            Player.Run(10f);
            AssertOutro(50);
        }

        [Fact]
        public void BookCompareTakesTheSignBetweenTheBooks()
        {
            string[] signs = { "<", "=", ">" };
            BookCompareGame game = Build<BookCompareGame>("game", g =>
            {
                Sounds(g);
                g.starsFX = Scenes.Effect<ParticleSystemCleaner>("stars");
                g.questions = signs.ToArray();
                // Each sign gets one button, named by the sign and holding wood and stone looks,
                // placed at x -2, 0 and 2.
                g.buttons = signs.Select(s => Scenes.Sequence(s, g.transform, "wood", "stone")).ToArray();
                for (int i = 0; i < 3; i++)
                    g.buttons[i].transform.position = new Vector3(i * 2f - 2f, -3f);
                g.books = new[] { Scenes.NumberDisplay("book0", 3, g.transform), Scenes.NumberDisplay("book1", 3, g.transform) };
                g.answerSign = Scenes.Sequence("answer", g.transform, signs);
            });
            // Math.Sign of the difference is -1, 0 or 1, so adding 1 indexes signs; 312 against
            // 450 gives -1 + 1 = 0, the < sign.
            string Sign() => signs[Math.Sign(Number(game.books[0]) - Number(game.books[1])) + 1];
            ObjectSequence Button(string sign) => game.buttons.Single(b => b.name == sign);

            Player.Frame();
            // Takes the first button that is not the right sign. Two clicks give one bad sound and
            // grey its shown look.
            ObjectSequence wrong = game.buttons.First(b => b.name != Sign());
            Player.Click(wrong.gameObject);
            Player.Click(wrong.gameObject);
            Assert.Equal(1, Played("bad"));
            Assert.NotNull(wrong.CurrentChild.GetComponent<_2dxFX_GrayScale>());

            string[] asked = new string[3];
            // Each of the three rounds asks one question, and the right button's sign is expected
            // on the active answer display within 0.5 seconds.
            for (int i = 0; i < 3; i++)
            {
                asked[i] = Sign();
                Player.Click(Button(asked[i]).gameObject);
                Player.Run(0.5f);
                Assert.Equal(asked[i], game.answerSign.CurrentChild.name);
                Assert.True(game.answerSign.gameObject.activeSelf);
                Player.Run(0.8f);
                // Between rounds every button must show only its current look, fully opaque and
                // without the grey effect.
                if (i < 2)
                    Assert.All(game.buttons.SelectMany(b => b.GetComponentsInChildren<SpriteRenderer>(true)), r =>
                        Assert.True(r.gameObject.activeInHierarchy == (r.transform.parent.GetComponent<ObjectSequence>().CurrentChild == r.gameObject) && r.color.a == 1f && r.GetComponent<_2dxFX_GrayScale>() == null));
            }
            // Sorting the asked signs by their place in signs must give all three, so each sign
            // was asked once.
            Assert.Equal(signs, asked.OrderBy(s => Array.IndexOf(signs, s)));
            AssertOutro(50);
        }

        /// <summary>
        /// Sets the public goodFXClip and badFXClip fields by reflection so one helper serves every
        /// game type. GetField returns null for a missing field, which makes SetValue throw.
        /// </summary>
        static void Sounds(Component game)
        {
            game.GetType().GetField("goodFXClip").SetValue(game, Clip("good"));
            game.GetType().GetField("badFXClip").SetValue(game, Clip("bad"));
        }

        /// <summary>
        /// Returns the ObjectSequence on a sequence's current child, such as the group for the
        /// current picture inside a button's text.
        /// </summary>
        static ObjectSequence Inner(ObjectSequence outer) => outer.GetCurrentSavedComponent<ObjectSequence>();
    }
}

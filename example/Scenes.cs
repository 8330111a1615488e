/*
 * Builds the named scene's objects in code and stores each scene's main component in a public
 * static field that Program reads. Every builder creates an inactive root, adds components and
 * fills their fields, then activates the root. The helpers Make, Sprite, Sequence and
 * NumberDisplay create objects, Effect creates a particle prefab, and ShownNumber reads a number
 * display back as text.
 */
using System;
using System.IO;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Interface.Navigation;
using EduUtils.Interface.UI;
using EduUtils.Interface.VirtualRevista;
using EduUtils.Visual;
using Games.Cap1.Game1;
using UnityEngine;
using UnityEngine.UI;

namespace Clasa2.Example
{
    /// <summary>
    /// Builds each scene's objects in code, as the scene files would hold them, with blank
    /// placeholders for art, and reads what the pupil sees.
    /// </summary>
    public static class Scenes
    {
        public const string AbacusScene = "Cap1_Game1";
        public const string BookScene = "Carte2";

        public static InterfaceBookController Menu;
        public static Button OpenBookUnit;
        public static Cl2_BookManager Book;
        public static NavKeyController NavKeys;
        public static Intro Intro;
        public static AbacusGame Abacus;
        public static Outro Outro;

        public static void Build(string scene)
        {
            // A scene name not listed here builds nothing and leaves every field as it was.
            switch (scene)
            {
                case "Meniu": BuildMenu(); break;
                case BookScene: BuildBook(); break;
                case "Intro": BuildIntro(); break;
                case AbacusScene: BuildAbacus(); break;
                case "Outro": BuildOutro(); break;
            }
        }

        /// <summary>
        /// The book-selection screen: two books, each with a hover overlay as its first child and a
        /// still intro animation; the first book's unit opens the book scene.
        /// </summary>
        static void BuildMenu()
        {
            GameObject root = Make("Meniu");
            // While the root is inactive, Unity holds back Awake and OnEnable of the components
            // added to it, so the fields set below are in place before those run.
            root.SetActive(false);
            Menu = root.AddComponent<InterfaceBookController>();
            // These switch positions sit at x = -6 and x = 6, the same x values the two books get
            // below.
            Menu.switchPositions = new[] { Make("left", root.transform, -6f).transform, Make("right", root.transform, 6f).transform };
            Menu.books = new GameObject[2];
            Menu.booksUnits = new InterfaceUnitMultidimensionalArray[2];
            for (int b = 0; b < 2; b++)
            {
                GameObject book = Sprite("book" + b, root.transform, b == 0 ? -6f : 6f);
                // The overlay must be the book's first child, because Program reads it with
                // GetChild(0).
                Sprite("overlay", book.transform).SetActive(false);
                book.AddComponent<DOTweenAnimation>().animationType = DOTweenAnimation.AnimationType.Move;
                Menu.books[b] = book;
                Menu.booksUnits[b] = new InterfaceUnitMultidimensionalArray(2);
                for (int u = 0; u < 2; u++)
                {
                    // The first unit of book 0 is named after the book scene; the others are named
                    // "unit01", "unit10" and "unit11". Units are parented to the root, not to
                    // their book, at x = 0 and x = 3 with y = -6.
                    InterfaceUnit unit = Sprite(b == 0 && u == 0 ? BookScene : "unit" + b + u, root.transform, u * 3f, -6f).AddComponent<InterfaceUnit>();
                    unit.pos_Y = -3f;
                    unit.defaultY = -6f;
                    Menu.booksUnits[b].elements[u] = unit;
                }
            }
            // This runs after every book is placed, so each move tween ends at the book's own
            // position; with autoPlay off, nothing plays it on its own.
            foreach (GameObject book in Menu.books)
            {
                DOTweenAnimation intro = book.GetComponent<DOTweenAnimation>();
                intro.endValueV3 = book.transform.position;
                intro.duration = 0.3f;
                intro.autoPlay = false;
            }
            // The scene wires this unit's button to open the book.
            OpenBookUnit = Menu.booksUnits[0].elements[0].gameObject.AddComponent<Button>();
            OpenBookUnit.onClick.AddListener(() => Navigator.getInstance().LoadLevel(BookScene));
            // Activation comes last, so the added components wake up with every field already set.
            root.SetActive(true);
        }

        /// <summary>
        /// The book: the page viewer at page 0, the chapter list from the JSON data file, eight game
        /// buttons, two worksheet buttons, the documentary buttons, and the chapter keys.
        /// </summary>
        static void BuildBook()
        {
            GameObject root = Make(BookScene);
            root.SetActive(false);
            VirtualRevista revista = Make("revista", root.transform).AddComponent<VirtualRevista>();
            revista.pageNumberField = Make("page", root.transform).AddComponent<InputField>();
            // The page viewer starts at page 0.
            revista.pageNumberField.text = "0";
            revista.maxPageToDisplayInDemo = 52;
            BuyBox buyBox = Make("buyBox", root.transform).AddComponent<BuyBox>();
            buyBox.codePanel = Make("code", buyBox.transform);
            buyBox.questionPanel = Make("question", buyBox.transform);
            // The buy box is turned off only after its code and question panels are made under it.
            buyBox.gameObject.SetActive(false);

            Book = root.AddComponent<Cl2_BookManager>();
            // The chapter list is read from Data/Clasa2_Chapters.json under the app's base
            // directory; if the file is missing, File.ReadAllText throws and the book scene is
            // left unbuilt.
            Book.chapterJson = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Clasa2_Chapters.json")));
            Book.bookIndex = 0;
            Book.buyBox = buyBox;
            Book.revista = revista;
            Book.documentaryButton = Sprite("documentary", root.transform);
            // Button index i lines up with games[i] of the current chapter, as ShowPage relies on.
            Book.gameButtons = new GameObject[8];
            for (int i = 0; i < 8; i++)
                Book.gameButtons[i] = Sprite("game" + i, root.transform);
            Book.workSheetsButtons = new[] { Sprite("sheet0", root.transform), Sprite("sheet1", root.transform) };
            Book.specialCaseDocumentaryButtons = new[] { Sprite("Documentar_Special1", root.transform), Sprite("Documentar_Special2", root.transform) };

            NavKeys = root.AddComponent<NavKeyController>();
            NavKeys.navMenuItems = new[] { Make("navMenu", root.transform).AddComponent<RectTransform>() };
            NavKeys.DetailedView = Make("detailedView", root.transform);
            NavKeys.DetailedView.SetActive(false);
            // Ten chapter pages: 4, then every 16 pages up to 148 (4 + 16k for k = 0 to 9).
            NavKeys.chapterPages = new[] { 4, 20, 36, 52, 68, 84, 100, 116, 132, 148 };
            NavKeys.v_Revista = revista;
            // Index 0 is "next" and index 1 is "back"; Program clicks index 0.
            NavKeys.chapterKeyButtons = new[] { Make("next", root.transform).AddComponent<Button>(), Make("back", root.transform).AddComponent<Button>() };
            NavKeys.buyBox = buyBox;
            root.SetActive(true);
        }

        static void BuildIntro()
        {
            GameObject root = Make("Intro");
            root.SetActive(false);
            Intro = root.AddComponent<Intro>();
            Intro.digitalVersion = true;
            Intro.nextButton = Sprite("next", root.transform);
            // The image sequence has one child per game scene name and starts showing the abacus
            // scene's child.
            Intro.imageSequence = Sequence("images", root.transform, AbacusScene, "Cap1_Game2", "Cap1_Game3", "Cap1_Game4");
            root.SetActive(true);
        }

        static void BuildAbacus()
        {
            GameObject root = Make(AbacusScene);
            root.SetActive(false);
            Abacus = root.AddComponent<AbacusGame>();
            Abacus.clickFXClip = new AudioClip { name = "click" };
            Abacus.goodFXClip = new AudioClip { name = "good" };
            Abacus.badFXClip = new AudioClip { name = "bad" };
            // The display has a single digit slot, so ShownNumber returns one character.
            Abacus.numberDisplay = NumberDisplay("number", 1, root.transform);
            Abacus.checkButton = Sprite("check", root.transform);
            Abacus.increaseButtons = new[] { Sprite("plus", root.transform) };
            Abacus.decreaseButtons = new[] { Sprite("minus", root.transform) };
            Abacus.spawnLocations = new[] { Make("spawn", root.transform, 0f, -4f).transform };
            Abacus.targetY = -2f;
            GameObject bead = Player.Prefab("bead");
            bead.AddComponent<SpriteRenderer>();
            Abacus.ballPrefabs = new[] { bead };
            root.SetActive(true);
        }

        static void BuildOutro()
        {
            GameObject root = Make("Outro");
            root.SetActive(false);
            Outro = root.AddComponent<Outro>();
            Outro.isDigitalVersion = true;
            Outro.starsFX = Effect<ParticleSystemCleaner>("stars");
            Outro.starFXClip = new AudioClip { name = "star" };
            Outro.nextButton = Sprite("next", root.transform);
            Outro.starSequence = new ObjectSequence[3];
            for (int i = 0; i < 3; i++)
            {
                // Each star starts showing "empty" at scale zero; Program later counts the stars
                // that show "lit".
                Outro.starSequence[i] = Sequence("star" + i, root.transform, "empty", "lit");
                Outro.starSequence[i].transform.localScale = Vector3.zero;
            }
            root.SetActive(true);
        }

        /// <summary>
        /// The parent is set only when one is given. Setting position afterwards places the object
        /// at world (x, y, 0), whatever the parent is.
        /// </summary>
        public static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent);
            go.transform.position = new Vector3(x, y);
            return go;
        }

        public static GameObject Sprite(string name, Transform parent = null, float x = 0f, float y = 0f)
        {
            GameObject go = Make(name, parent, x, y);
            go.AddComponent<SpriteRenderer>();
            return go;
        }

        /// <summary>A sequence of sprite children with these names, showing the first.</summary>
        public static ObjectSequence Sequence(string name, Transform parent, params string[] childNames)
        {
            // Only children named like the first name start active; ("empty", "lit") shows
            // "empty". With no names, the loop does not run and no children are made.
            ObjectSequence sequence = Make(name, parent).AddComponent<ObjectSequence>();
            foreach (string childName in childNames)
                Sprite(childName, sequence.transform).SetActive(childName == childNames[0]);
            return sequence;
        }

        /// <summary>A number display of digit slots, each showing 0-9 or a minus sign.</summary>
        public static ObjectSequenceNumberDisplay NumberDisplay(string name, int slots, Transform parent = null)
        {
            // Each slot has eleven children, "0" to "9" and "-", so child index d shows digit d
            // and index 10 shows the minus sign.
            ObjectSequenceNumberDisplay display = Make(name, parent).AddComponent<ObjectSequenceNumberDisplay>();
            display.numbers = new ObjectSequence[slots];
            for (int i = 0; i < slots; i++)
                display.numbers[i] = Sequence("digit" + i, display.transform, "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "-");
            return display;
        }

        /// <summary>The number as the pupil reads it off the shown digit sprites.</summary>
        public static string ShownNumber(ObjectSequenceNumberDisplay display)
        {
            // Joins the names of the current children, skipping slots that are inactive in the
            // hierarchy or whose current child is hidden; slots showing "-" and "3" give "-3",
            // which int.Parse accepts.
            string shown = "";
            foreach (ObjectSequence slot in display.numbers)
                if (slot.gameObject.activeInHierarchy && slot.CurrentChild.activeSelf)
                    shown += slot.CurrentChild.name;
            return shown;
        }

        /// <summary>A particle effect prefab that plays for the given seconds.</summary>
        public static T Effect<T>(string name, float seconds = 0.5f) where T : Component
        {
            GameObject prefab = Player.Prefab(name);
            ParticleSystem.MainModule main = prefab.AddComponent<ParticleSystem>().main;
            // Duration and start lifetime each take half of the given seconds, so the default 0.5
            // gives 0.25 for both.
            main.duration = seconds / 2;
            main.startLifetime = seconds / 2;
            return prefab.AddComponent<T>();
        }
    }
}

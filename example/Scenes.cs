using EduUtils.Events;
using EduUtils.Visual;
using Games.Cap1.Game1;
using UnityEngine;

namespace Clasa2.Example
{
    /// <summary>
    /// Builds each scene's objects in code, as the scene files would hold them, with blank
    /// placeholders for art, and reads what the pupil sees.
    /// </summary>
    public static class Scenes
    {
        public const string AbacusScene = "Cap1_Game1";

        public static Intro Intro;
        public static AbacusGame Abacus;
        public static Outro Outro;

        public static void Build(string scene)
        {
            switch (scene)
            {
                case "Intro": BuildIntro(); break;
                case AbacusScene: BuildAbacus(); break;
                case "Outro": BuildOutro(); break;
            }
        }

        static void BuildIntro()
        {
            GameObject root = Make("Intro");
            root.SetActive(false);
            Intro = root.AddComponent<Intro>();
            Intro.digitalVersion = true;
            Intro.nextButton = Sprite("next", root.transform);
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
                Outro.starSequence[i] = Sequence("star" + i, root.transform, "empty", "lit");
                Outro.starSequence[i].transform.localScale = Vector3.zero;
            }
            root.SetActive(true);
        }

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
            ObjectSequence sequence = Make(name, parent).AddComponent<ObjectSequence>();
            foreach (string childName in childNames)
                Sprite(childName, sequence.transform).SetActive(childName == childNames[0]);
            return sequence;
        }

        /// <summary>A number display of digit slots, each showing 0-9 or a minus sign.</summary>
        public static ObjectSequenceNumberDisplay NumberDisplay(string name, int slots, Transform parent = null)
        {
            ObjectSequenceNumberDisplay display = Make(name, parent).AddComponent<ObjectSequenceNumberDisplay>();
            display.numbers = new ObjectSequence[slots];
            for (int i = 0; i < slots; i++)
                display.numbers[i] = Sequence("digit" + i, display.transform, "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "-");
            return display;
        }

        /// <summary>The number as the pupil reads it off the shown digit sprites.</summary>
        public static string ShownNumber(ObjectSequenceNumberDisplay display)
        {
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
            main.duration = seconds / 2;
            main.startLifetime = seconds / 2;
            return prefab.AddComponent<T>();
        }
    }
}

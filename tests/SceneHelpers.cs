using System;
using System.Linq;
using Clasa2.Example;
using EduUtils.Sound;
using EduUtils.Visual;
using MathUtil;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in engine is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Clasa2.Tests
{
    /// <summary>
    /// Builds the parts of a game's scene that many games share, beside example/Scenes.cs
    /// (Make, Sprite, Sequence, NumberDisplay, ShownNumber, Effect).
    /// </summary>
    static class SceneHelpers
    {
        public static AudioClip Clip(string name) => new AudioClip { name = name };

        public static void Clips(out AudioClip good, out AudioClip bad)
        {
            good = Clip("good");
            bad = Clip("bad");
        }

        /// <summary>
        /// Builds T on an inactive object, so that its Awake and Start see what configure sets, as
        /// they would see a scene's values.
        /// </summary>
        public static T Build<T>(string name, Action<T> configure) where T : Component
        {
            GameObject go = Scenes.Make(name);
            go.SetActive(false);
            T component = go.AddComponent<T>();
            configure(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// An on-screen keyboard with the digit keys and the named keys (such as "DELETE").
        /// </summary>
        public static MathKeyboard Keyboard(Transform parent, params string[] keys)
        {
            MathKeyboard keyboard = Scenes.Make("keyboard", parent).AddComponent<MathKeyboard>();
            for (int digit = 0; digit <= 9; digit++)
                Scenes.Sprite(digit.ToString(), keyboard.transform);
            foreach (string key in keys)
                Scenes.Sprite(key, keyboard.transform);
            return keyboard;
        }

        /// <summary>
        /// Clicks the keyboard's keys: each digit of text, or one named key.
        /// </summary>
        public static void Type(MathKeyboard keyboard, string text)
        {
            if (keyboard.transform.Find(text) != null && !int.TryParse(text, out _))
            {
                Player.Click(keyboard.transform.Find(text).gameObject);
                return;
            }
            foreach (char c in text)
                Player.Click(keyboard.transform.Find(c.ToString()).gameObject);
        }

        /// <summary>
        /// How many times a clip has played since the sound manager last cleaned up.
        /// </summary>
        public static int Played(string clip) => SoundManager.getInstance().GetComponents<AudioSource>().Count(s => s.clip.name == clip);

        /// <summary>
        /// The number as the pupil reads it off a display.
        /// </summary>
        public static int Number(ObjectSequenceNumberDisplay display) => int.Parse(Scenes.ShownNumber(display));

        /// <summary>
        /// The game has ended: Outro is loaded, with the score its mistakes give.
        /// </summary>
        public static void AssertOutro(int score)
        {
            Assert.Equal("Outro", SceneManager.GetActiveScene().name);
            Assert.Equal(score, Clasa2ScoreHolder.LastScore);
        }
    }
}

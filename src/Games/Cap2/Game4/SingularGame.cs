/*
 * Runs a spelling round: a random child of question supplies the word, a 15-key on-screen keyboard
 * is built from its letters, and the player types, erases and checks through wordRenderer. Key,
 * eraser and check clicks are all gated by canType and edit wordRenderer.Word, which redraws
 * itself whenever it is set. A correct check locks input and starts a fade. When the fade screen
 * reports INVISIBLE, AskQuestion brings the next word, and it ends the game once toAsk words have
 * been asked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EduUtils.GameUtil;
using EduUtils.Visual;
using EduUtils.Events;
using EduUtils;
using EduUtils.Visual.FadeScreen;
using EduUtils.Common;
using EduUtils.Sound;

namespace Games.Cap2.Game4
{
    public class SingularGame : Clasa2MainGameScript<string>
    {
        public AudioClip goodFXClip, badFXClip, clickFXClip;
        private SoundClip goodFXSoundClip, badFXSoundClip, clickFXSoundClip;

        public ObjectSequence[] keys, letters;
        public ObjectSequence question;
        public GameObject ereaser, checkButton;
        public WordRenderer wordRenderer;
        private Randomizer wordRandom;
        [ReadOnly]
        public int asked;
        public int toAsk = 6;
        [ReadOnly]
        public bool canType = true;
        private FadeScreen fScreen;

        // Start is called before the first frame update
        void Start()
        {
            EduUtils.Sound.SoundManager.reset();

            goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");
            clickFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(clickFXClip, "SFX");
            foreach (var key in keys)
            {
                // Each key is an ObjectSequence whose current child's name is the letter it types;
                // CreateKeyboard decides which child each key shows.
                key.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += doKeyClick;
            }
            ereaser.AddComponent<MouseEventSystem>().MouseEvent += doEreaserClick;
            checkButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += doCheckClick;
            // wordRandom draws child indices of question, and the chosen child's name is the
            // answer word.
            wordRandom = new Randomizer(question.children);
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;
            AskQuestion();
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            // The next word is set up only when the fade screen reports the INVISIBLE state.
            if(state == FadeState.INVISIBLE)
            {
                AskQuestion();
            }
        }

        private void doCheckClick(GameObject target, MouseEventType type)
        {
            // Empty input is ignored, and the typed word must equal the current child's name
            // exactly.
            if (type == MouseEventType.MOUSE_DOWN && canType && wordRenderer.Word.Length > 0)
            {
                if(question.CurrentChild.name == wordRenderer.Word)
                {
                    goodFXSoundClip.Play();
                    RegisterAnswer(true, wordRenderer.Word);
                    // Input stays locked until the fade has brought the next word.
                    canType = false;
                    fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);

                }
                else
                {
                    // The wrong word is recorded and the bad sound plays only when
                    // IsUniqueBadAnswer accepts it, but the typed word is cleared either way.
                    if (IsUniqueBadAnswer(wordRenderer.Word))
                    {
                        RegisterAnswer(false, wordRenderer.Word);
                        Debug.Log("bad answer");
                        badFXSoundClip.Play();
                    }
                    wordRenderer.Word = "";
                }
            }
        }

        private void doEreaserClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_DOWN && canType && wordRenderer.Word.Length > 0)
            {
                clickFXSoundClip.Play();
                // Drops the last character; the length check above keeps Remove from getting a
                // negative index.
                wordRenderer.Word = wordRenderer.Word.Remove(wordRenderer.Word.Length - 1);

            }
        }

        private void AskQuestion()
        {
            // asked is incremented after each word, so with toAsk = 6 the seventh call ends the
            // game. KillFade leaves the screen VISIBLE before die runs.
            if(asked >= toAsk)
            {
                fScreen.KillFade(FadeState.VISIBLE, false);
                Debug.Log("end game");
                die();
                return;
            }
            wordRenderer.Word = "";
            canType = true;
            question.setCurrentChildIndex(wordRandom.getRandom());
            CreateKeyboard(question.CurrentChild.name);
            Debug.Log(question.CurrentChild.name);
            RegisterQuestion();
            asked++;
        }

        private void doKeyClick(ObjectSequence target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_DOWN && canType)
            {
                clickFXSoundClip.Play();
                // Typing stops once the word fills every slot of wordRenderer, since RenderWord
                // rejects longer words.
                if (wordRenderer.Word.Length < wordRenderer.letters.Length)
                {

                    wordRenderer.Word += target.CurrentChild.name;
                }

            }
            
        }

        public void CreateKeyboard(string word)
        {
            // The keyboard holds the word's distinct letters, then each vowel not already present,
            // then random unused consonants until there are 15. For example, "casa" gives c, a, s,
            // then seven more vowels for 10 keys, then five consonants. A word with many distinct
            // letters can pass 15 on its own and skip the consonant step, so keys needs an entry
            // for every added letter.
            string vowels = "euioaăîâ";
            string consonants = "rtpsdfghjklzxcvbnmșț";
            string allLetters = "aăâbcdefghiîjklmnopqrsștțuvwxyz";
            Randomizer consonantRandom = new Randomizer(consonants.ToCharArray());

            List<string> added = new List<string>();

            //adaugam toate literele cuvantului
            foreach (var letter in word)
            {
                if (!added.Contains(letter.ToString()))
                {
                    added.Add(letter.ToString());
                }
            }
            foreach (var letter in vowels)
            {
                if (!added.Contains(letter.ToString()))
                {
                    added.Add(letter.ToString());
                }
            }

            while (added.Count < 15)
            {
                string consonant = consonants[consonantRandom.getRandom()].ToString();
                if (!added.Contains(consonant))
                {
                    added.Add(consonant);
                }

            }

            // The list is shuffled so the word's letters are not on the first keys.
            ArrayUtils.randomizeList(ref added);
            Debug.Log(ArrayUtils.ArrayToString(added.ToArray()));
            //setam indexurile...
            for (int i = 0; i < added.Count; i++)
            {
                // ț and ș are given fixed child indices. Every other letter uses its position in
                // allLetters as the key's child index.
                if (added[i] == "ț")
                {
                    keys[i].setCurrentChildIndex(24);
                }
                else
                if (added[i] == "ș")
                {
                    keys[i].setCurrentChildIndex(22);
                }
                else
                keys[i].setCurrentChildIndex(allLetters.IndexOf(added[i]));
            }

        }
    }
}

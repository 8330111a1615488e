/*
 * Runs a word-typing loop. Each question picks a child of the question sequence, whose object name
 * is the expected word, and builds a 15-key keyboard from that word's letters, the vowel set and
 * random consonants. Key clicks append the key's current child name to the word renderer, the
 * eraser drops the last letter, and the check button compares the typed word with the expected
 * name. A correct word floats the big balloon upward. When that tween completes, checkEnd either
 * ends the game or starts a fade, and the fully visible state of that fade resets the balloon and
 * asks the next question.
 */
using rnd = UnityEngine.Random;
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.GameUtil;
using EduUtils.Common;
using EduUtils.Sound;
using EduUtils.Visual.FadeScreen;
using DG.Tweening;
using Games.Cap2.Game4;

namespace Games.Cap10.Game4 {
    public class PluralBaloonGame : Clasa2MainGameScript<string> {

        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public AudioClip clickFXClip;

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;
        SoundClip clickFXSoundClip;

        public ObjectSequence[] keys;
        public ObjectSequence[] letters;

        public ObjectSequence question;

        public int toAsk = 6;
        [ReadOnly]
        public int asked;
        [ReadOnly]
        public bool canType = true;

        public GameObject ereaser;
        public GameObject checkButton;
        public ObjectResetter bigBaloon;
        public WordRenderer wordRenderer;

        Randomizer wordRandom;
        FadeScreen fScreen;

        const float BIG_BALLON_TARGET_Y = 9f;

        void Start() {
            EduUtils.Sound.SoundManager.reset();
            goodFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(badFXClip, "SFX");
            clickFXSoundClip = EduUtils.Sound.SoundManager.getInstance().addSound(clickFXClip, "SFX");

            foreach(var key in keys) {
                key.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += doKeyClick;
            }

            ereaser.AddComponent<MouseEventSystem>().MouseEvent += doEreaserClick;
            checkButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += doCheckClick;

            wordRandom = new Randomizer(question.children);

            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += new FadeScreen.FadeDeleage(FScreen_FadeEvent);

            AskQuestion();
        }

        private void FScreen_FadeEvent(FadeScreen target, FadeState state) {
            // Only the fully visible state acts, so the balloon reset and the new question happen
            // while the screen is covered.
            if(state == FadeState.VISIBLE) {

                bigBaloon.DoReset();
                AskQuestion();
            }
        }

        void doCheckClick(GameObject target, MouseEventType type) {
            if(type == MouseEventType.MOUSE_UP && canType) {
                // An empty word is neither checked nor registered.
                if(wordRenderer.Word.Length <= 0) return;

                if(question.CurrentChild.name == wordRenderer.Word) {
                    goodFXSoundClip.Play();

                    RegisterAnswer(true, wordRenderer.Word);

                    // The balloon rises to y 9 over 4 seconds with a cubic ease-in, and checkEnd
                    // runs only when the tween completes.
                    bigBaloon.transform.DOMoveY(BIG_BALLON_TARGET_Y, 4f, false).SetEase(Ease.InCubic).OnComplete(checkEnd);

                    wordRenderer.DisableCarret();

                    canType = false;
                } else {
                    // A repeated wrong word is cleared without being registered or playing the bad
                    // sound.
                    if(!IsUniqueBadAnswer(wordRenderer.Word)) {
                        wordRenderer.Word = "";
                        return;
                    }
                    RegisterAnswer(false, wordRenderer.Word);

                    Debug.Log("bad answer");
                    badFXSoundClip.Play();
                    wordRenderer.Word = "";
                }
            }
        }

        void checkEnd() {
            // asked is incremented in AskQuestion, so here it already includes the current
            // question.
            if(asked >= toAsk) {
                fScreen.KillFade(FadeState.VISIBLE, false);
                Debug.Log("end game");
                die();
            } else {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
            }
        }

        void doEreaserClick(GameObject target, MouseEventType type) {
            if(type == MouseEventType.MOUSE_UP && canType) {

                if(wordRenderer.Word.Length <= 0) {
                    return;
                }

                clickFXSoundClip.Play();

                wordRenderer.Word = wordRenderer.Word.Remove(wordRenderer.Word.Length - 1);
            }
        }

        void AskQuestion() {
            wordRenderer.Word = "";
            question.setCurrentChildIndex(wordRandom.getRandom(false));

            CreateKeyboard(question.CurrentChild.name);

            Debug.Log(question.CurrentChild.name);
            RegisterQuestion(false);
            canType = true;
            asked++;
        }
        void doKeyClick(ObjectSequence target, MouseEventType type) {
            if(type == MouseEventType.MOUSE_UP && canType) {

                // Typing stops once the word fills every letter slot of the renderer.
                if(wordRenderer.Word.Length >= wordRenderer.letters.Length) {
                    return;
                }

                clickFXSoundClip.Play();
                wordRenderer.Word += target.CurrentChild.name;
            }
        }

        public void CreateKeyboard(string word) {
            string vocalsWithDot = "euioaăîâ";
            string consoWithDot = "rtpsdfghjklzxcvbnmșț";
            string alphabet = "aăâbcdefghiîjklmnopqrsștțuvwxyz";

            Randomizer consoRandom = new Randomizer(consoWithDot.ToCharArray());

            List<string> randomKeys = new List<string>();

            // Keys are collected in order without duplicates: first the word's letters, then the
            // vowels in vocalsWithDot, then random consonants until KEY_COUNT is reached. Putting
            // the word's letters first makes sure the word can be typed.
            char[] chars = word.ToCharArray();

            foreach(char ch in chars) {

                if(!randomKeys.Contains(ch.ToString())) {
                    randomKeys.Add(ch.ToString());
                }
            }

            chars = vocalsWithDot.ToCharArray();

            foreach(char ch in chars) {
                if(!randomKeys.Contains(ch.ToString())) {
                    randomKeys.Add(ch.ToString());
                }
            }

            const int KEY_COUNT = 15;

            const int ŢKEY_ID = 24;
            const int ȘKEY_ID = 22;

            // Consonants are drawn until the list holds 15 entries, and drawn duplicates are
            // skipped.
            while(randomKeys.Count < KEY_COUNT) {
                string ch = consoWithDot[consoRandom.getRandom(false)].ToString();
                if(!randomKeys.Contains(ch)) {
                    randomKeys.Add(ch);
                }
            }

            ArrayUtils.randomizeList(ref randomKeys);

            Debug.Log(ArrayUtils.ArrayToString(randomKeys.ToArray()));

            // keys must have at least randomKeys.Count entries. Each key's child index is the
            // letter's position in alphabet, while ț and ș use the fixed ids 24 and 22, which
            // equal their positions in that string.
            for(int i = 0; i < randomKeys.Count; i++) {

                if(randomKeys[i] == "ț") {
                    keys[i].setCurrentChildIndex(ŢKEY_ID);
                } else if(randomKeys[i] == "ș") {
                    keys[i].setCurrentChildIndex(ȘKEY_ID);
                } else {
                    keys[i].setCurrentChildIndex(alphabet.IndexOf(randomKeys[i]));
                }
            }
        }
    }
}

/*
 * Runs a letter game: the queen's hand waves, a random word fades in, and the player clicks the
 * torch whose letter begins that word. Ask picks and hides the word, counts it and starts
 * DoQueenHandAnim, which fades the word in and only then sets canCheck. A correct letter from
 * TorchTriggered clears canCheck, moves the torch to the word and fades the word's child named
 * gheata_inghetata. Stars then spawn, and their completion event either ends the game or calls
 * Ask.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Games.Cap5.Game2
{
    public class SnowQueenGame : Clasa2MainGameScript<string>
    {
        public AudioClip goodFX;
        public AudioClip badFX;
        public ParticleSystemEvent starsFX;

        public Transform queenHand;
        public ObjectSequence words;
        public Torch[] torch;
        public float offset_y;
        public float offset_x;
        public int toAsk;
        [ReadOnly]
        public int asked;

        private Randomizer wordRandom;
        /// <summary>
        /// False from each new word until its fade-in finishes, and cleared again by a correct
        /// answer, so torch clicks in between are ignored.
        /// </summary>
        private bool canCheck;

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFX, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFX, "SFX");
            MouseEventProccessor.Instance.captureMouseMouveEvents = true;
            foreach (Torch t in torch)
            {
                t.TorchTriggered += Torch_TorchTriggered;
            }
            wordRandom = new Randomizer(words.children);
            Ask();
        }

        public void Ask()
        {
            words.setCurrentChildIndex(wordRandom.getRandom());

            foreach (SpriteRenderer current in words.CurrentChild.GetComponentsInChildren<SpriteRenderer>())
            {
                // Every renderer of the word starts at alpha 0 so DoQueenHandAnim can fade it in.
                Color color = current.color;
                color.a = 0f;
                current.color = color;
            }
            // asked counts the word being shown, so the game plays toAsk words in total.
            asked++;
            RegisterQuestion();
            StartCoroutine(DoQueenHandAnim());
        }

        IEnumerator DoQueenHandAnim()
        {
            // Raises the hand to 50 degrees around z before the waving loop.
            queenHand.DORotate(new Vector3(0, 0, 50), 0.5f);
            yield return new WaitForSeconds(0.5f);
            // Five swings of 0.5 s each (0.25 s up, 0.25 s back), after the 0.5 s raise, give 3 s
            // of waving before the 0.5 s lower and word fade-in.
            int count = 5;
            for (int i = 0; i < count; i++)
            {
                queenHand.DORotate(new Vector3(0, 0, 50), 0.25f);
                queenHand.DORotate(new Vector3(0, 0, 30), 0.25f).SetDelay(0.25f);
                yield return new WaitForSeconds(0.5f);
            }
            queenHand.DORotate(Vector3.zero, 0.5f);
            foreach (SpriteRenderer current in words.CurrentChild.GetComponentsInChildren<SpriteRenderer>())
            {
                current.DOFade(1f, 0.5f);
            }
            yield return new WaitForSeconds(0.5f);
            canCheck = true;
        }

        void Torch_TorchTriggered(string letter, Torch torch)
        {
            if (!canCheck) return;
            string name = words.CurrentChild.name;
            // The letter is the name of the torch's current child, and it is correct when the word
            // object's name starts with it.
            if (name.StartsWith(letter))
            {
                goodFXSoundClip.Play();
                canCheck = false;
                Debug.Log("Good!");
                RegisterAnswer(true, name);
                // The target is the word's position shifted right by offset_x and down by
                // offset_y, with z set to 0 by the two-argument constructor.
                Vector3 move = new Vector3(words.CurrentChild.transform.position.x + offset_x, words.CurrentChild.transform.position.y - offset_y);
                torch.Move(move);
                GameObject gheata = null;
                foreach (GameObject g in words.CurrentChild.transform.GetChildrenAsGameObjects())
                {
                    if (g.name == "gheata_inghetata")
                    {
                        gheata = g;
                        break;
                    }
                }

                //play stars fx and ask next
                if (gheata)
                {
                    // The 0.5 s delay matches the torch's 0.5 s move, so the piece fades as the
                    // torch arrives. The stars are spawned only in OnComplete, so the next word is
                    // reached only through this fade.
                    gheata.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).SetDelay(0.5f).OnComplete(() =>
                    {
                        Instantiate(starsFX, words.transform.position, this.transform.rotation).ParticleSystemDone += SnowQueenGame_ParticleSystemDone;
                    });
                }
            }
            else
            {
                // A wrong letter leaves canCheck set and is scored and sounded only when
                // IsUniqueBadAnswer returns true.
                if (IsUniqueBadAnswer(letter)) {
                    RegisterAnswer(false, letter);
                    Debug.Log("BAD!");
                    badFXSoundClip.Play();
                }
            }
        }

        void SnowQueenGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            // Ask counts each word as it is shown, so with toAsk 5 the stars after the fifth
            // correct word end the game.
            if (asked >= toAsk)
            {
                Debug.Log("END GAME!");
                die();
            }
            else
            {
                Ask(); 
            }
        }
    }
}

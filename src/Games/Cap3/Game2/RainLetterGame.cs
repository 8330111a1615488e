/*
 * Plays rounds in which a cloud carrying four letters drifts in and the child clicks the button
 * for the letter group the cloud holds. AskQuestion fills a new cloud from one group's Randomizer
 * and moves it to the middle of the path, enabling clicks when it arrives. A click is judged by
 * button name. DoAnswerAnimation then shakes the cloud, starts its rain, updates the character,
 * sends the cloud off, destroys it and asks again. Each round advances whether the answer was
 * right or wrong.
 */
using DG.Tweening;
using EduUtils;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using System;
using System.Collections;
using UnityEngine;

namespace Games.Cap3.Game2
{

    public class RainLetterGame : Clasa2MainGameScript<GameObject>
    {


        public int toAsk = 5;
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public RainCloud cloudPrefab;
        public ObjectSequence character;


        public GameObject[] buttons;
        public Transform[] cloudPath;
        public float cloudTravelSpeed = 1.2f;

        [ReadOnly]
        public int asked = 0;



        string vocale = "aăâeiîou";
        string consoane = "bcdfghjklmnpqrsștțvwxyz";


        Randomizer vocaleRandom;
        Randomizer consoaneRandom;

        RainCloud cloud;
        int vocaleAsked = 0;
        bool canClick = false;
        string currentAnswer;

        SoundClip goodFXSoundClip;
        SoundClip badFXSoundClip;

        void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            vocaleRandom = new Randomizer(vocale.ToCharArray(), false);
            consoaneRandom = new Randomizer(consoane.ToCharArray(), false);


            foreach (GameObject clickable in buttons)
            {
                clickable.GetOrAddComponent<MouseEventSystem>().MouseEvent += doButtonClick;
            }

            AskQuestion();
        }

        void doButtonClick(GameObject target, MouseEventType type)
        {
            if(type == MouseEventType.CLICK && canClick)
            {
                bool doneSomething = false;
                // Buttons must be named exactly vocale or consoane, since currentAnswer holds one
                // of those two strings.
                if (target.name == currentAnswer)
                {
                    RegisterAnswer(true, target);
                    doneSomething = true;
                    Debug.Log("good click");
                    goodFXSoundClip.Play();
                }
                else if (IsUniqueBadAnswer(target))
                {
                    doneSomething = true;
                    RegisterAnswer(false, target);
                    Debug.Log("bad click");
                    badFXSoundClip.Play();
                }

                if (doneSomething)
                {
                    canClick = false;
                    StartCoroutine(DoAnswerAnimation(target.name == currentAnswer));
                }

            }
        }

        IEnumerator DoAnswerAnimation(bool isCorrect)
        {
            if (isCorrect)
            {
                // Character child 2 shows for a correct vocale answer and child 3 for consoane;
                // child 1 shows after a wrong answer, and child 0 at rest.
                character.setCurrentChildIndex(currentAnswer == "vocale" ? 2 : 3);
            }

            cloud.transform.DOShakePosition(0.5f, 0.2f, 10, 90).SetEase(Ease.Linear);
            yield return new WaitForSeconds(0.7f);
            cloud.rain.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            if (!isCorrect)
            {
                character.setCurrentChildIndex(1);
            }
            yield return new WaitForSeconds(0.5f);
            // cloudTravelSpeed is passed as the DOMove duration in seconds, so a round's animation
            // lasts 0.7 + 0.5 + 0.5 + 1.2 = 2.9 s at the default.
            cloud.transform.DOMove(cloudPath[2].position, cloudTravelSpeed).SetEase(Ease.Linear);
            yield return new WaitForSeconds(cloudTravelSpeed);
            character.setCurrentChildIndex(0);
            Destroy(cloud.gameObject);
            AskQuestion();
        }

        void AskQuestion()
        {
            if (asked >= toAsk)
            {
                Debug.Log("end game!");
                die();
                return;
            }

            cloud = Instantiate(cloudPrefab, cloudPath[0].position, Quaternion.identity);

            // At most two rounds per game use the vocale letters; after that every cloud carries
            // consoane letters.
            bool isVocalAnswer = UnityEngine.Random.Range(0f, 1f) <= 0.5f && vocaleAsked < 2;
            string currentString = isVocalAnswer ? vocale : consoane;
            Randomizer currentRandom = isVocalAnswer ? vocaleRandom : consoaneRandom;
            if (isVocalAnswer)
                vocaleAsked += 1;

            for (int i = 0; i < 4; i++)
            {
                // getRandom yields indexes into the chosen string, and the four letters drawn fill
                // cloud slots 0 to 3.
                cloud.SetLetter(i, currentString[currentRandom.getRandom(false)].ToString());
            }

            asked += 1;

            // Clicking opens only when the cloud reaches cloudPath[1]; currentAnswer is set right
            // after the tween starts, before it completes.
            cloud.transform.DOMove(cloudPath[1].position, cloudTravelSpeed).SetEase(Ease.Linear).OnComplete(() => { canClick = true; });

            currentAnswer = isVocalAnswer ? "vocale" : "consoane";

            RegisterQuestion(false);
        }





    }
}

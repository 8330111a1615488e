/*
 * Runs a two-player comparison quiz. Each round, a girl and a boy each get a calculation, and the
 * player clicks the bubble of the kid whose result is larger. correctKidOrder fixes in advance
 * which kid holds the larger result each round. A right click adds a star for that kid and plays
 * stars. When the particles end, the game either fades into the next round, built at the fade's
 * VISIBLE point, or ends once asked reaches 9. Wrong clicks are registered once per calculation as
 * IsUniqueBadAnswer judges it.
 */
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.Visual.FadeScreen;
using MathUtil;
using System.Collections.Generic;
using UnityEngine;

namespace Games.Cap8.Game3
{
    public class KidsDivisionCalcGame : Clasa2MainGameScript<SimpleCalc>
    {
        public ParticleSystemEvent starsFX;
        public AudioClip goodFXClip;
        public AudioClip badFXClip;
        public SimpleCalcGenerator _calcGenerator;
        public ObjectSequenceNumberDisplay[] girlCalcTerms;
        public ObjectSequenceNumberDisplay[] boyCalcTerms;
        public Transform[] girlStars;
        public Transform[] boyStars;
        SoundClip _goodFXSoundClip;
        SoundClip _badFXSoundClip;
        FadeScreen fScreen;
        public GameObject[] bubbles;
        SimpleCalc girlCalc, boyCalc;
        int girlScore, boyScore;
        const int maxScore = 5;
        public List<int> correctKidOrder;
        public SimpleCalc _calc;
        bool canClick = true;

        public int asked;
        // Use this for initialization
        public void Start()
        {
            SoundManager.reset();
            _goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            _badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");
            fScreen = FadeScreen.CreateFadeScreen(FadeState.INVISIBLE, "foreground9");
            fScreen.FadeEvent += FScreen_FadeEvent;
            _calcGenerator.Configure();
            correctKidOrder = new List<int>();
            // The list grows in 0, 1 pairs to 10 entries, five of each.
            while (correctKidOrder.Count < 10)
            {
                correctKidOrder.Add(0);
                correctKidOrder.Add(1);
            }
            // Before the shuffle, entry 0 is a 0 and entry 1 is a 1, so this removes one round
            // from a randomly picked kid. That leaves 9 entries, one kid winning five rounds and
            // the other four, which matches the end check at asked 9.
            correctKidOrder.RemoveAt(Random.Range(0f,1f)<0.5f?0:1);
            ArrayUtils.randomizeList(ref correctKidOrder);
            foreach (GameObject bubble in bubbles)
            {
                bubble.AddComponent<MouseEventSystem>().MouseEvent += OnBubbleClick;
            }
            RenderScore();
            CreateCalc();
        }

        void FScreen_FadeEvent(FadeScreen target, FadeState state)
        {
            if (state == FadeState.INVISIBLE)
                canClick = true;
            if (state == FadeState.VISIBLE)
                CreateCalc();
        }

        void OnBubbleClick(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.CLICK && canClick)
            {
                // bubbles[0] is the girl. Any other bubble counts as the boy.
                if (System.Array.IndexOf(bubbles, target) == 0)   //girl
                {
                    // The strict comparison has exactly one winner, because CreateCalc never
                    // leaves the two results equal.
                    if (girlCalc.getResult() > boyCalc.getResult())
                    {
                        canClick = false;
                        Debug.Log("Good!");
                        girlScore++;
                        _goodFXSoundClip.Play();
                        RegisterAnswer(true, girlCalc);
                        // Stars spawn at the world origin. Their end drives the next round.
                        Instantiate(starsFX, Vector3.zero, transform.rotation).ParticleSystemDone += KidsDivisionCalcGame_ParticleSystemDone;
                    }
                    else
                        if (IsUniqueBadAnswer(girlCalc))
                    {
                        RegisterAnswer(false, girlCalc);
                        Debug.Log("Bad!");
                        _badFXSoundClip.Play();
                    }
                }
                else
                {
                    if (boyCalc.getResult() > girlCalc.getResult())
                    {
                        canClick = false;
                        Debug.Log("Good1");
                        boyScore++;
                        _goodFXSoundClip.Play();
                        RegisterAnswer(true, boyCalc);
                        Instantiate(starsFX, Vector3.zero, transform.rotation).ParticleSystemDone += KidsDivisionCalcGame_ParticleSystemDone;
                    }
                    else
                        if (IsUniqueBadAnswer(boyCalc))
                    {
                        RegisterAnswer(false, boyCalc);
                        Debug.Log("Bad!");
                        _badFXSoundClip.Play();
                    }
                }
                // The score is redrawn after every click, right or wrong.
                RenderScore();
            }
        }

        void RenderScore()
        {
            // The loop runs over boyStars, so girlStars must be at least as long. Star i is shown
            // while i < score, so a score of 3 shows stars 0 to 2.
            for (int i = 0; i < boyStars.Length; i++)
            {
                boyStars[i].gameObject.SetActive(i < boyScore);
                girlStars[i].gameObject.SetActive(i < girlScore);
            }
        }

        void KidsDivisionCalcGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            // CreateCalc has already counted the round, so asked is 9 after the ninth round, the
            // last entry of correctKidOrder.
            if (asked >= 9)
            {
                Debug.Log("Score: " + girlScore + " / " + boyScore);
                Debug.Log("GAME DONE!");
                die();
            }
            else
            {
                fScreen.FadeInOut(FADE_IN_OUT_DURATION, FADE_TARGET);
            }
        }
        void CreateCalc()
        {
            SimpleCalc _calcFirst = _calcGenerator.GenerateCalc(true);
            SimpleCalc _calcSecond = null;
            // The second calculation is regenerated until its result differs from the first, so no
            // round is a tie.
            while (_calcSecond == null)
            {
                _calcSecond = _calcGenerator.GenerateCalc(false);
                if (_calcSecond.getResult() == _calcFirst.getResult())
                    _calcSecond = null;
            }
            // The swap leaves _calcFirst holding the larger result.
            if (_calcFirst.getResult() < _calcSecond.getResult())
            {
                SimpleCalc temp = _calcFirst;
                _calcFirst = _calcSecond;
                _calcSecond = temp;
            }
            // An entry of 0 gives the girl the larger calculation, and 1 gives it to the boy. With
            // results 6 and 4 and an entry of 1, the boy shows the calculation that gives 6.
            girlCalc = correctKidOrder[asked] == 0 ? _calcFirst : _calcSecond;
            boyCalc = correctKidOrder[asked] == 1 ? _calcFirst : _calcSecond;
            boyCalcTerms[0].setNumber(boyCalc.FirstTerm);
            boyCalcTerms[1].setNumber(boyCalc.SecondTerm);
            girlCalcTerms[0].setNumber(girlCalc.FirstTerm);
            girlCalcTerms[1].setNumber(girlCalc.SecondTerm);
            Debug.Log(correctKidOrder[asked]);
            asked++;
            RegisterQuestion(false);
        }
    }
}

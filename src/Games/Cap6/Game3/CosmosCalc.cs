/*
 * Runs a multiple-choice arithmetic game: the rocket shows a result and each planet shows a
 * calculation. CreateCalc fills the planets with the correct calculation plus distractors and
 * slides them in. A correct planet click hides the numbers and sends the rocket there. The
 * rocket's landing event spawns a particle effect; when that finishes, the game either ends or
 * resets the rocket and builds the next question.
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using MathUtil;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Games.Cap6.Game3
{
    public class CosmosCalc : Clasa2MainGameScript<int>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ParticleSystemEvent starsFX;

        public Rocket rocket;
        public Planet[] planets;
        public SimpleCalcGenerator calcGenerator;

        public int toAsk;
        [ReadOnly]
        public int asked = 0;

        private SimpleCalc currentCalc;
        /// <summary>
        /// The planets' starting x positions, read once so each new question can slide the planets
        /// back into place. Only the first three planets are read.
        /// </summary>
        private float[] positions;
        private bool canClick = true;
        /// <summary>
        /// Picks a random appearance child for each planet. Its rule is reset at the start of every
        /// question.
        /// </summary>
        private Randomizer planetRandom;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            planetRandom = new Randomizer(planets, false);

            foreach (Planet p in planets)
            {
                PlanetMouseEventSystem ms = p.gameObject.AddComponent<PlanetMouseEventSystem>();
                ms.MouseEvent += PlanetClick;
            }

            positions = new float[] { planets[0].transform.position.x, planets[1].transform.position.x, planets[2].transform.position.x };

            rocket.OnLandingDone += Rocket_OnLandingDone;

            calcGenerator.Configure();
            CreateCalc();
        }

        private void Rocket_OnLandingDone(Planet planet)
        {
            ParticleSystemEvent cParticle = Instantiate(starsFX, planet.Runway.position, transform.rotation);
            cParticle.ParticleSystemDone += CosmosCalc_ParticleSystemDone;
        }

        private void CosmosCalc_ParticleSystemDone(ParticleSystemEvent target)
        {
            if (asked >= toAsk)
            {
                Debug.Log("Game done!");
                die();
            }
            else
            {
                foreach (Planet c in planets)
                    c.ShowPlanetNumbers();
                rocket.NumberState(true);

                rocket.RocketReset();
                CreateCalc();
            }
        }

        private void PlanetClick(Planet target, MouseEventType type)
        {
            // gameIsDead blocks clicks that arrive after die() has been called.
            if (type == MouseEventType.MOUSE_UP && canClick && !gameIsDead)
            {
                // Planet.Result multiplies the planet's two terms and is compared with the
                // generated calculation's result.
                if (target.Result == currentCalc.getResult())
                {
                    canClick = false;
                    Debug.Log("Good!");
                    goodFXSoundClip.Play();

                    foreach (Planet c in planets)
                        c.HidePlanetNumbers();

                    rocket.NumberState(false);
                    rocket.Fly(target);

                    RegisterAnswer(true, target.Result);
                }
                else
                {
                    // Picking the same wrong value again records nothing and plays no sound.
                    if (IsUniqueBadAnswer(target.Result))
                    {
                        RegisterAnswer(false, target.Result);
                        badFXSoundClip.Play();
                        Debug.Log("Bad!");
                    }
                }
            }
        }

        public void CreateCalc()
        {
            planetRandom.randomRule.Reset();
            currentCalc = calcGenerator.GenerateCalc(true);
            int thisRes = currentCalc.getResult();

            // The correct calculation goes in first; distractors are added until every planet has
            // one.
            List<SimpleCalc> calcs = new List<SimpleCalc>() { currentCalc };

            int MAX_DIST = 8;

            while (calcs.Count < planets.Length)
            {
                SimpleCalc other = calcGenerator.GenerateCalc(false);
                int dist = Mathf.Abs(other.getResult() - thisRes);
                // Keeps only results that differ from the answer by 1 to 8 and are not already in
                // the list. For an answer of 24, that is any result from 16 to 32 except 24. The
                // loop keeps generating until enough calculations pass.
                if (dist != 0 && dist <= MAX_DIST && !calcs.Contains(other))
                    calcs.Add(other);
            }

            // Shuffles the list so the correct calculation does not always land on the first
            // planet.
            ArrayUtils.randomizeList(ref calcs);

            for (int i = 0; i < planets.Length; i++)
            {
                Planet planet = planets[i];
                planet.firstNumber.currentNumber = calcs[i].FirstTerm;
                planet.secondNumber.currentNumber = calcs[i].SecondTerm;

                planet.setCurrentChildIndex(planetRandom.getRandom(false));
                SpriteRenderer[] allC = planet.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer r in allC)
                {
                    Color c = r.color;
                    c.a = 1f;
                    r.color = c;
                }
                // From(14f) starts each planet at x 14 and moves it to its saved x. The delay
                // staggers them, e.g. the third planet starts 0.1 s later.
                planet.transform.DOMoveX(positions[i], 0.5f).From(14f)
                    .SetEase(Ease.OutExpo).SetDelay(i * 0.05f);
            }

            // The rocket shows the answer the player must match.
            rocket.Number.currentNumber = thisRes;

            RegisterQuestion(false);
            canClick = true;
            asked++;
            Debug.Log(currentCalc);
        }
    }
}

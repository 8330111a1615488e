/*
 * Runs a word game along a series of path points. Each round a random word is spawned at the next
 * point, and the clickable answer stars take the same star look. The player must pick the star
 * whose inner picture names the part hidden in the word. A right pick flies the star to the word
 * and plays a particle effect; when the effect ends, the old word fades and moves on while DoAsk
 * spawns the next one. The game ends once every path point has been used.
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using UnityEngine;

namespace Games.Cap6.Game1
{
    public class StarWordGame : Clasa2MainGameScript<string>
    {
        public AudioClip goodFXClip;
        public AudioClip badFXClip;

        public ParticleSystemEvent starsFX;
        public Transform[] path;
        public ObjectSequence wordSequencePrefab;
        public ObjectSequence[] answerStars;

        /// <summary>
        /// Draws random child indices of wordSequencePrefab, one word for each path point.
        /// </summary>
        private Randomizer wordRandom;
        private bool canClick = true;
        /// <summary>
        /// Index of the next path point. DoAsk increments it right after placing a word, so the
        /// current word sits at path[pointIndex - 1].
        /// </summary>
        private int pointIndex = 0;
        private ObjectSequence wordSequence;
        private GameObject group;
        /// <summary>
        /// Appearance index applied to the word's star and to all answer stars; it grows by one
        /// each round.
        /// </summary>
        private int starIndex = 0;

        private SoundClip goodFXSoundClip;
        private SoundClip badFXSoundClip;

        public void Start()
        {
            SoundManager.reset();
            goodFXSoundClip = SoundManager.getInstance().addSound(goodFXClip, "SFX");
            badFXSoundClip = SoundManager.getInstance().addSound(badFXClip, "SFX");

            wordRandom = new Randomizer(wordSequencePrefab.children, false);

            foreach (ObjectSequence c in answerStars)
            {
                SequenceMouseEvent sme = c.gameObject.AddComponent<SequenceMouseEvent>();
                sme.MouseEvent += OnStarClick;
            }
            DoAsk();
        }

        private void OnStarClick(ObjectSequence target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_UP && canClick)
            {
                // GetComponentsInChildren returns the star's own ObjectSequence first, so index 1
                // reads the nested sequence that shows the star's picture.
                string selectedItemName = target.GetComponentsInChildren<ObjectSequence>()[1].CurrentChild.name;
                string askedItemName = group.name;

                if (selectedItemName == askedItemName)
                {
                    Debug.Log("Good!");
                    goodFXSoundClip.Play();

                    Vector3 defPosition = target.transform.position;

                    target.transform.DOMove(wordSequence.transform.position, 0.5f).OnComplete(() =>
                    {
                        target.transform.position = defPosition;
                        // DoAsk has already advanced pointIndex, so minus one gives the point
                        // where the current word stands.
                        ParticleSystemEvent cParticle = Instantiate(starsFX, path[pointIndex - 1].position, Quaternion.identity);
                        cParticle.ParticleSystemDone += StarWordGame_ParticleSystemDone;
                        group.SetActive(true);
                    });
                    RegisterAnswer(true, selectedItemName);
                    // Blocks further clicks until DoAsk opens the next round.
                    canClick = false;
                    return;
                }
                // A repeated wrong pick is neither recorded nor sounded.
                if (IsUniqueBadAnswer(selectedItemName))
                {
                    RegisterAnswer(false, selectedItemName);
                    badFXSoundClip.Play();
                    Debug.Log("BAD!");
                }
            }
        }

        private void StarWordGame_ParticleSystemDone(ParticleSystemEvent target)
        {
            // True once a word has been placed on the last path point, e.g. after the fifth round
            // with 5 points.
            if (pointIndex >= path.Length)
            {
                Debug.Log("Game done!");
                if (wordSequence != null)
                    Destroy(wordSequence.gameObject);
                die();
            }
            else
            {
                foreach (SpriteRenderer c in wordSequence.CurrentChild.GetComponentsInChildren<SpriteRenderer>())
                    c.DOFade(0, 0.5f);

                wordSequence.transform.DOMove(path[pointIndex].position, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    DoAsk();
                });
            }
        }

        private void DoAsk()
        {
            // Spawns a fresh copy each round; the previous copy stays behind, faded out.
            wordSequence = Instantiate(wordSequencePrefab, path[pointIndex].position, Quaternion.identity);

            wordSequence.setCurrentChildIndex(wordRandom.getRandom(false));
            foreach (SpriteRenderer r in wordSequence.CurrentChild.GetComponentsInChildren<SpriteRenderer>())
            {
                Color c = r.color;
                c.a = 0;
                r.color = c;
                // Raises each sprite two sorting steps above its prefab value.
                r.sortingOrder = r.sortingOrder + 2;
                // Sprites start transparent and fade in after a one-second delay, which lets the
                // previous word's half-second move finish first.
                r.DOFade(1, 0.5f).SetDelay(1);
            }

            wordSequence.CurrentChild.GetComponentInChildren<ObjectSequence>().setCurrentChildIndex(starIndex);

            foreach (ObjectSequence c in answerStars)
                c.setCurrentChildIndex(starIndex);

            // The part name is the child name before the first underscore, e.g. "x_2" gives "x".
            // It must match a child of the word and the name of a star's picture.
            string objName = wordSequence.CurrentChild.name.Split('_')[0];
            Debug.Log("Asking for: " + objName);

            group = getChildWithName(objName);
            if (group == null)
                Debug.LogError("Can't find object with name <" + objName + ">");
            else
                group.SetActive(false);

            RegisterQuestion(false);
            canClick = true;
            pointIndex++;

            starIndex++;
        }

        private GameObject getChildWithName(string childName)
        {
            Transform tr = wordSequence.CurrentChild.transform;

            int count = tr.childCount;

            for (int i = 0; i < count; i++)
            {
                GameObject child = tr.GetChild(i).gameObject;

                if (child.name == childName)
                    return child;
            }

            return null;
        }
    }
}

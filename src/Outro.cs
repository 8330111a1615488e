/*
 * Shows zero to three stars for the last score and then leaves the game. The score comes from
 * Clasa2ScoreHolder unless testing is set. Every star scales in with a staggered delay, and each
 * earned star switches its sequence child, plays a sound and spawns particles after that same
 * delay. Next returns to Clasa2_DataHolder.lastSceneName in the digital build, or dispatches a
 * navigation start event toward CAPITOL otherwise.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Interface.Events;
using EduUtils.Interface.Navigation;
using EduUtils.Sound;
using EduUtils.Visual;
using System.Collections;
using UnityEngine;

public class Outro : MonoBehaviour
{
    [Header("References")]
    public ParticleSystemCleaner starsFX;
    public AudioClip starFXClip;
    public GameObject nextButton;
    public ObjectSequence[] starSequence;

    [Header("Settings")]
    public bool testing = false;
    public bool isDigitalVersion = false;
    [Range(0, 100), SerializeField]
    private int SCORE = 0;
    public Ease EASY_TYPE = Ease.Linear;
    public float SCALE_DURATION = 0.5f;
    public float SCALE_END_VALUE = 1f;

    /// <summary>
    /// The star count is a score's position in this array, so only these four scores light stars.
    /// </summary>
    private readonly int[] scores = { 0, 50, 75, 100 };
    private SoundClip starFXSoundClip;
    private const int STAR_INDEX = 1;
    private const float SCALE_DELAY_FACTOR = 0.5f;
    private const int MIDDLE_INDEX = 1;
    private const float MIDDLE_SCALE_END_VALUE = 1.10f;

    public void Start()
    {
        // Registered once under SFX and replayed for each earned star.
        starFXSoundClip = SoundManager.getInstance().addSound(starFXClip, "SFX");
        nextButton.GetOrAddComponent<MouseEventSystem>().MouseEvent += DoNext;
        DisplayStars();
    }

    public void DisplayStars()
    {
        if (!testing)
        {
            SCORE = Clasa2ScoreHolder.LastScore;
        }

        // A score of 75 gives 2 stars and 0 gives none; a score not in the array gives -1, which
        // lights no star.
        int stars = System.Array.IndexOf(scores, SCORE);

        for (int i = 0; i < starSequence.Length; ++i)
        {
            // Delays of 0, 0.5 and 1.0 seconds stagger three stars; the middle one grows to 1.10.
            float starDelay = SCALE_DELAY_FACTOR * i;
            starSequence[i].transform.DOScale((i == MIDDLE_INDEX ? MIDDLE_SCALE_END_VALUE : SCALE_END_VALUE), SCALE_DURATION).SetEase(EASY_TYPE).SetDelay(starDelay);

            if (i < stars)
            {
                starSequence[i].setCurrentChildIndex(STAR_INDEX);
                StartCoroutine(SoundManager.getInstance().PlayWithDelay(starFXSoundClip, starDelay));
                StartCoroutine(DoSpawnStars(starSequence[i].transform, starDelay));
            }
        }
    }

    private IEnumerator DoSpawnStars(Transform target, float delay)
    {
        yield return new WaitForSeconds(delay);
        // The effect uses this object's rotation, not the star's.
        Instantiate(starsFX, target.position, transform.rotation);
    }

    private void DoNext(GameObject target, MouseEventType type)
    {
        //NOTE: changed so it can work for both capitol connection and when testing directly the game
        if (type == MouseEventType.CLICK)
        {
            if (Navigator.getInstance().isLoading)
                return;

            if (isDigitalVersion)
            {
                string sceneName = Clasa2_DataHolder.lastSceneName;
                Navigator.getInstance().LoadLevel(sceneName);
            }
            else
            {
                NavigationEventParams nav = new NavigationEventParams(NavigationEventParams.EventType.START, NavigationEventParams.NavigationTargetType.CAPITOL, "");
                NavigationEventSystem.getInstance().dispatchNavivigationStartEvent(nav);
            }
        }
    }
}

/*
 * Singleton that fades a sprite's material in and out. Awake destroys any second instance's
 * GameObject. While ACTIVE, Update starts a new Fade whenever none is running, so alpha swings
 * between the material's original colour and transparent, one direction every fadeTime seconds.
 * INACTIVE stops the fade and holds the sprite transparent. The faded flag keeps its value, so the
 * next activation continues from the last finished direction.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Fader : MonoBehaviour
{
    public float fadeTime = 1f;

    Color solidColor;
    Color fadedColor;
    bool fading = false;
    /// <summary>
    /// Flipped only when a fade completes; it picks the next fade's direction: false fades out,
    /// true fades in.
    /// </summary>
    bool faded = false;
    Renderer myRenderer;

    public FaderState CurrentState { get => currentState; }

    [SerializeField, ReadOnly]
    FaderState currentState;

    public static Fader Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        // Compared with this as well, so a repeated Awake on the same instance does not destroy
        // itself.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        myRenderer = GetComponent<Renderer>();
        solidColor = myRenderer.material.color;
        Color tmp = solidColor;
        tmp.a = 0; //* set alpha to 0
        // Same colour with alpha 0, so only transparency changes during a fade.
        fadedColor = tmp;
    }

    // Update is called once per frame
    void Update()
    {
        if (CurrentState == FaderState.INACTIVE)
        {
            // Runs every frame while INACTIVE, cutting off any fade in progress.
            StopAllCoroutines();
            fading = false;
            myRenderer.material.color = fadedColor;
        }
        else
        {
            if (fading == false)
                StartCoroutine(Fade());
        }
    }

    System.Collections.IEnumerator Fade()
    {
        fading = true;
        Color fromColor = faded ? fadedColor : solidColor;
        Color toColor = faded ? solidColor : fadedColor;
        for (float t = 0f; t < fadeTime; t += Time.deltaTime)
        {
            // With fadeTime 1, at t 0.5 the colour is halfway between the two ends.
            myRenderer.material.color = Color.Lerp(fromColor, toColor, t / fadeTime);
            yield return null;
        }
        fading = false;
        faded = !faded;
    }

    public void SetPosition(Transform targetPos)
    {
        transform.position = targetPos.position;
    }

    public void SetFaderState(FaderState state)
    {
        currentState = state;
    }

    public enum FaderState
    {
        ACTIVE,
        INACTIVE
    }
}

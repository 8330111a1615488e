/*
 * Flies the rocket along a curved path to a chosen planet's runway while shrinking it, lands it,
 * raises OnLandingDone, then fades it out. RocketReset restores the position, rotation and scale
 * saved in Awake and fades the rocket back in. Fly must run before landing, since the event passes
 * the planet stored there.
 */
using DG.Tweening;
using EduUtils.Visual;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Games.Cap6.Game3
{
    public class Rocket : MonoBehaviour
    {
        public event UnityAction<Planet> OnLandingDone;

        public PathType pathType = PathType.CatmullRom;
        public PathMode pathMode = PathMode.TopDown2D;
        public float offset = 10;
        public float flyDuration;
        public float scaleValue = 0.25f;
        public float runwayOffset = 1;

        /// <summary>
        /// Looks up the display on every access, inactive ones included, so it still works after
        /// NumberState(false).
        /// </summary>
        public ObjectSequenceNumberDisplay Number { get { return GetComponentInChildren<ObjectSequenceNumberDisplay>(true); } set { } }

        private Vector3 defaultPosition;
        private Vector3 defaultScale;
        private Vector3 defaultRotation;

        private Planet selectedPlanet;

        public void Awake()
        {
            defaultPosition = transform.position;
            defaultRotation = transform.rotation.eulerAngles;
            defaultScale = transform.localScale;
        }

        public void Fly(Planet destinationPlanet)
        {
            selectedPlanet = destinationPlanet;

            Vector3 endPosition = destinationPlanet.Runway.position;
            // The apex sits above the midpoint, e.g. start (0, 0) and runway (4, 2) with offset 10
            // give (2, 11).
            Vector3 upPosition = new Vector3((transform.position.x + endPosition.x) / 2, (transform.position.y + endPosition.y) / 2 + offset, 0);

            Vector3 startPosition = transform.position;

            Vector3[] path = new Vector3[] { startPosition, upPosition, endPosition };

            transform.DOPath(path, flyDuration, pathType, pathMode, 100, Color.red).OnComplete(Landing);
            // Runs alongside the path, so the rocket reaches scaleValue as it arrives.
            transform.DOScale(scaleValue, flyDuration);
        }

        public void NumberState(bool active)
        {
            Number.gameObject.SetActive(active);
        }

        public void RocketReset()
        {
            transform.position = defaultPosition;
            transform.eulerAngles = defaultRotation;
            transform.localScale = defaultScale;
            // Passing true includes inactive sprites, so everything faded by RocketHide comes
            // back.
            var allChildren = transform.GetComponentsInChildren<SpriteRenderer>(true);

            foreach (var c in allChildren)
                c.DOFade(1, 0.5f);
        }

        private IEnumerator RocketHide(float delay)
        {
            yield return new WaitForSeconds(delay);
            var allChildren = transform.GetComponentsInChildren<SpriteRenderer>(true);

            foreach (var c in allChildren)
                c.DOFade(0, 0.5f);
        }

        private void Landing()
        {
            transform.DORotate(Vector3.zero, 0.5f);
            // The final drop goes runwayOffset below the runway point and starts after the 0.5 s
            // rotation.
            Vector3 newPosition = new Vector3(transform.position.x, transform.position.y - runwayOffset, 0);

            transform.DOMove(newPosition, 0.5f).SetDelay(0.5f).OnComplete(() =>
           {
               // Fired before the hide, so listeners start their effects while the rocket is still
               // visible; it fades out one second later.
               OnLandingDone?.Invoke(selectedPlanet);
               StartCoroutine(RocketHide(1));
           });
        }
    }
}

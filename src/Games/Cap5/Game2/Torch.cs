/*
 * Makes a clickable torch that reports its letter, lengthens its flame on hover and can fly to a
 * point and back. Start finds the particle systems and the letter sequence and subscribes to mouse
 * events. TorchTrigger raises TorchTriggered on a press and swaps particle lifetimes on enter and
 * exit.
 */
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Visual;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

namespace Games.Cap5.Game2
{
    public class Torch : MonoBehaviour
    {
        public float defaultSize;
        public float triggerSize;

        public ParticleSystem fire;
        public ParticleSystem smoke;

        private ObjectSequence letter;

        public event UnityAction<string, Torch> TorchTriggered;

        private void Start()
        {
            // Replaces the inspector fields with the first two ParticleSystems found on this
            // object and its children, so fire must come before smoke in the hierarchy.
            fire = GetComponentsInChildren<ParticleSystem>()[0];
            smoke = GetComponentsInChildren<ParticleSystem>()[1];
            letter = GetComponent<ObjectSequence>();

            gameObject.GetOrAddComponent<MouseEventSystem>().MouseEvent += TorchTrigger;
        }

        private void TorchTrigger(GameObject target, MouseEventType type)
        {
            if (type == MouseEventType.MOUSE_DOWN)
            {
                if (TorchTriggered != null) TorchTriggered(letter.CurrentChild.name, this);
            }

            if (type == MouseEventType.ENTER)
            {
                var fireMain = fire.main;
                var smokeMain = smoke.main;
                fireMain.startLifetime = triggerSize;
                smokeMain.startLifetime = triggerSize;
            }

            if (type == MouseEventType.EXIT)
            {
                var fireMain = fire.main;
                var smokeMain = smoke.main;
                fireMain.startLifetime = defaultSize;
                smokeMain.startLifetime = defaultSize;
            }
        }

        public void Move(Vector3 position)
        {
            Vector3 origPosition = transform.position;
            // Both tweens start now, but the return one waits 1.5 s. The torch arrives at 0.5 s,
            // its letter fades out by 1.0 s, then the torch flies back from 1.5 s and the letter
            // fades in.
            transform.DOMove(position, 0.5f).OnComplete(() =>
            {
                letter.CurrentChild.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f);
            });
            transform.DOMove(origPosition, 0.5f).SetDelay(1.5f).OnComplete(() =>
            {
                letter.CurrentChild.GetComponent<SpriteRenderer>().DOFade(1f, 0.5f);
            });
        }
    }
}

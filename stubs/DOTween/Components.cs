// Stand-in for DOTween Pro's components (ABSAnimationComponent, DOTweenAnimation, DOTweenPath): the scene sets their fields, and the animation's tween is made in Awake.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public Tween tween;

        public abstract void DOPlayBackwards();
        public abstract void DOPlayForward();
        public abstract void DORewind();
    }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : ABSAnimationComponent
    {
        /// <summary>
        /// This enum has only three of DOTweenAnimation's types, while DOTween Pro's also has
        /// others such as LocalMove, Rotate, Color and Fade.
        /// </summary>
        public enum AnimationType
        {
            None,
            Move,
            Scale
        }

        public AnimationType animationType;
        public Vector3 endValueV3;
        public float duration = 1f;
        public int loops = 1;
        public LoopType loopType;
        public bool autoPlay = true;
        public bool autoKill = true;

        void Awake()
        {
            switch (animationType)
            {
                case AnimationType.Move: tween = transform.DOMove(endValueV3, duration); break;
                case AnimationType.Scale: tween = transform.DOScale(endValueV3, duration); break;
                default: return;
            }
            tween.SetLoops(loops, loopType);
            tween.autoKill = autoKill;
            tween.playing = autoPlay;
        }

        // Plays a paused tween; one that is playing or finished goes on as it is.
        public void DOPlay()
        {
            if (tween != null && !tween.killed && !tween.complete) tween.playing = true;
        }

        public override void DOPlayBackwards() => Play(true);
        public override void DOPlayForward() => Play(false);

        public override void DORewind()
        {
            if (tween == null || tween.killed) return;
            tween.playing = false;
            tween.complete = false;
            tween.position = 0f;
            if (tween.started) tween.Goto(0f);
        }

        public void DOKill()
        {
            tween?.Kill();
        }

        void Play(bool backwards)
        {
            if (tween == null || tween.killed) return;
            tween.backwards = backwards;
            tween.complete = false;
            tween.delayLeft = tween.delay;
            tween.playing = true;
        }
    }

    public class DOTweenPath : MonoBehaviour
    {
        public List<Vector3> wps = new List<Vector3>();
    }
}

namespace DG.Tweening.Plugins
{
    /// <summary>
    /// This namespace holds no types here, unlike DOTween's, which holds the plugin types.
    /// </summary>
    static class Placeholder
    {
    }
}

namespace DG.Tweening.Plugins.Core
{
    static class Placeholder
    {
    }
}

namespace DG.Tweening.Plugins.Options
{
    static class Placeholder
    {
    }
}

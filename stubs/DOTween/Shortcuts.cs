// Stand-in for DOTween's shortcut extensions on Transform and SpriteRenderer, with DOKill by target.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Full3D,
        TopDown2D
    }

    public enum RotateMode
    {
        LocalAxisAdd
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            Tweener.Make(target, () => target.position.x, v => target.position = new Vector3(v, target.position.y, target.position.z), endValue, duration, Tweener.Lerp);

        /// <summary>
        /// snapping is ignored here, while DOTween rounds the tweened value to whole numbers when
        /// it is true.
        /// </summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Tweener.Make(target, () => target.position.y, v => target.position = new Vector3(target.position.x, v, target.position.z), endValue, duration, Tweener.Lerp);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Tweener.Make(target, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration, Tweener.Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);

        // Each axis turns the short way: from 0 to -5 is 5 degrees, not 355.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Make(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration,
                (a, b, t) => new Vector3(a.x + DeltaAngle(a.x, b.x) * t, a.y + DeltaAngle(a.y, b.y) * t, a.z + DeltaAngle(a.z, b.z) * t));

        /// <summary>
        /// mode is ignored here and the turn is always taken about the object's own axes, as
        /// LocalAxisAdd does; DOTween's RotateMode also has Fast, FastBeyond360 and WorldAxisAdd.
        /// </summary>
        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode) =>
            Blendable(target, byValue, duration, turn => target.rotation = Quaternion.Mul(target.rotation, turn));

        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode) =>
            Blendable(target, byValue, duration, turn => target.localRot = Quaternion.Mul(target.localRot, turn));

        /// <summary>
        /// The shake here follows a fixed circle whose phase randomness only shifts, so it is the
        /// same every time, unlike DOTween, which shakes in random directions.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f) =>
            Around(target, duration, () => target.position, v => target.position = v, (start, t) =>
            {
                float angle = (float)(t * vibrato * duration * 2 * Math.PI) + randomness;
                return Vector3.Add(start, Vector3.Mul(new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle)), strength * (1f - t)));
            });

        /// <summary>
        /// elasticity is ignored here; in DOTween it sets how far the punch swings back past the
        /// start.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Around(target, duration, () => target.position, v => target.position = v,
                (start, t) => Vector3.Add(start, Vector3.Mul(punch, Punch(t, vibrato))));

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10) =>
            Around(target, duration, () => target.eulerAngles, v => target.eulerAngles = v,
                (start, t) => Vector3.Add(start, Vector3.Mul(punch, Punch(t, vibrato))));

        // Moves in a line to the end while hopping numJumps arcs of height jumpPower.
        public static Tween DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            Tweener.Make(target, () => target.position, v => target.position = v, endValue, duration, (a, b, t) =>
                Vector3.Add(Vector3.LerpUnclamped(a, b, t), new Vector3(0f, jumpPower * Math.Abs((float)Math.Sin(Math.PI * t * Math.Max(numJumps, 1))), 0f)));

        // Starts at the current position and passes through the waypoints; the ease runs over the whole path.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            List<Vector3> points = new List<Vector3>();
            Tweener tweener = new Tweener(target, duration);
            tweener.begin = () =>
            {
                points.Clear();
                points.Add(target.position);
                points.AddRange(path);
            };
            tweener.apply = p => target.position = PathPoint(points, Math.Clamp(p, 0f, 1f), pathType);
            return tweener;
        }

        public static int DOKill(this Component target) => DOTween.Kill(t => ReferenceEquals(t.target, target));

        internal static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d <= -180f) d += 360f;
            return d;
        }

        static float Punch(float t, int vibrato) =>
            (float)Math.Sin(Math.PI * t * (vibrato + 1)) * (vibrato > 0 ? 1f - t : 1f);

        static Tweener Around(Transform target, float duration, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, float, Vector3> at)
        {
            Vector3 start = Vector3.zero;
            Tweener tweener = new Tweener(target, duration);
            tweener.begin = () => start = getter();
            tweener.apply = p => setter(p >= 1f ? start : at(start, p));
            return tweener;
        }

        // Adds only the part of the turn not yet applied, so it blends with other rotations.
        static Tweener Blendable(Transform target, Vector3 byValue, float duration, Action<Quaternion> turnBy)
        {
            float applied = 0f;
            Tweener tweener = new Tweener(target, duration);
            tweener.begin = () => applied = 0f;
            tweener.apply = p =>
            {
                turnBy(Quaternion.FromEuler(Vector3.Mul(byValue, p - applied)));
                applied = p;
            };
            return tweener;
        }

        /// <summary>
        /// Each waypoint segment gets an equal share of the time whatever its length, unlike
        /// DOTween, which moves at constant speed along the path's length; pathMode, resolution and
        /// gizmoColor are ignored.
        /// </summary>
        static Vector3 PathPoint(List<Vector3> points, float t, PathType pathType)
        {
            int segments = points.Count - 1;
            if (segments <= 0) return points[0];
            float scaled = t * segments;
            int i = Math.Min((int)scaled, segments - 1);
            float u = scaled - i;
            if (pathType == PathType.Linear) return Vector3.LerpUnclamped(points[i], points[i + 1], u);
            Vector3 p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, segments)];
            float u2 = u * u, u3 = u2 * u;
            return new Vector3(
                CatmullRom(p0.x, p1.x, p2.x, p3.x, u, u2, u3),
                CatmullRom(p0.y, p1.y, p2.y, p3.y, u, u2, u3),
                CatmullRom(p0.z, p1.z, p2.z, p3.z, u, u2, u3));
        }

        static float CatmullRom(float p0, float p1, float p2, float p3, float u, float u2, float u3) =>
            0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Tweener.Make(target, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, duration, Tweener.Lerp);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            Tweener.Make(target, () => target.color, v => target.color = v, endValue, duration, Color.LerpUnclamped);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            Tweener.Make(target, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, duration, Tweener.Lerp);
    }
}

using DG.Tweening;
using UnityEngine;

namespace EduUtils.Visual.FadeScreen
{
    /// <summary>
    /// A full-screen cover on a sorting layer. FadeInOut covers the screen over its first time and
    /// raises VISIBLE, then clears it over its second time and raises INVISIBLE.
    /// </summary>
    public class FadeScreen : MonoBehaviour
    {
        public delegate void FadeDeleage(FadeScreen target, FadeState state);

        public event FadeDeleage FadeEvent;

        private SpriteRenderer cover;

        public static FadeScreen CreateFadeScreen(FadeState initialState, string sortingLayerName)
        {
            GameObject go = new GameObject("FadeScreen");
            FadeScreen screen = go.AddComponent<FadeScreen>();
            screen.cover = go.AddComponent<SpriteRenderer>();
            screen.cover.sortingLayerName = sortingLayerName;
            screen.SetAlpha(initialState == FadeState.VISIBLE ? 1f : 0f);
            return screen;
        }

        public void FadeInOut(float duration = 0.5f, float clearDuration = 0.5f)
        {
            cover.DOKill();
            cover.DOFade(1f, duration).SetEase(Ease.Linear).OnComplete(() =>
            {
                FadeEvent?.Invoke(this, FadeState.VISIBLE);
                cover.DOFade(0f, clearDuration).SetEase(Ease.Linear).OnComplete(() => FadeEvent?.Invoke(this, FadeState.INVISIBLE));
            });
        }

        /// <summary>
        /// Stops the running fade at once in the given state; no later event comes from it.
        /// </summary>
        public void KillFade(FadeState state, bool raiseEvent = false)
        {
            cover.DOKill();
            SetAlpha(state == FadeState.VISIBLE ? 1f : 0f);
            if (raiseEvent)
                FadeEvent?.Invoke(this, state);
        }

        private void SetAlpha(float alpha)
        {
            Color c = cover.color;
            c.a = alpha;
            cover.color = c;
        }
    }
}

using DG.Tweening;
using DG.Tweening.Plugins.Options;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// Extension methods that tween or fade Unity UI elements through DOTween.
/// </summary>
public static class TweenExtensions
{
    public static Tweener DOWidth(this RectTransform target, float endValue, float duration)
    {
        // Resizes through SetSizeWithCurrentAnchors, so stretched anchors keep their anchor points
        // and the size delta is adjusted to match.
        return DOTween.To(() => target.rect.width, (w) => target.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w), endValue, duration)
            .SetTarget(target);
    }

    public static Tweener DOHeight(this RectTransform target, float endValue, float duration)
    {
        return DOTween.To(() => target.rect.height, (h) => target.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h), endValue, duration)
            .SetTarget(target);
    }


    /// <summary>
    /// Fade a canvas group in or out.
    /// </summary>
    public static void ShowSmooth(this CanvasGroup target, bool show = true, float duration = 0.5f, Action<bool> whenDone = null)
    {
        float endValue = show ? 1 : 0;

        float initialVal = target.alpha;

        // if it's currently hidden
        if (!target.gameObject.activeSelf)
        {
            // An inactive object counts as fully hidden, so showing it always fades from 0 even if
            // its stored alpha is 1.
            initialVal = 0;
        }

        // already same value, and no running fade will move it
        if (initialVal == endValue && !DOTween.IsTweening(target))
        {
            return;
        }


        Tweener tween = null;

        // tween currently playing
        if (DOTween.IsTweening(target))
        {
            var tweens = DOTween.TweensByTarget(target);
            // Only the first tween on this group is reused, and the cast assumes it is a Tweener.
            tween = (Tweener)tweens[0];
        }

        if (duration == 0)
        {
            if (tween != null)
            {
                // Kill(false) stops the running fade without firing its OnComplete, so only this
                // branch's callback runs.
                tween.Kill(false);
            }

            target.alpha = endValue;

            // end of tween always hides if end value is 0
            target.gameObject.SetActive(show);
            whenDone?.Invoke(show);
            return;
        }

        target.gameObject.SetActive(true);

        if (tween != null)
        {
            // Retargets the running fade from its current value, so its OnComplete still decides
            // visibility and reports the result, to this caller too.
            tween.ChangeEndValue(endValue, true);
            var earlierDone = tween.onComplete;
            tween.OnComplete(() =>
            {
                earlierDone?.Invoke();
                whenDone?.Invoke(target.alpha == 1);
            });
        }
        else
        {
            target.DOFade(endValue, duration).OnComplete(() =>
            {
                // Checks the final alpha rather than the requested direction, so a fade retargeted
                // mid-way is handled correctly.
                if (target.alpha == 0)
                {
                    target.gameObject.SetActive(false);
                }

                whenDone?.Invoke(target.alpha == 1);
            });
        }
    }
}

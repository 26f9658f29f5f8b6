using DG.Tweening;
using UnityEngine;

public static class AnimationUtils
{
    /// <summary>
    /// Squashes a shot cell count times: down by strength and back, each squash taking duration.
    /// </summary>
    public static void AnimateCell(CellKeeper cell, float duration, float strength, int count)
    {
        Transform target = cell.transform;
        target.DOKill(true);
        Vector3 defaultScale = target.localScale;

        Sequence seq = DOTween.Sequence();
        for (int i = 0; i < count; i++)
        {
            seq.Append(target.DOScale(defaultScale * (1f - strength / 2f), duration / 2f).SetEase(Ease.OutSine));
            seq.Append(target.DOScale(defaultScale, duration / 2f).SetEase(Ease.InSine));
        }
    }

    /// <summary>
    /// Grows the object from zero to its scale after delay.
    /// </summary>
    public static void ScaleAnimation(Transform target, float delay)
    {
        target.DOKill(true);
        Vector3 defaultScale = target.localScale;
        target.localScale = Vector3.zero;
        target.DOScale(defaultScale, 0.3f).SetDelay(delay).SetEase(Ease.OutBack);
    }
}

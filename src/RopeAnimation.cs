/*
 * On enable, drops the rect from 450 units above its current place to ServerPos, dipping 20 below
 * it, bouncing 20 above and settling, 1.3 s in total.
 */
using DG.Tweening;
using UnityEngine;

public class RopeAnimation : MonoBehaviour
{
    public float ServerPos;

    private RectTransform _rect;

    public void OnEnable()
    {
        _rect = GetComponent<RectTransform>();
        _rect.DOComplete(false);
        _rect.anchoredPosition += Vector2.up * 450;
        Sequence seq = DOTween.Sequence();
        seq.Append(_rect.DOAnchorPosY(ServerPos - 20, 0.5f).SetEase(Ease.OutSine));
        seq.Append(_rect.DOAnchorPosY(ServerPos + 20, 0.4f).SetEase(Ease.OutSine));
        seq.Append(_rect.DOAnchorPosY(ServerPos, 0.4f).SetEase(Ease.OutSine));
    }
}

/*
 * On each enable, grows the object from 0.4 to full scale with an overshoot, unless its last
 * growth is still playing.
 */
using DG.Tweening;
using UnityEngine;

public class PopupAppereanceAnimation : MonoBehaviour
{
    private Sequence seq;
    private void OnEnable()
    {
        if (seq != null && seq.IsPlaying())
        {
            return;
        }

        seq = DOTween.Sequence();
        transform.localScale = Vector3.one * 0.4f;
        seq.Append(transform.DOScale(Vector3.one * 1, 0.3f).SetEase(Ease.OutBack));
    }
}

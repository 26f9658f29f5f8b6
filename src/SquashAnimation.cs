/*
 * Plays a damped squash-and-stretch on click. Two DOTween sequences, one on X scale and one on Y,
 * run side by side from the current local scale and always settle back to it. The coroutine only
 * queues the tweens and then reports the animation finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
 
public class SquashAnimation : ClicableAnimation
{
    public bool isVerticale;

    public AppearChar AppearChar;

    protected override void OnClick()
    {
        StartCoroutine(IAnimation());
    }

    protected override void UpdateAnimation(float currentTime)
    {

    }

    private IEnumerator IAnimation()
    {
        if (AppearChar != null)
        {
            AppearChar.Appear();
        }

        // direction flips the sign of every offset, so with isVerticale set X grows while Y
        // shrinks, instead of the reverse.
        var direction = 1.0f;
       
        if (isVerticale)
        {
            direction = -1f;
        }

        var seqX =  DOTween.Sequence();
        var seqY = DOTween.Sequence();
        var defaultScale = transform.localScale;
        // Each axis alternates offset and rest in six 0.2 s steps, 1.2 s in all. With x = 1 and
        // direction 1, X goes 0.9, 1, 0.95, 1, 0.975, 1, while Y mirrors it at 1.1, 1.05 and
        // 1.025.
        seqX.Append(transform.DOScaleX(defaultScale.x - 0.1f * direction, 0.2f));
        seqX.Append(transform.DOScaleX(defaultScale.x + 0f* direction, 0.2f));
        seqX.Append(transform.DOScaleX(defaultScale.x - 0.05f* direction, 0.2f));
        seqX.Append(transform.DOScaleX(defaultScale.x + 0f* direction, 0.2f));
        seqX.Append(transform.DOScaleX(defaultScale.x - 0.025f* direction, 0.2f));
        seqX.Append(transform.DOScaleX(defaultScale.x + 0f* direction, 0.2f));

        seqY.Append(transform.DOScaleY(defaultScale.y + 0.1f * direction, 0.2f));
        seqY.Append(transform.DOScaleY(defaultScale.y + 0f * direction, 0.2f));
        seqY.Append(transform.DOScaleY(defaultScale.y + 0.05f * direction, 0.2f));
        seqY.Append(transform.DOScaleY(defaultScale.y + 0f * direction, 0.2f));
        seqY.Append(transform.DOScaleY(defaultScale.y + 0.025f * direction, 0.2f));
        seqY.Append(transform.DOScaleY(defaultScale.y + 0f * direction, 0.2f));

        // Called as soon as the tweens are queued, before they have played.
        FinishedAnimation();
        yield break;
    }
}

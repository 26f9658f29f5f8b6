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

        var isVerticalMultiplier = 1.0f;
       
        if (isVerticale)
        {
            isVerticalMultiplier = -1f;
        }

        var seq =  DOTween.Sequence();
        var seq1 = DOTween.Sequence();
        var defaultScale = transform.localScale;
        seq.Append(transform.DOScaleX(defaultScale.x - 0.1f * isVerticalMultiplier, 0.2f));
        seq.Append(transform.DOScaleX(defaultScale.x + 0f* isVerticalMultiplier, 0.2f));
        seq.Append(transform.DOScaleX(defaultScale.x - 0.05f* isVerticalMultiplier, 0.2f));
        seq.Append(transform.DOScaleX(defaultScale.x + 0f* isVerticalMultiplier, 0.2f));
        seq.Append(transform.DOScaleX(defaultScale.x - 0.025f* isVerticalMultiplier, 0.2f));
        seq.Append(transform.DOScaleX(defaultScale.x + 0f* isVerticalMultiplier, 0.2f));

        seq1.Append(transform.DOScaleY(defaultScale.y + 0.1f * isVerticalMultiplier, 0.2f));
        seq1.Append(transform.DOScaleY(defaultScale.y + 0f * isVerticalMultiplier, 0.2f));
        seq1.Append(transform.DOScaleY(defaultScale.y + 0.05f * isVerticalMultiplier, 0.2f));
        seq1.Append(transform.DOScaleY(defaultScale.y + 0f * isVerticalMultiplier, 0.2f));
        seq1.Append(transform.DOScaleY(defaultScale.y + 0.025f * isVerticalMultiplier, 0.2f));
        seq1.Append(transform.DOScaleY(defaultScale.y + 0f * isVerticalMultiplier, 0.2f));

        FinishedAnimation();
        yield break;
    }
}

using DG.Tweening;
using UnityEngine;

public class SimpleEyes : MonoBehaviour
{
    [SerializeField] private Spine.Unity.SkeletonAnimation _eyes;
    [SerializeField] private Animations.Spine.SpineAnimationConfig _animationConfig;
    private Sequence _sequence;

    /// <summary>
    /// Спавнит глаза в позиции pos, начинает играть с задержкой от 0. 
    /// А если задан objectToAppear - появление этого объекта
    /// </summary>
    public void Play(Vector3 pos, Transform objectToAppear = null, float delay = 0f)
    {
        transform.position = pos;
        PlayHit(delay, objectToAppear);
    }

    private void PlayHit(float delay, Transform objectToAppear)
    {
        // Eyes start at zero scale so they stay invisible until the delayed grow step.
        _eyes.transform.localScale = Vector3.zero;

        // Clearing track 0 first makes the hit animation restart even when it is already playing.
        _eyes.AnimationState.SetEmptyAnimations(0);
        _eyes.AnimationState.SetAnimation(0, _animationConfig.SpineAnimationSettings[0].Eyes.States.Hit,
            false);

        SpriteRenderer render = null;

        if (objectToAppear != null)
        {
            render = objectToAppear.GetComponent<SpriteRenderer>();
        }

        // A play still running is completed first, so it cannot cut the new one short and its
        // target is shown again.
        _sequence?.Kill(true);
        Sequence sequence = _sequence = DOTween.Sequence();

        if (render != null)
        { 
            // The target is hidden instantly, 0.2 s after the start delay, while the eyes grow.
            render.DOFade(0f, 0f).SetDelay(0.2f + delay);
        }


        // Timeline: grow to 1.3 over 0.3 s, settle to 1 over 0.3 s, wait 1 s, then shrink to 0
        // over 0.3 s.
        sequence.Append(_eyes.transform.DOScale(Vector3.one * 1.3f, 0.3f).SetDelay(delay));
        sequence.Append(_eyes.transform.DOScale(Vector3.one, 0.3f).OnComplete(()=>
        {
            if (render != null)
            {
                // The target fades back in over 0.5 s, one second after the eyes have settled.
                render.DOFade(1f, 0.5f).SetDelay(1f);
            }
        }));
        sequence.Append(_eyes.transform.DOScale(Vector3.zero, 0.3f).SetDelay(1f));
    }
}

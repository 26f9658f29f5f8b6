/*
 * Reacts to a click on the sun with a brief squeeze and spin of its own transform. It then shows a
 * Spine skeleton that grows in from zero, plays one eye state, and three seconds later switches to
 * another. _isAnimatingSun is set when the coroutine starts and cleared at its end, so clicks
 * during that window do nothing.
 */
using System.Collections;
using Animations.Spine;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class SunAnimation : ClicableAnimation
{
    public SkeletonAnimation SkeletonAnimation;

    [SerializeField] private SpineAnimationConfig _config;

    private bool _isAnimatingSun = false;

    protected override void OnClick()
    {
        if (_isAnimatingSun) return;
        
        var defaultScale = transform.localScale;
        var seq = DOTween.Sequence();
        seq.Append(transform.DOScale(defaultScale - Vector3.one * 0.1f, 0.2f));
        seq.Append(transform.DOScale(defaultScale,0.1f));
        // Join runs the 720-degree, 3 s spin alongside the 0.1 s scale-back, so the spin starts
        // 0.2 s into the sequence.
        seq.Join( transform.DORotate(Vector3.forward * 720,3,RotateMode.FastBeyond360));
        
        StopAllCoroutines();
        transform.DOKill();
        SkeletonAnimation.transform.DOKill();
        
        StartCoroutine(IAnimateSkeleton(SkeletonAnimation));
    }

    private IEnumerator IAnimateSkeleton(SkeletonAnimation sk)
    {
        _isAnimatingSun = true;
        sk.gameObject.SetActive(true);
        sk.transform.localScale = Vector3.zero;
        SetHappy(sk);

        transform.rotation = Quaternion.Euler(Vector3.zero);

        var seq = DOTween.Sequence();
        seq.Append(sk.transform.DOScale(Vector3.one * 1.45f, 0.5f));

        // The skeleton holds the SetHappy state for these 3 s while the flag keeps blocking
        // clicks.
        yield return new WaitForSeconds(3);
        SetHide(sk);
        _isAnimatingSun = false;
    }

    protected override void UpdateAnimation(float currentTime)
    {
    }

    protected override void PlaySound()
    {
        MusicManager.Instance.PlaySound(SoundType.ClickOnSun, 0);
    }

    private void SetHappy(SkeletonAnimation anim)
    {
        // Animation name and skin both come from config entry 1, and the skin is reapplied with
        // each state change.
        var happyAnim = _config.GetSkinForShip(1).Eyes.States.Miss;
        var happySkin = _config.GetSkinForShip(1).Eyes.AnimationSkinName;
        anim.AnimationName = happyAnim;
        anim.Skeleton.SetSkin(happySkin);
        
    }
    
    private void SetHide(SkeletonAnimation anim)
    {
        var hideAnim = _config.GetSkinForShip(1).Eyes.States.Out;
        var hideSkin = _config.GetSkinForShip(1).Eyes.AnimationSkinName;
        anim.AnimationName = hideAnim;
        anim.Skeleton.SetSkin(hideSkin);
        
    }
}

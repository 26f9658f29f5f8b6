/*
 * Drives a UI avatar whose eyes are a Spine SkeletonGraphic. On enable it picks a skin ID (the
 * player's own, a random one, or the stored enemy one), applies that skin and starts idle. Each
 * one-shot animation clears track 0 and plays once, and a shared Complete handler returns the eyes
 * to idle. DOTween routines cover the waiting look (shrink, fade, wobbling extra) and the playing
 * look (fade and scale back in). _idForThisAvatar indexes the animation config in every lookup, so
 * it must stay within SpineAnimationSettings.
 */
using System;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class AvatarHandler : MonoBehaviour
{
    [SerializeField] 
    private GameSettingsSystem _gameSettings;

    [SerializeField] private SkeletonGraphic _eyes;
    [SerializeField] private TextMesh _text;
    [SerializeField] private Animations.Spine.SpineAnimationConfig _animationConfig;

    public string SkinName { get; private set; }

    private Vector3 _startScale;
    private RectTransform _rectTransform;

    [SerializeField]
    public bool _isMyAvatar = false;
    
    [SerializeField]
    private GameSettingsSystem _gameSettingsSystem;

    [SerializeField]
    public bool _RandomAvatar = true;

    [SerializeField] 
    private Transform _waitingExtra;

    private Image _renderer;
    /// <summary>
    /// MinValue lets the first completion after enable pass the one-second gate in
    /// AnimationStateOnComplete.
    /// </summary>
    private DateTime _lastChangeAnimationTime = DateTime.MinValue;
    private int _idForThisAvatar;


    /// <summary>
    /// On first activation Unity runs OnEnable before Start, so setup runs twice; with
    /// _RandomAvatar the skin rolled here is the one that stays.
    /// </summary>
    private void Start()
    {
        SetupAvatar();
    }

    /// <summary>
    /// Components are fetched before SetupAvatar because its local-game branch writes _renderer's
    /// colour.
    /// </summary>
    private void OnEnable()
    {
        _rectTransform = GetComponent<RectTransform>();
        _renderer = GetComponent<Image>();
        SetupAvatar();
        
        SignSubscriptions();
        
        
        if (_gameSettings != null && _gameSettings.LocalGame)
        {
            _text.transform.parent.gameObject.SetActive(false);
        }
        
    }

    /// <summary>
    /// The animation starts 0.2 s later via Invoke, and cancelling first means repeated calls in
    /// that window start it once. In a local game the extra object is only hidden.
    /// </summary>
    public void StartWaitAnimation()
    {
	   
	        if (!_gameSettings.LocalGame)
	        {
	            CancelInvoke("IStartAnimation");
	            Invoke("IStartAnimation",0.2f);
	        }
	        else if (_waitingExtra != null)
	        {
	            _waitingExtra.gameObject.SetActive(false);
	        }
    }

    /// <summary>
    /// Running tweens are completed and killed before endless loops start: the extra yoyos toward
    /// 0.9 scale and the avatar tilts to -1° then rocks toward 10°. Once KillWaitingAnimation
    /// clears _waitingExtra this starts nothing.
    /// </summary>
    private void IStartAnimation()
    {
        transform.DOKill(true);
        if (_waitingExtra != null)
        {
            _waitingExtra.DOKill(true);
            _waitingExtra.DOScale(Vector3.one * 0.9f, 0.6f).SetLoops(-1, LoopType.Yoyo);
            transform.DORotate(Vector3.forward * -1f, 0.5f).OnComplete(()=>
            {
                transform.DORotate(Vector3.forward * 10f, 1f).SetLoops(-1, LoopType.Yoyo);
            });
        }
    }

    /// <summary>
    /// Own avatar uses UserInfo.SkinID; a random one calls RandomUtils with the config's entry
    /// count and the player's SkinID; otherwise UserInfo.EnemySkinID is used.
    /// </summary>
    private void SetupAvatar()
    {

        if(_isMyAvatar)
        {
            _idForThisAvatar = UserInfo.SkinID;
        }
        else if (_RandomAvatar)
        {
            _idForThisAvatar = RandomUtils.GetRadomExpect(0, _animationConfig.SpineAnimationSettings.Count,
                UserInfo.SkinID);
        }
        else
        {
            _idForThisAvatar = UserInfo.EnemySkinID;
        }
  
        SetSkin(_idForThisAvatar);

        if (_eyes.IsValid)
        {
            PlayIdle();
        }

        if (_text != null)
        {
            _text.text = string.Empty;
        }

        if (_gameSettingsSystem != null && _gameSettingsSystem.LocalGame)
        {
            if (!_isMyAvatar)
            {
                // In a local game the opponent's avatar starts fully transparent; ShowPlaying fades
                // it back in.
                _eyes.DOFade(0f, 0f);
                _renderer.color = new Color(_renderer.color.r, _renderer.color.g, _renderer.color.b, 0f);
            }
        }
    }


    /// <summary>
    /// An id outside SpineAnimationSettings throws. Setting initialSkinName first means an
    /// uninitialised graphic is built with this skin; an already valid one is switched and reset to
    /// setup pose.
    /// </summary>
    public void SetSkin(int id)
    {
        if (_animationConfig == null)
        {
            return;
        }

        _idForThisAvatar = id;

        string skinName = string.Empty;

        skinName = _animationConfig.SpineAnimationSettings[_idForThisAvatar].Eyes.AnimationSkinName;

        SkinName = skinName;

        _eyes.initialSkinName = skinName;

        if (!_eyes.IsValid)
        {
            _eyes.Initialize(false);
        }

        if (_eyes.IsValid)
        {
            _eyes.Skeleton.SetSkin(skinName);
            _eyes.Skeleton.SetToSetupPose();
        }

    }

    public void FadeEyes()
    {
        _eyes.color = new Color(1,1,1,0);
        _eyes.DOFade(1, 0.5f);
    }

    /// <summary>
    /// After hiding the extra it drops the reference, so this body runs only once per enable and
    /// later wait animations do nothing.
    /// </summary>
    public void KillWaitingAnimation(bool on)
    {
        if (_waitingExtra != null)
        {
            transform.DOKill(true);
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            _waitingExtra.DOKill(true);
            _waitingExtra.gameObject.SetActive(false);
            _waitingExtra = null;
        }
    }


    public void UpdateAnimationState()
    {

        string skinName = _animationConfig.SpineAnimationSettings[_idForThisAvatar].Eyes.AnimationSkinName;

        _eyes.AnimationState.SetAnimation(0, skinName, true);

        _eyes.Clear();
        _eyes.Skeleton.SetSlotsToSetupPose();
    }

    public void PlayIdle()
    {
        // Non-looping play means each finish raises Complete, whose handler restarts idle, so idle
        // repeats and miss, out and hit return to idle.
        _eyes.AnimationState.SetEmptyAnimations(0);
        _eyes.AnimationState.SetAnimation(0, _animationConfig.SpineAnimationSettings[_idForThisAvatar].Eyes.States.Idle,
            false);

        SignSubscriptions();
    }

    /// <summary>
    /// Remove-then-add keeps one subscription however often this runs, so Complete never calls
    /// PlayIdle twice.
    /// </summary>
    private void SignSubscriptions()
    {
        _eyes.AnimationState.Complete -= AnimationStateOnComplete;
        _eyes.AnimationState.Complete += AnimationStateOnComplete;
    }

    private void AnimationStateOnComplete(TrackEntry trackentry)
    {

        // After a one-shot animation ends, idle plays again. The one-second gate stops idle from
        // re-triggering itself on every completion; it does not hold back the end of another
        // animation.
        double timeSpan = (DateTime.Now - _lastChangeAnimationTime).TotalSeconds;
        if(timeSpan > 1.0 || trackentry.Animation.Name != _animationConfig.SpineAnimationSettings[_idForThisAvatar].Eyes.States.Idle)
        {
            _lastChangeAnimationTime = DateTime.Now;
            PlayIdle();
        }

    }

    public void PlayMiss()
    {
        _eyes.AnimationState.SetEmptyAnimations(0);
        _eyes.AnimationState.SetAnimation(0, _animationConfig.SpineAnimationSettings[_idForThisAvatar].Eyes.States.Miss, false);

        SignSubscriptions();
    }

    public void PlayOut()
    {
        _eyes.AnimationState.SetEmptyAnimations(0);
        _eyes.AnimationState.SetAnimation(0, _animationConfig.SpineAnimationSettings[_idForThisAvatar].Eyes.States.Out, false);

        SignSubscriptions();
    }


    public void PlayHit()
    {
        _eyes.AnimationState.SetEmptyAnimations(0);
        _eyes.AnimationState.SetAnimation(0, _animationConfig.SpineAnimationSettings[_idForThisAvatar].Eyes.States.Hit, false);

        SignSubscriptions();
    }

    /// <summary>
    /// The image fade and rescale are skipped while this component is disabled.
    /// </summary>
    public void ShowPlaying()
    {
        KillWaitingAnimation(true);

        _eyes.DOFade(1, 1f);

        if (_renderer != null && enabled)
        {
            _renderer.DOFade(1, 1f);

            if (_rectTransform != null)
            {
                _rectTransform.DOScale(Vector3.one * 1f, 1f);
            }
        }
    }

    public void ShowWaiting()
    {
        KillWaitingAnimation(true);
        _text.text = string.Empty;
        _eyes.DOFade(0, 1f);
        _renderer.DOFade(0, 1f);
        // Waiting shrinks the avatar to 65% and fades it out; ShowPlaying scales it back to 1.
        _rectTransform.DOScale(Vector3.one * 0.65f, 1f);
    }

    /// <summary>
    /// Negative times show as 0, e.g. -3 becomes "0".
    /// </summary>
    public void UpdateTime(int time)
    {
        if (time < 0)
        {
            time = 0;
        }
        _text.text = time.ToString();
    }

    public string TimerText => _text.text;
}

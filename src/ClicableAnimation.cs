using UnityEngine;

/// <summary>
/// A decoration that animates when clicked: the click plays the sound and runs OnClick, then
/// UpdateAnimation runs each frame until FinishedAnimation.
/// </summary>
public abstract class ClicableAnimation : MonoBehaviour
{
    private bool _isAnimating;
    private float _animationTime;

    void OnMouseDown()
    {
        PlaySound();
        _isAnimating = true;
        _animationTime = 0f;
        OnClick();
    }

    void Update()
    {
        if (!_isAnimating)
            return;

        _animationTime += Time.deltaTime;
        UpdateAnimation(_animationTime);
    }

    protected virtual void PlaySound()
    {
        MusicManager.Instance.PlaySound(SoundType.ClickOnAnimatedObject, 0);
    }

    protected abstract void OnClick();

    protected abstract void UpdateAnimation(float currentTime);

    protected void FinishedAnimation()
    {
        _isAnimating = false;
    }
}

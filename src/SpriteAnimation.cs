/*
 * Plays frame-by-frame sprite animations on the attached SpriteRenderer, either once with a fixed
 * gap per frame or squeezed into a given total time, and can also follow a Spine bone or pulse its
 * scale. IsPlaying is true only while a playback coroutine runs; WasPlaying stays true once any
 * playback, or DontPlay, has started. Each coroutine starter stops the others first. Awake shows
 * the last frame as the resting image.
 */
using System;
using System.Collections;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteAnimation : MonoBehaviour
{
    public Sprite[] Sprites;
    public Sprite[] RandomSprites;
    public float DelatBetweenSprites = 0.1f;
    public Sprite lastSprite;
    private SpriteRenderer _spriteRenderer;
    public bool IsPlaying { get; private set; }
    public bool WasPlaying { get; private set; }

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        if (Sprites.Length > 0)
        {
            _spriteRenderer.sprite = Sprites[Sprites.Length - 1];
        }
    }

    public void SetFirstSprite()
    {
        if (Sprites.Length > 0)
        {
            _spriteRenderer.sprite = Sprites[0];
        }
    }

    /// <summary>
    /// Marks the animation as already played without showing any frames.
    /// </summary>
    public void DontPlay()
    {
        IsPlaying = true;
        WasPlaying = true;
    }

    public void SetFromRandomSprites()
    {
        if (RandomSprites.Length > 0)
        {
            var indx = UnityEngine.Random.RandomRange(0, RandomSprites.Length);
            _spriteRenderer.sprite = RandomSprites[indx];
        }
    }

    public void SetLastSprite()
    {
        _spriteRenderer.sprite = lastSprite;
    }

    public void StartAnimationOnce(Action callBack = null)
    {
        StopAnimation();
        StartCoroutine(IAnimationOnce(callBack));
    }

    public void StartAnimationWithTime(float time)
    {
        StopAnimation();
        StartCoroutine(IAnimatedOnTime(time));
    }

    /// <summary>
    /// After the delay the scale steps through 0.9, 0.5, 1.2 and 0.9 at 0.3 s each (1.2 s in all)
    /// before the endless pulse.
    /// </summary>
    public void StartPomp(float delay = 0)
    {
        var seq = DOTween.Sequence();
        seq.Append(transform.DOScale(Vector3.one * 0.9f, 0.3f).SetDelay(delay));
        seq.Append(transform.DOScale(Vector3.one * 0.5f, 0.3f));
        seq.Append(transform.DOScale(Vector3.one * 1.2f, 0.3f));
        seq.Append(transform.DOScale(Vector3.one * 0.9f, 0.3f).OnComplete(ConfitnuesScale));
    }

    /// <summary>
    /// Goes to 0.9, where the sprite already is, then eases to 1 and back; each cycle lasts two
    /// seconds and restarts itself from OnComplete.
    /// </summary>
    private void ConfitnuesScale()
    {
        transform.DOScale(Vector3.one * 0.9f, 1f).OnComplete(delegate
            {
                transform.DOScale(Vector3.one, 1f).OnComplete(ConfitnuesScale);
            }
        );
    }

    public void StopAnimation()
    {
        StopAllCoroutines();
    }

    public void MoveAlongTheBone(Bone bone, Transform parent, Vector3 offcet)
    {
        StopAnimation();
        StartCoroutine(IMoveAlongTheBone(bone, parent, offcet));
    }

    /// <summary>
    /// Like the mesh version it closes 90 percent of the gap each frame, and it also resets the
    /// rotation every frame, so the sprite stays unrotated while it follows the bone.
    /// </summary>
    private IEnumerator IMoveAlongTheBone(Bone bone, Transform parent, Vector3 offcet)
    {
        while (true)
        {
            var pos = bone.GetWorldPosition(parent);
            transform.position = Vector3.Lerp(transform.position, pos + offcet, 0.9f);
            transform.rotation = Quaternion.Euler(0,0,0);
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Each frame stays for DelatBetweenSprites, then one extra gap passes before IsPlaying clears
    /// and the callback runs; with 5 sprites and 0.1 s that is about 0.6 s.
    /// </summary>
    private IEnumerator IAnimationOnce(Action callBack)
    {
        IsPlaying = true;
        WasPlaying = true;
        for (var i = 0; i < Sprites.Length; i++)
        {
            _spriteRenderer.sprite = Sprites[i];
            yield return new WaitForSeconds(DelatBetweenSprites);
        }

        yield return new WaitForSeconds(DelatBetweenSprites);
        IsPlaying = false;
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// If a frame's share of the time is no longer than the current deltaTime, the gap and the
    /// index stride are doubled until it is, so frames are skipped to fit. Example: 0.5 s over 30
    /// sprites gives 0.0167 s; with deltaTime 0.02 it becomes 0.033 s with stride 2, showing
    /// sprites 0, 2, ..., 28.
    /// </summary>
    private IEnumerator IAnimatedOnTime(float time)
    {
        IsPlaying = true;
        WasPlaying = true;
        var amountOfSpirtes = Sprites.Length;
        var delata = time / amountOfSpirtes;
        var power = 1;
        while (delata <= Time.deltaTime)
        {
            delata *= 2;
            power *= 2;
        }

        for (var i = 0; i < Sprites.Length; i += power)
        {
            _spriteRenderer.sprite = Sprites[i];
            yield return new WaitForSeconds(delata);
        }

        IsPlaying = false;
    }
}

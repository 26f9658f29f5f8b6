/*
 * Animates a shot projectile: a spinning mesh while it flies, then a sprite that appears and keeps
 * pulsing after landing. ShotFire calls StartAnimationWithTime and SetGraphicsToFly at launch,
 * then SetFromRandomSprites and StartPomp on arrival. Every sprite operation acts on
 * _currentSprite, and the coroutine starters stop all running coroutines first, so the flight
 * animation and bone following never run together.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using RotateMode = DG.Tweening.RotateMode;

public class MeshAnimation : MonoBehaviour
{
    public Transform ChildMesh;
    public Transform Parent;
    public SpriteRenderer Simple;
    public SpriteRenderer SimpleWithCreme;
    public MeshRenderer MeshRenderer;

    /// <summary>
    /// Only SetSimpleSprite assigns this, so it always points at Simple; the creme renderer only
    /// lends its sprite image.
    /// </summary>
    private SpriteRenderer _currentSprite;

    private void OnEnable()
    {
        SetSimpleSprite();
    }

    public void StartAnimationWithTime(float time)
    {
        StopAnimation();
        StartCoroutine(IAnimatedOnTime(time));
    }

    public void StopAnimation()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// The duration is cut to 90 percent. With ShotFire's 0.6 this gives 0.54: a 720-degree spin
    /// about y and z over 0.405 s, then 180 degrees over 0.54 s before the rotation resets. The
    /// parent waits 0.405 s, grows to 1.5 over 0.135 s and shrinks to 0.8 over 0.135 s.
    /// </summary>
    private IEnumerator IAnimatedOnTime(float time)
    {
        time *= 0.9f;
        var firstSpin = ChildMesh.DORotate((Vector3.forward + Vector3.up) * 720, time - (time / 4), RotateMode.FastBeyond360);
        var spinSeq = DOTween.Sequence();
        spinSeq.Append(firstSpin);
        spinSeq.Append(ChildMesh.DORotate((Vector3.forward + Vector3.up) * 180, time, RotateMode.FastBeyond360).OnComplete(delegate
        {
            ChildMesh.transform.rotation = Quaternion.Euler(Vector3.zero);
        }));
        var scaleSeq = DOTween.Sequence();
        scaleSeq.Append(Parent.DOScale(Vector3.one * 1.5f, time / 4).SetDelay(time - (time / 4)));
        scaleSeq.Append(Parent.DOScale(Vector3.one * 0.8f, time / 4));


        yield return new WaitForSeconds(time * 2);
        // After twice the scaled time (1.08 s in the example), tweens targeting the child mesh are
        // completed and killed and its scale is reset.
        ChildMesh.DOKill(true);
        ChildMesh.transform.localScale = Vector3.one;
    }

    public void SetSimpleSprite()
    {
        _currentSprite = Simple;
    }

    /// <summary>
    /// Copies the creme sprite image into the current renderer instead of switching renderers;
    /// needs OnEnable to have set _currentSprite.
    /// </summary>
    public void SetSpriteWithCreme()
    {
        _currentSprite.sprite = SimpleWithCreme.sprite;
    }

    /// <summary>
    /// After the delay the sprite shrinks to 0.5 over 0.5 s, optionally while the child mesh
    /// returns to full scale, then goes to 1.2 and 0.9 over 0.3 s each before the endless pulse
    /// takes over.
    /// </summary>
    public void StartPomp(float delay = 0, bool updateMesh = false)
    {
        var seq = DOTween.Sequence();
        seq.Append(_currentSprite.transform.DOScale(Vector3.one * 0.5f, 0.5f).SetDelay(delay));
        if (updateMesh)
        {
            seq.Join(ChildMesh.DOScale(Vector3.one, 0.5f));
        }

        seq.Append(_currentSprite.transform.DOScale(Vector3.one * 1.2f, 0.3f));
        seq.Append(_currentSprite.transform.DOScale(Vector3.one * 0.9f, 0.3f).OnComplete(ConfitnuesScale));
    }

    /// <summary>
    /// The first step goes to 0.9, where the sprite already is, so it acts as a one-second pause;
    /// each later cycle eases 1 to 0.9 and back over two seconds and restarts itself from its own
    /// OnComplete.
    /// </summary>
    private void ConfitnuesScale()
    {
        _currentSprite.transform.DOScale(Vector3.one * 0.9f, 1f).OnComplete(delegate
            {
                _currentSprite.transform.DOScale(Vector3.one, 1f).OnComplete(ConfitnuesScale);
            }
        );
    }

    public void MoveAlongTheBone(Bone bone, Transform parent, Vector3 offcet)
    {
        StopAnimation();
        StartCoroutine(IMoveAlongTheBone(bone, parent, offcet));
    }

    /// <summary>
    /// Runs until the coroutine is stopped. Each frame the object covers 90 percent of the
    /// remaining gap to the bone plus offset, so a 1-unit gap shrinks to 0.1 and then 0.01.
    /// </summary>
    private IEnumerator IMoveAlongTheBone(Bone bone, Transform parent, Vector3 offcet)
    {
        while (true)
        {
            var pos = bone.GetWorldPosition(parent);
            transform.position = Vector3.Lerp(transform.position, pos + offcet, 0.9f);
            yield return new WaitForEndOfFrame();
        }
    }


    /// <summary>
    /// Flight shows only the mesh; both sprite renderers are hidden.
    /// </summary>
    public void SetGraphicsToFly()
    {
        Simple.enabled = false;
        SimpleWithCreme.enabled = false;
        MeshRenderer.enabled = true;
    }

    /// <summary>
    /// Delays under 0.1 s both swap to the sprite at once. Otherwise, without scale-down, hiding
    /// and showing are timed independently from now. With scale-down, the parent shrinks to zero
    /// over 0.4 s after startDisable and the sprite returns delay seconds after startDisable, e.g.
    /// ShotFire's 0.2 and 1.2 finish the shrink at 0.6 s and show the sprite at 1.4 s.
    /// </summary>
    public void SetFromRandomSprites(float startDisable = 0, float delay = 0, bool isScaleDownMesh = false, bool isSecondTex = false)
    {
        if (startDisable < 0.1f && delay < 0.1f)
        {
            I_SetSpriteToEnable();
        }
        else
        {
            if (!isScaleDownMesh)
            {
                Invoke(nameof(I_SetSpriteToDisable), startDisable);
                Invoke(nameof(I_SetSpriteToEnable), delay);
            }
            else

            {
                Parent.transform.DOScale(Vector3.zero, 0.4f).SetDelay(startDisable).OnComplete(delegate
                {
                    if (isSecondTex)
                    {
                        Invoke(nameof(I_SetSpriteToEnableSecondTex), delay - 0.4f);
                    }
                    else
                    {
                        Invoke(nameof(I_SetSpriteToEnable), delay - 0.4f);
                    }
                   
                });
            }
        }
    }

    private void I_SetSpriteToDisable()
    {
        _currentSprite.enabled = false;
    }

    /// <summary>
    /// The parent returns to 0.8 scale after a scale-down, and removing the MeshRenderer component
    /// keeps the flying mesh from showing again.
    /// </summary>
    private void I_SetSpriteToEnable()
    {
        Parent.transform.localScale = Vector3.one * 0.8f;
        _currentSprite.enabled = true;
        Destroy(MeshRenderer);
    }

    /// <summary>
    /// Same as the plain enable, but the creme image is copied in first.
    /// </summary>
    private void I_SetSpriteToEnableSecondTex()
    {
        SetSpriteWithCreme();
        Parent.transform.localScale = Vector3.one * 0.8f;
        _currentSprite.enabled = true;
        Destroy(MeshRenderer);
    }
}

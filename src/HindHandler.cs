/*
 * Shows and hides a hint popup with a cursor. ShowHint pops the hint in with a bounce, then scales
 * the cursor in and starts an endless cursor pulse; StopHint fades the cursor out and shrinks the
 * hint to zero. The _isAnimationShowing flag makes each call do nothing when the hint is already
 * in that state. _showSequence is kept so that StopHint can kill it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HindHandler : MonoBehaviour
{
    public GameObject Cursor;
    private bool _isAnimationShowing;
    private Sequence _showSequence;
    public Image CursorRender;

    private void OnEnable()
    {
        transform.localScale = Vector3.zero;
        Cursor.transform.localScale = Vector3.zero;
    }

    public void ShowHint()
    {
        if (_isAnimationShowing)
        {
            return;
        }

        _isAnimationShowing = true;
        transform.gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        Cursor.transform.localScale = Vector3.zero;
        transform.DOKill();
        transform.DOComplete(false);

        Cursor.transform.DOKill();
        Cursor.transform.DOComplete(false);

        CursorRender.DOComplete(false);
        CursorRender.DOKill();
        CursorRender.DOFade(1, 0.1f);

        Sequence sq = _showSequence = DOTween.Sequence();

        sq.Append(transform.DOScale(Vector3.one * 1.2f, 0.5f));
        sq.Append(transform.DOScale(Vector3.one * 0.9f, 0.2f));
        sq.Append(transform.DOScale(Vector3.one * 1, 0.2f));
        sq.Append(Cursor.transform.DOScale(Vector3.one, 0.4f));
        // The pulse sits outside the sequence, so it starts 1.5 s after the call, just after the
        // 1.3 s of scaling ends. It shrinks the cursor to 0.92 and back again until StopHint kills
        // the cursor's tweens.
        Cursor.transform.DOScale(Vector3.one * 0.92f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetDelay(1.5f)
            .SetEase(Ease.InOutSine);
    }

    public void StopHint()
    {
        if (!_isAnimationShowing)
        {
            return;
        }

        _isAnimationShowing = false;
        // The show sequence has no target, so it is killed by itself.
        _showSequence.Kill();
        transform.DOKill();
        transform.DOComplete(false);
        Cursor.transform.DOKill();
        Cursor.transform.DOComplete(false);
        Sequence sq = DOTween.Sequence();
        CursorRender.DOComplete(false);
        CursorRender.DOKill();
        // In the hide sequence the 0.3 s fade runs first, then the hint grows to 1.2 and shrinks
        // to zero, 1.0 s in all.
        sq.Append(CursorRender.DOFade(0, 0.3f));

        sq.Append(transform.DOScale(Vector3.one * 1.2f, 0.2f));
        sq.Append(transform.DOScale(Vector3.zero, 0.5f));
    }
}

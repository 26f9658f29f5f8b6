/*
 * Shows a text label above a world position. It pops in from zero scale with a slight wobble, then
 * drifts upward while shrinking and fading.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BoardAnimationText : MonoBehaviour
{
    public Text Text;
    Vector3 _offset = Vector3.up * 0.4f;
    public void StartAnimation(string txt, Vector3 pos)
    {
        Text.text = txt;
        transform.position = pos + _offset;
        // The current scale is saved before zeroing so it can serve as the pop-in target.
        var scale = transform.localScale;
        var seq = DOTween.Sequence();
        transform.localScale = Vector3.zero;
        seq.Append(transform.DOScale(scale, 0.2f));
        seq.Append(transform.DOScale(scale - Vector3.one * 0.01f, 0.2f));
        seq.Append(transform.DOScale(scale - Vector3.one * 0.005f, 0.2f));
        seq.Append(transform.DOMoveY(transform.position.y + 30, 12));
        // Join runs alongside the 12 s upward move, so the label shrinks and fades out within the
        // first 0.5 s of its rise.
        seq.Join(transform.DOScale(Vector3.zero, 0.5f));
        seq.Join(Text.DOFade(0, 0.5f));
    }
}

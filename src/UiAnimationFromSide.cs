/*
 * On each enable, shifts the rect 150 units left and slides it back to its resting place over 1 s,
 * after a 0.5 s wait.
 */
using DG.Tweening;
using UnityEngine;

public class UiAnimationFromSide : MonoBehaviour
{
    private RectTransform _rect;

    private void OnEnable()
    {
        _rect = GetComponent<RectTransform>();
        _rect.DOComplete(false);
        _rect.anchoredPosition += Vector2.left * 150;
        _rect.DOAnchorPos(_rect.anchoredPosition - Vector2.left * 150, 1).SetDelay(0.5f);
    }
}

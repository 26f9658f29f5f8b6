using DG.Tweening;
using UnityEngine;

public class AppearFromButtonInUI : MonoBehaviour
{
    private RectTransform _tr;

    [SerializeField]
    private Vector2 _offset = Vector2.up * 120;

    private void OnEnable()
    {
        _tr = GetComponent<RectTransform>();
        // A slide still running is completed first, so the shift starts from the resting place.
        _tr.DOKill(true);
        // Shifts down by the offset, then slides back to its starting place over 1s after a 0.2s
        // delay.
        _tr.anchoredPosition -= _offset;
        _tr.DOAnchorPos(_tr.anchoredPosition + _offset, 1).SetDelay(0.2f);
    }
}

/*
 * Plays the win popup's entrance on each enable. The two light rays fade in over 3 s and start
 * spinning in opposite directions, the back image and the revenge button pop in, and the badge and
 * its text bounce in through scale sequences. A coroutine plays the win sound and turns on the
 * particles 0.4 s in, when the back image has finished growing. The _canRotate flag set there lets
 * Update spin the lights.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WinPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject _particleOnWin;

    [SerializeField]
    private GameObject _light1;

    [SerializeField]
    private GameObject _light2;

    [SerializeField]
    private RectTransform _backImage;

    [SerializeField]
    private RectTransform _buttonRevenge;

    [SerializeField]
    private RectTransform _badget;

    [SerializeField]
    private RectTransform _textBaget;

    private void OnEnable()
    {
        StartCoroutine(WaitForAnimation());

        Image img = _light1.GetComponent<Image>();
        // Setting alpha to zero first makes each fade run from clear to full, whatever value it
        // was left at.
        img.color = new Color(img.color.r, img.color.g, img.color.b, 0);
        img.DOFade(1, 3);

        img = _light2.GetComponent<Image>();
        img.color = new Color(img.color.r, img.color.g, img.color.b, 0);
        img.DOFade(1, 3);

        // The particles start off, and the coroutine switches them on once the back image reaches
        // its 1.2 peak.
        _particleOnWin.SetActive(false);
        _buttonRevenge.localScale = Vector3.one * 0.8f;
        _buttonRevenge.DOScale(Vector3.one * 1.2f, 0.3f)
            .OnComplete(() => { _buttonRevenge.transform.DOScale(Vector3.one, 0.2f); });

        _backImage.localScale = Vector3.one * 0.1f;
        _backImage.DOScale(Vector3.one * 1.2f, 0.4f)
            .OnComplete(() => { _backImage.transform.DOScale(Vector3.one, 0.2f); });

        Sequence badgeSequence = DOTween.Sequence();
        _badget.localScale = Vector3.one * 0.1f;
        // The badge overshoots and settles over 1.1 s. The text uses the same timings with the
        // overshoot order flipped, so the two wobble against each other.
        badgeSequence.Append(_badget.DOScale(Vector3.one * 1.2f, 0.2f));
        badgeSequence.Append(_badget.DOScale(Vector3.one * 0.8f, 0.2f));
        badgeSequence.Append(_badget.DOScale(Vector3.one * 1.1f, 0.2f));
        badgeSequence.Append(_badget.DOScale(Vector3.one * 0.9f, 0.2f));
        badgeSequence.Append(_badget.DOScale(Vector3.one * 1f, 0.3f));

        Sequence textSequence = DOTween.Sequence();
        _textBaget.localScale = Vector3.one * 0.1f;
        textSequence.Append(_textBaget.DOScale(Vector3.one * 0.8f, 0.2f));
        textSequence.Append(_textBaget.DOScale(Vector3.one * 1.2f, 0.2f));
        textSequence.Append(_textBaget.DOScale(Vector3.one * 0.9f, 0.2f));
        textSequence.Append(_textBaget.DOScale(Vector3.one * 1.1f, 0.2f));
        textSequence.Append(_textBaget.DOScale(Vector3.one * 1f, 0.3f));
    }

    IEnumerator WaitForAnimation()
    {
        _canRotate = true;
        yield return new WaitForSeconds(0.4f);
        MusicManager.Instance.PlaySound(SoundType.Win, 0f);
        _particleOnWin.SetActive(true);
        yield return new WaitForSeconds(1.4f);
    }

    private bool _canRotate;

    private void Update()
    {
        if (!_canRotate) { return; }
        _light1.transform.Rotate(Vector3.forward * Time.deltaTime * 10);
        // Light one turns 10 degrees per second one way, and light two turns 20 the other way.
        _light2.transform.Rotate(Vector3.forward * Time.deltaTime * -20);
    }
}

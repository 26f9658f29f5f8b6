/*
 * Plays an endless show-and-hide loop over a list of UI items. On enable every item is reset to
 * zero scale, and one coroutine steps through the list, popping each item in with a scale bounce,
 * a fade and a wobble, then shrinking and fading the items out one by one. Enable builds the
 * tweens for one item and completes that item's earlier transform tweens before starting new ones.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EnabelInRowAnimation : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _listOfObjects;

    private bool _activator;

    private void OnEnable()
    {
        // Stopping the earlier loop first means re-enabling never runs two loops over the same
        // items.
        StopAllCoroutines();
        for (int i = 0; i < _listOfObjects.Count; i++)
        {
            // Leftover tweens are completed first, so every item then starts hidden at zero scale.
            _listOfObjects[i].transform.DOComplete(false);
            _listOfObjects[i].transform.localScale = Vector3.zero;
        }

        StartCoroutine(IAnimation());
    }

    private IEnumerator IAnimation()
    {
        while (true)
        {
            for (int i = 0; i < _listOfObjects.Count; i++)
            {
                // Each item waits 0.8 s before it shows, so with three items the last appears 2.4
                // s into the loop; all then stay shown 0.6 s before hiding starts.
                yield return new WaitForSeconds(0.8f);
                Enable(_listOfObjects[i].transform, true);
            }

            yield return new WaitForSeconds(0.6f);

            for (int i = 0; i < _listOfObjects.Count; i++)
            {
                Enable(_listOfObjects[i].transform, false);
                yield return new WaitForSeconds(0.2f);
            }
        }
    }

    private void Enable(Transform tr, bool show)
    {
        Image im = tr.GetComponent<Image>();
        Sequence sq = DOTween.Sequence();
        // Completing leftover transform tweens snaps the item to their end values, so the new
        // scale and rotation start from a settled state.
        tr.DOComplete(false);
        
        if (show)
        {
            // Each item needs an Image, since the fade is started on it without a check.
            im.DOFade(1, 0.6f);

            sq.Append(tr.DOScale(Vector3.one * 1.2f, 0.3f));
            sq.Append(tr.DOScale(Vector3.one * 1f, 0.4f));

            // The wobble runs beside the scale sequence: it tilts the item to 10 degrees, swings
            // it to -10, then brings it back to 0.
            Sequence wobbleSq = DOTween.Sequence();
            wobbleSq.Append(tr.DOLocalRotate(Vector3.forward * 10, 0.2f).SetDelay(0.2f).SetEase(Ease.InSine));
            wobbleSq.Append(tr.DOLocalRotate(Vector3.forward * -10, 0.3f).SetEase(Ease.InSine));
            wobbleSq.Append(tr.DOLocalRotate(Vector3.forward * 0, 0.2f).SetEase(Ease.InSine));
        }
        else
        {
            // When hiding, the image first fades to full and only then to zero over 0.6 s, while
            // the scale pops to 1.2 and shrinks to 0.4 over 0.9 s in all.
            im.DOFade(1, 0.3f).OnComplete(() => { im.DOFade(0, 0.6f); });
            sq.Append(tr.DOScale(Vector3.one * 1.2f, 0.3f));
            sq.Append(tr.DOScale(Vector3.one * 0.4f, 0.6f));
        }
    }
}

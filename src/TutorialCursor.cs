/*
 * Plays a looping press hint on a cursor: the hand pulses in scale while three wave images grow
 * and fade on staggered delays. StopAnimation finishes and kills those tweens and restores scale
 * and color, so AnimationPress can restart from a known state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialCursor : MonoBehaviour
{
    public GameObject[] Wave;
    public GameObject Hand;

    /// <summary>
    /// Needs at least three Wave entries. Waves start at scale zero, and their delays of 0.1, 0.86
    /// and 1.63 s spread them across the 2.3 s cycle.
    /// </summary>
    public void AnimationPress()
    {
        StopAnimation();
        for (int i = 0; i < Wave.Length; i++)
        {
            Wave[i].transform.localScale = Vector3.zero;
        }

        Hand.transform.DOScale(Vector3.one * 0.95f, 1f).SetLoops(-1, LoopType.Yoyo);

        Animate(Wave[0], 0);
        Animate(Wave[1], 0.76f);
        Animate(Wave[2], 1.53f);
    }

    private void Animate(GameObject _wave, float delay)
    {
        delay += 0.1f;
        _wave.transform.DOScale(Vector3.one * 0.6f, 2.3f).SetLoops(-1).SetDelay(delay);
        _wave.GetComponent<Image>().DOFade(0f, 2.3f).SetLoops(-1).SetDelay(delay);
    }

    public void StopAnimation()
    {
        Hand.transform.DOComplete();
        Hand.transform.DOKill();
        Hand.transform.localScale = Vector3.one;

        for (int i = 0; i < Wave.Length; i++)
        {
            Wave[i].transform.DOComplete();
            Wave[i].GetComponent<Image>().DOComplete();
            Wave[i].GetComponent<Image>().DOKill();
            Wave[i].GetComponent<Image>().color = Color.white;
            Wave[i].transform.DOKill();
        }
    }
}

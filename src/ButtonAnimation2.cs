/*
 * Button feedback built from two-step DOTween sequences: hover squashes and restores the scale,
 * and the click variant plays a sound, squashes, then invokes callBack with this GameObject as
 * selectedObject.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ButtonAnimation2 : MonoBehaviour
{
    public EventTrigger.TriggerEvent callBack;


    public void OnHover()
    {
        // Completing any running tween first means a new sequence starts from the settled scale
        // rather than mid-squash.
        transform.DOComplete();
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOScale(new Vector3(1.1f,0.9f,1), 0.2f));
        seq.Append(transform.DOScale(Vector3.one, 0.2f));
    }

    public void OnReleaseHover()
    {

    }

    public void OnClick()
    {
        var data = new BaseEventData(EventSystem.current);
        data.selectedObject = this.gameObject;
        callBack.Invoke(data);
    }

    public void OnClickWithAnimationNotFinished()
    {
        MusicManager.Instance.PlaySound(SoundType.ButtonClickMain, 0f);
        transform.DOComplete();
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOScale(new Vector3(0.9f, 0.9f, 1), 0.2f));
        seq.Append(transform.DOScale(Vector3.one, 0.2f));

        seq.OnComplete(()=>
        {
            OnClick();
        });

    }
}

/*
 * Gives a button hover, click and appearance feedback through DOTween. Hovering wobbles it and
 * sweeps a light either in UI or 3D coordinates; releasing hides and resets the light. Clicks play
 * a sound and a short squash, and one variant invokes callBack only once the squash ends. Every
 * public handler does nothing while the attached Button is not interactable.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class ButtonAnimation : MonoBehaviour
{
    public SoundType ClickSound;

    [FormerlySerializedAs("light")]
	public RectTransform Light;

    public bool IsLightIn3d;
    public EventTrigger.TriggerEvent callBack;
    private Button _btn;

    public float RandomScaleStart = 1.1f;
    public float RandomScaleEnd = 1.2f;
    public float TimeRandomStart = 0.8f;
    public float TimeRandomEnd = 1f;


    private void OnEnable()
    {
        _btn = GetComponent<Button>();
    }

    private void Start()
    {
    }

    /// <summary>
    /// ScaleX and ScaleY chain through OnComplete, so once either runs they alternate forever, each
    /// step picking a scale between RandomScaleStart and RandomScaleEnd (1.1–1.2 by default) over
    /// 0.8–1 s.
    /// </summary>
    private void ScaleX()
    {
        float val = Random.RandomRange(RandomScaleStart, RandomScaleEnd);
        float time = Random.RandomRange(TimeRandomStart, TimeRandomEnd);
        transform.DOScale(new Vector3(val, 1, 1), time).OnComplete(()=> 
            {
            ScaleY();
        });
    }

    private void ScaleY()
    {
        float val = Random.RandomRange(RandomScaleStart, RandomScaleEnd);
        float time = Random.RandomRange(TimeRandomStart, TimeRandomEnd);
        transform.DOScale(new Vector3(1, val, 1), time).OnComplete(() =>
        {
            ScaleX();
        });
    }

    public void OnHover()
    {
        if (IsButtonInactive())
        {
            return;
        }
        
        // Tilts to -5°, then 5°, then back to 0, about 0.5 s in all.
        transform.DORotate(new Vector3(0, 0, -5), 0.2f).OnComplete(() =>
        {
            transform.DORotate(new Vector3(0, 0, 5), 0.2f).OnComplete(()=>
            {
                transform.DORotate(Vector3.zero, 0.1f);
            });
        });

        if (!IsLightIn3d)
        {
            HoverUiLight();
        }
        else
        {
            Hover3DLight();
        }
    }

    /// <summary>
    /// With no Button component the button counts as active.
    /// </summary>
    private bool IsButtonInactive()
    {
        return _btn != null && !_btn.IsInteractable();
    }

    private void HoverUiLight()
    {
        Light.gameObject.SetActive(true);
        Light.position = new Vector3(-80, -90, 0);
        Light.DOLocalMove(new Vector3(111, 74, 0), 2f);
    }

    private void Hover3DLight()
    {
        Light.gameObject.SetActive(true);
        Light.position = new Vector3(-1, -1, 0);
        Light.DOLocalMove(new Vector3(2, 2, 0), 2f);
    }

    public void OnReleaseHover()
    {
        if (IsButtonInactive())
        {
            return;
        }

        Light.gameObject.SetActive(false);
        // DOComplete jumps the running sweep to its end so it cannot keep moving the light after
        // the reset.
        Light.DOComplete();
        Light.position = new Vector3(-80, -90, 0);
    }
    
    public void OnClick()
    {
        if (IsButtonInactive())
        {
            return;
        }

        MusicManager.Instance.PlaySound(ClickSound, 0f);

        transform.DOScale(Vector3.one * 0.95f, 0.2f).OnComplete(() =>
        {
            transform.DOScale(Vector3.one, 0.2f);
        });
    }

    /// <summary>
    /// The event data carries this GameObject as selectedObject, and callBack fires only after both
    /// 0.2 s scale steps finish.
    /// </summary>
    public void OnClickWithAnimationNotFinished()
    {
        if (IsButtonInactive())
        {
            return;
        }
        
        MusicManager.Instance.PlaySound(ClickSound, 0f);
        transform.DOScale(Vector3.one * 0.95f, 0.2f).OnComplete(() =>
        {
            transform.DOScale(Vector3.one, 0.2f).OnComplete(()=>
            {
                var data = new BaseEventData(EventSystem.current);
                data.selectedObject = this.gameObject;
                callBack.Invoke(data);
            });
        });
    }

    public void GrowAnimation()
    {
        if (IsButtonInactive())
        {
            return;
        }

        float time = 0.5f;

        // Starting from zero scale, OutBack overshoots past 1 before settling over 0.5 s.
        transform.localScale = Vector3.zero;

        transform.DOScale(Vector3.one, time).SetEase(Ease.OutBack);
    }
}

/*
 * Shows one board cell. On Start it picks a random sprite and caches the renderer's default
 * colour. SetVisualEffect then tints the cell for placement feedback or cracks it around a sunk
 * ship through Break. DOTween drives the hover tint, the selection wobble and blink, and Break's
 * scale pop, while a delayed Invoke spawns Pack.ConfitieOnHit at the cell.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class CellKeeper : MonoBehaviour
{
    public enum VISUAL_EFFECT
    {
        FREE = 0,
        NOT_ALLOWED = 1,
        ALLOWED = 2,
        SHIP = 3,
        MISS = 4,
        AROUND_SINKED = 5,
        HIT = 6
    }

    public Cell m_cell;
    public GameObject Crack;
    Renderer m_renderer;
    public Color m_defaultColor;
    SpriteRenderer _renderer;

    /// <summary>
    /// Sprite pools: one for the cell itself, one for the crack overlay.
    /// </summary>
    [SerializeField] RandomSprite _randomSprites;
    [SerializeField] RandomSprite _randomSpritesForCrack;

    public ShipPack Pack;

    bool _hover = false;
    Color _onHoverColor = new Color(1f, 0.5f, 0f, 1f);

    // Use this for initialization
    void Start () {
        Crack.SetActive(false);
        m_renderer = GetComponent<Renderer>();
        m_defaultColor = m_renderer.material.color;
        _renderer = GetComponent<SpriteRenderer>();

        _renderer.sprite = _randomSprites.GetRandomSprite();
        _renderer.material = _randomSprites.spriteMaterial;
    }

    /// <summary>
    /// Invoke looks the method up by name, so the string must stay equal to I_BlowConfitieOnHit.
    /// </summary>
    public void BlowConfitieOnHit(float delay = 0.3f)
    {
        Invoke("I_BlowConfitieOnHit", delay);
    }

    void I_BlowConfitieOnHit()
    {
        GameObject confitie = Instantiate(Pack.ConfitieOnHit);
        confitie.transform.position = transform.position;
        confitie.SetActive(true);
    }

    public void SetVisualEffect(VISUAL_EFFECT effect)
    {
        switch(effect)
        {
            case VISUAL_EFFECT.FREE:
                SetColor(m_defaultColor);
                Crack.SetActive(false);
                break;
            case VISUAL_EFFECT.NOT_ALLOWED:
                Color redColor = new Color(253f / 255f, 123f / 255f, 161f / 255f, 1f);
                SetColor(redColor);
                break; 
            case VISUAL_EFFECT.ALLOWED:
                Color greenColor = new Color(193f / 255f, 255f / 255f, 124f / 255f, 1f);
                SetColor(greenColor);
                break;
            // SHIP, MISS and HIT change nothing here.
            case VISUAL_EFFECT.SHIP:
                break;
            case VISUAL_EFFECT.MISS:
                break;
            case VISUAL_EFFECT.AROUND_SINKED:
                Break();
                break;
            case VISUAL_EFFECT.HIT:
                break;
        }
        
    }

    /// <summary>
    /// A HIT cell hides its crack instead. Integer Random.Range(0, 5) yields 0..4, so the crack
    /// turns by 0, 90, 180, 270 or 360 degrees. Rotate adds to the current rotation, so repeated
    /// calls accumulate.
    /// </summary>
    public void Break()
    {
        if(m_cell.state == Cell.CELL_STATE.HIT)
        {
            Crack.SetActive(false);
            return;
        }

        SpriteRenderer rend = Crack.GetComponent<SpriteRenderer>();
        rend.sprite = this._randomSpritesForCrack.GetRandomSprite();
        rend.material = this._randomSpritesForCrack.spriteMaterial;

        int rotationIndex = Random.Range(0, 5);
        Crack.transform.Rotate(Vector3.forward * (90 * rotationIndex));

        Crack.SetActive(true);
        AnimationUtils.ScaleAnimation(transform, 0);
        AnimationUtils.ScaleAnimation(Crack.transform, 0);
    }

    /// <summary>
    /// A property block sets _Color on this renderer without assigning a material.
    /// </summary>
    void SetColor(Color c)
    {
        MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
        m_renderer.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetColor("_Color", c);
        m_renderer.SetPropertyBlock(materialPropertyBlock);
    }

    /// <summary>
    /// The scale and blink sequences run side by side. Scale, four ±9° wobbles and the reset take
    /// 2.5 s in total; the blink takes 2.8 s.
    /// </summary>
    public void ShowSelectingAnimation()
    {
        // SCALE ANIM
        Vector3 defaultScale = transform.localScale;

        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOScale(Vector3.one * 0.8f, 0.3f));
        seq.Append(transform.DOScale(defaultScale, 0.4f));

        for(int i=0; i< 4; ++i)
        {
            seq.Append(transform.DOLocalRotate(Vector3.forward * 9f, 0.2f));
            seq.Append(transform.DOLocalRotate(Vector3.forward * -9f, 0.2f));

        }

        seq.Append(transform.DOLocalRotate(Vector3.zero, 0.2f));

        // BLINK ANIM
        Sequence seqBlink = DOTween.Sequence();
        seqBlink.Append(_renderer.DOColor(_onHoverColor, 0.3f));
        seqBlink.Append(_renderer.DOColor(Color.white, 0.4f));
        seqBlink.Append(_renderer.DOColor(_onHoverColor, 1.3f));
        seqBlink.Append(_renderer.DOColor(Color.white, 0.8f));


    }

    /// <summary>
    /// DOComplete first jumps any running tween on the renderer to its end. The _hover flag makes
    /// repeated calls start the fade only once until OnRelease.
    /// </summary>
    public void OnHover()
    {
        _renderer.DOComplete(true);
        if (_hover == false)
        {
            _renderer.DOColor(_onHoverColor, 0.3f);
            _hover = true;
        }

    }

    public void OnRelease()
    {
        _hover = false;
        _renderer.DOColor(Color.white, 0.3f);
    }
}

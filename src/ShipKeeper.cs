/*
 * Owns one ship's set of placement variants, shows only the selected one and reports board
 * placement to a notifier. Start registers with the notifier, links each Ship back to this keeper
 * along with its Spine components, waits until the end of the frame, then builds skins for the
 * first two variants and calls UpdateShip. VariantNumber and NextVariant change the selection and
 * call UpdateShip, which toggles each variant and rebuilds its skin. Sinking spawns confetti over
 * the current variant's cells and hides the registered objects.
 */
using Animations.Spine;
using Skin.Spine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public struct ShipDefaultPosVariant
{
    public Vector3 Pos;
    public int Variant;

    public ShipDefaultPosVariant(Vector3 pos, int variant)
    {
        Pos = pos;
        Variant = variant;
    }
}

public class ShipKeeper : MonoBehaviour
{
    public int ShipType; //=> AllRefInInspector
    public Ship[] m_shipVariants; //=> AllRefInInspector
    /// <summary>
    /// Index into m_shipVariants; the ship property reads it directly.
    /// </summary>
    [SerializeField]
    private int m_currentVariant;
    private bool m_onBoard;
    public bool Sunk;
    public ShipPlaceSystemNotofier m_shipNotifier; //=> AllRefInInspector

    public ShipPack Pack; //=> AllRefInInspector

    private List<GameObject> _disableOnSink = new List<GameObject>();

    [SerializeField]
    public int VariantNumber
    {
        get
        {
            return m_currentVariant;
        }
        set
        {   
            // Out-of-range values are ignored without notice, so the old variant stays shown.
            if (value >= 0 && value < m_shipVariants.Length)
            {
                m_currentVariant = value;
                UpdateShip();
            }
        }
    }

    public bool OnBoard
    {
        get
        {
            return m_onBoard;
        }
        set
        {
            // Every assignment notifies the notifier, even when the value is unchanged; without a
            // notifier only the flag is stored.
            m_onBoard = value;
            if (m_onBoard)
            {
                if (m_shipNotifier != null)
                {
                    m_shipNotifier.ShipPlaceToBoard(this);
                }
            }
            else
            {
                if (m_shipNotifier != null)
                {
                    m_shipNotifier.ShipRemoveFromBoard(this);
                }
            }
        }
    }

    void Awake()
    {

    }

    IEnumerator Start()
    {
        if (m_shipNotifier != null)
        {
            m_shipNotifier.AddShip(this);
        }

        foreach (var item in m_shipVariants)
        {
            item.shipKeeper = this;
            item.SpineAnimation = item.gameObject.GetComponentInChildren<SpineAnimationController>(true);
            item.SpineSkin = item.gameObject.GetComponentInChildren<SpineSkinController>(true);
        }

        yield return new WaitForEndOfFrame();

        // Indices 0 and 1 are used directly, so at least two variants are required. UpdateShip
        // then turns off every variant except the current one.
        m_shipVariants[0].gameObject.SetActive(true);
        m_shipVariants[1].gameObject.SetActive(true);

        m_shipVariants[0].SpineSkin.BuildCells(ShipType, false);
        // The second variant is built with the flag set, matching SetActiveShipVariant, which
        // passes true for any variant other than 0.
        m_shipVariants[1].SpineSkin.BuildCells(ShipType,true);

        UpdateShip();
    }

    public Ship ship
    {
        get
        {
            return m_shipVariants[m_currentVariant];
        }
    }

    public Ship[] shipAllVariants
    {
        get
        {
            return m_shipVariants;
        }
    }

    public void NextVariant()
    {
        // Wraps around: with two variants, 1 steps to 0.
        m_currentVariant++;
        if (m_currentVariant >= m_shipVariants.Length)
        {
            m_currentVariant = 0;
        }
        UpdateShip();
    }

    private void UpdateShip()
    {
        for (int i = 0; i < m_shipVariants.Length; i++)
        {
            if (i == m_currentVariant)
            {
                SetActiveShipVariant(true, m_shipVariants[i]);
            }
            else
            {
                SetActiveShipVariant(false, m_shipVariants[i]);
            }
        }
    }

    private void SetActiveShipVariant(bool val, Ship ship)
    {
        ship.gameObject.SetActive(val);

        // Skins are rebuilt only after SpineAnimation has been assigned, as Start does; before
        // that, switching variants only toggles the GameObject.
        if (ship.SpineAnimation != null)
        {
            // Variant 0 gets false and every other variant gets true.
            ship.SpineSkin.BuildCells(ShipType, ship == m_shipVariants[0] ? false : true);
            ship.SpineAnimation.SetTypeOfEyes(ShipType);
        }
    }

    public void AddObejctsOnSinkDisable(GameObject g)
    {
        _disableOnSink.Add(g);
    }

    public void BlowConfitie()
    {
        // The notifier's pack is used when a notifier is set; Pack is the fallback.
        ShipPack pack = m_shipNotifier == null ? Pack : m_shipNotifier.m_ShipPack;

        var cells = ship.Cells;
        // Spawns one confetti instance for each cell of the current variant, placed at that cell's
        // cellKeeper.
        for (int i = 0; i < cells.Count; i++)
        {
            GameObject confetti = Instantiate(pack.ConfitieEffect);
            confetti.transform.position =  cells[i].cellKeeper.transform.position;
        }
    }

    public void SinkAnimation(float delay)
    {
        // I_SkinkAnimation is called by name after delay seconds.
        Invoke("I_SkinkAnimation", delay);
    }
    private void I_SkinkAnimation()
    {
        BlowConfitie();

        // Objects added through AddObejctsOnSinkDisable are hidden here, after the confetti is
        // spawned.
        for (int i = 0; i < _disableOnSink.Count; i++)
        {
            _disableOnSink[i].SetActive(false);
        }

        ship.SpineAnimation.gameObject.SetActive(false);
    }
}

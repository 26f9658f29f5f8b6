/*
 * Asset holding the ship box prefab and two effect prefabs.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShipPack", menuName = "System/ShipPack")]
public class ShipPack : ScriptableObject
{
    public GameObject m_ShipBox;
    public GameObject ConfitieEffect;
    public GameObject ConfitieOnHit;
}

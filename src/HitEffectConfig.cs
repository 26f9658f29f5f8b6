/*
 * Asset listing hit effects. Integer Random.Range excludes its maximum, so every index can be
 * chosen; an empty list throws.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "HitEffectConfig", menuName="System/HitEffectConfig")]
public class HitEffectConfig : ScriptableObject
{
    [System.Serializable]
    public class Effect
    {
        public string Name;
        public MeshAnimation MeshAnimation;
        public GameObject Particle;
    }

    public List<Effect> Effects;

    public Effect GetRandomEffect()
    {
        int rnd = Random.Range(0, Effects.Count);

        return Effects[rnd];
    }
}

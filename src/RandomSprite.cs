/*
 * Picks a sprite with weighting by rejection: an entry is chosen uniformly, then kept only if its
 * randomPower is at least a random threshold between 0 and 0.9, and otherwise the draw repeats
 * recursively.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "RandomSprites", menuName = "System/RandomSprites", order = 1)]
public class RandomSprite : ScriptableObject
{
    public RandSprite[] randomSprites;
    public Material spriteMaterial;
    public Sprite GetRandomSprite()
    {
        // Example: an entry with power 0.45 survives about half the times it is drawn, and any
        // power of 0.9 or more always survives.
        var randomPower = UnityEngine.Random.RandomRange(0f, 0.9f);
        var indx = UnityEngine.Random.RandomRange(0, randomSprites.Length);
        if (randomSprites[indx].randomPower >= randomPower)
        {
            return randomSprites[indx].sprite;
        }
        return GetRandomSprite();

    }
}

[System.Serializable]
public class RandSprite
{
    public Sprite sprite;
    /// <summary>
    /// Values above 0.9 behave like 0.9, since the threshold never exceeds it.
    /// </summary>
    [Range(0, 1f)]
    public float randomPower;
}

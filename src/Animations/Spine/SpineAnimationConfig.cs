/*
 * Holds the per-ship animation settings list and picks one entry either at random or by cell
 * count. Each entry pairs an eyes part and a body part, and each part names a skeleton asset, a
 * skin and four state animation names (hit, idle, miss, out).
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace Animations.Spine
{
    [CreateAssetMenu(fileName = "SpineAnimationConfig", menuName = "System/SpineAnimationConfig", order = 1)]
    public class SpineAnimationConfig : ScriptableObject
    {
        public List<SpineAnimationSettings> SpineAnimationSettings;

        /// <summary>
        /// Unity's integer RandomRange excludes the upper bound, so the index falls in 0..Count-1;
        /// an empty list makes the indexer throw.
        /// </summary>
        public SpineAnimationSettings GetRandomSkin()
        {
            int indx = UnityEngine.Random.RandomRange(0, SpineAnimationSettings.Count);
            return SpineAnimationSettings[indx];
        }
        
        /// <summary>
        /// Linear search that returns the first entry whose numOfCells matches; with no match it
        /// falls back to entry 0, e.g. asking for 5 when entries cover 1..4 returns the first
        /// entry.
        /// </summary>
        public SpineAnimationSettings GetSkinForShip(int numberOfCells)
        {
            for (int i = 0; i < SpineAnimationSettings.Count; i++)
            {
                if (SpineAnimationSettings[i].numOfCells == numberOfCells)
                {
                    return SpineAnimationSettings[i];
                }
            }

            return SpineAnimationSettings[0];
        }
    }

    [System.Serializable]
    public class SpineAnimationSettings
    {
        public string name;
        public int numOfCells;
        public SpineAnimationBodyPart Eyes;
        public SpineAnimationBodyPart Body;
    }

    [System.Serializable]
    public class SpineAnimationBodyPart
    {
        public SkeletonDataAsset AssetData;
        public string AnimationSkinName;
        public SpineAnimationStateNames States;
    }

    [System.Serializable]
    public class SpineAnimationStateNames
    {
        public string Hit;
        public string Idle;
        public string Miss;
        public string Out;
    }
}

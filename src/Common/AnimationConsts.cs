/*
 * Shared animation timings kept as mutable static fields, so any code can read or change them
 * without an instance.
 */
using Localisation;
using UnityEngine;
namespace Common
{
    public static class AnimationConsts
    {
        public static float EnemySink = 3;
        public static float EnemySinkShowAnimation = 1;
        public static float EnemtShootAnimation = 3;
        public static float OnNoShipsDelay = 3;
        public static float OnHitAnimationTime = 1;
        public static float OnMissAnimationTime = 2;
        public static float ShipSinkAnimation = 3;
    }
}

/*
 * Holds editable animation timings as a ScriptableObject asset created from the
 * System/AnimationConfig menu, for shot, sinking and win/lose delays.
 */
using UnityEngine;

namespace com.Graphics.Animations
{
    [CreateAssetMenu(fileName = "AnimationConfig", menuName = "System/AnimationConfig")]
    public class AnimationConfig : ScriptableObject
    {
        public float ShowShootAnimation = 2.2f;
        public float ShowEnemyShipSinkedAnimation = 2.2f;
        public float ShowMyShipSinkingAnimation = 2.0f;
        public float SinkAnimation = 3.0f;
        public float WinLoseDelay = 3f;

    }

}

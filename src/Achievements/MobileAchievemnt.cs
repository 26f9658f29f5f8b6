/*
 * Implements IAchievement with an empty constructor and a OneKill method that does nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Achievements
{
    class MobileAchievemnt : IAchievement
    {
        public MobileAchievemnt()
        {
        }

        public void OneKill()
        {
        }
    }
}

/*
 * Declares an achievement contract with a single OneKill notification method.
 */
using UnityEngine;
using UserStats.Common;
using UserStats.Data;

namespace Achievements
{
	internal interface IAchievement
	{
		void OneKill();
	}
}

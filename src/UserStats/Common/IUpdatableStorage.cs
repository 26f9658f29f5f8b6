/*
 * Contract for storage that refreshes its configuration through UpdateConfigs.
 */
using UnityEngine;
using UserStats.Common;
using UserStats.Data;

namespace UserStats.Common
{
	public interface IUpdatableStorage
	{
		void UpdateConfigs();
	}
}

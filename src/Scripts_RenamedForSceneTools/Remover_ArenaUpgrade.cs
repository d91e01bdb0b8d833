/*
 * Stores an upgrade value and a level range whose bounds default to -1. Nothing here reads them.
 */
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	public class Remover_ArenaUpgrade : MonoBehaviour
	{
		public Headquarters_Upgradeable.UpgradeValues myUpgrade = Headquarters_Upgradeable.UpgradeValues.NONE;

		public int MinLevel = -1;

		public int MaxLevel = -1;
	}
}

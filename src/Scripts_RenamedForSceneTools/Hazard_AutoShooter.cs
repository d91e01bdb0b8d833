/*
 * Stores a weapon card filename, a faction that defaults to None, and flags for when and how to
 * fire. Nothing here reads them.
 */
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	public class Hazard_AutoShooter : MonoBehaviour
	{
		[Tooltip("The Filename of a weapon MadCard to fire.")]
		public string RangedWeapon;

		public Factions myFaction = Factions.None;

		public bool FireOnStart = true;

		public bool PlayFireSound;

		public bool FireOnEnable;

		public bool MuzzleFlare;

		public bool AutomaticFire;

		public bool CosmeticOnly;
	}
}

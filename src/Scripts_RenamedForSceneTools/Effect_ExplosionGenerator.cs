/*
 * Stores an explosion card name, which defaults to PropaneTank, and an ignore-invincible flag.
 */
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	public class Effect_ExplosionGenerator : MonoBehaviour
	{
		public bool ignoreInvincible;

		[Tooltip("The MadCard of the Explosion that occurs.")]
		public string Explosion = "PropaneTank";
	}
}

/*
 * Drips blood splats under a combatant for a limited time. NewBloodTrickle reuses the combatant's
 * existing trickle or adds one, and resets its timer. Update adds scaled time, sometimes spawns a
 * small downward splat, and removes the component when the character is gone or the timer passes
 * maxTimer.
 */
using System;
using UnityEngine;

namespace SubClass
{
	public class BloodTrickleEffect : MonoBehaviour
	{
		private void Update()
		{
			this.myBleedTimer += Game_Manager.timeScaled;
			// A splat is spawned only on frames where the random roll returns 0, so drips are
			// sporadic.
			if (this.myChar && PriteVan.randNum(0, 3) == 0)
			{
				Vector3 pos = this.myChar.myTransform.position + Vector3.up * 0.5f;
				Vector3 normal = Vector3.down + Vector3.right * ((float)PriteVan.randNum(-10, 10) / 10f) + Vector3.forward * ((float)PriteVan.randNum(-10, 10) / 10f);
				float inRadius = (float)PriteVan.randNum(10, 40) / 200f;
				Wounds_System.CreateSurfaceSplat(this.myChar, pos, 4f, normal, 0.01f, inRadius, false);
			}
			if (!this.myChar || this.myBleedTimer > this.maxTimer)
			{
				UnityEngine.Object.Destroy(this);
			}
		}

		public static void NewBloodTrickle(Combatant_Base inChar, float maxFrames)
		{
			if (!Game_Manager.gameOptions.Game_Blood_On)
			{
				return;
			}
			BloodTrickleEffect bloodTrickleEffect = inChar.myBloodTrickle ? inChar.myBloodTrickle : inChar.gameObject.AddComponent<BloodTrickleEffect>();
			inChar.myBloodTrickle = bloodTrickleEffect;
			bloodTrickleEffect.myChar = inChar;
			// A longer request replaces what is left of the current trickle, and a shorter one
			// adds a quarter of its length to it. For example, with maxTimer 100 and timer 40, 60
			// frames remain. A request for 80 gives 80. A request for 20 gives 60 + 5 = 65.
			bloodTrickleEffect.maxTimer = ((maxFrames >= bloodTrickleEffect.maxTimer - bloodTrickleEffect.myBleedTimer) ? maxFrames : (bloodTrickleEffect.maxTimer - bloodTrickleEffect.myBleedTimer + maxFrames * 0.25f));
			bloodTrickleEffect.myBleedTimer = 0f;
		}

		private float myBleedTimer;

		private float maxTimer;

		private Combatant_Base myChar;
	}
}

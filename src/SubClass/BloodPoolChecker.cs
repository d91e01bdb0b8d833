/*
 * Added to a dying combatant to lay a blood pool once the body has settled. For the first 60 units
 * of scaled scene time it does nothing. After that it removes itself if the combatant is gone or
 * has not run its kill routine. Otherwise it waits until two core parts are nearly still, creates
 * the splat and removes itself.
 */
using UnityEngine;

namespace SubClass
{
	public class BloodPoolChecker : MonoBehaviour
	{
		public static void AddPoolChecker(Combatant_Base inComb)
		{
			BloodPoolChecker bloodPoolChecker = inComb.gameObject.AddComponent<BloodPoolChecker>();
			bloodPoolChecker.myCombatant = inComb;
			bloodPoolChecker.frameCreated = Game_Manager.timeInSceneScaled;
			bloodPoolChecker.myScale = inComb.MyScale;
		}

		private void Update()
		{
			if (Game_Manager.timeInSceneScaled < this.frameCreated + 60f)
			{
				return;
			}
			if (!this.myCombatant || !this.myCombatant.HaveRunKillMe)
			{
				Object.Destroy(this);
				return;
			}
			// The squared speeds of both parts must sum below 1. For example, speeds of 0.6 and
			// 0.7 give 0.36 + 0.49 = 0.85, which passes.
			if (this.myCombatant.myAnimator_Character.CoreParts[1].velocity.sqrMagnitude + this.myCombatant.myAnimator_Character.CoreParts[2].velocity.sqrMagnitude < 1f)
			{
				if (!this.myCombatant.HasDeathFlag(DeathFlags.Burned))
				{
					this.CreateMySplat(0.1f);
				}
				Object.Destroy(this);
			}
		}

		public void CreateMySplat(float inStartScale)
		{
			if (!this.myCombatant.myDeathFlags.Contains(DeathFlags.Burned) && !this.myCombatant.myDeathFlags.Contains(DeathFlags.Frozen) && !this.myCombatant.myDeathFlags.Contains(DeathFlags.Electrocuted))
			{
				// The pool starts at inStartScale times the combatant's scale and grows to a
				// random scale of about 1.5 to 2 times it.
				Wounds_System.CreateLiquidPool(this.myCombatant, this.myCombatant.myAnimator.ReturnCentralPoint().position + Vector3.up, inStartScale * this.myScale, (float)PriteVan.randNum(150, 200) / 100f * this.myScale, true, Wounds_System.PoolCard.Materials2);
			}
		}

		private Combatant_Base myCombatant;

		private float myScale;

		private float frameCreated;
	}
}

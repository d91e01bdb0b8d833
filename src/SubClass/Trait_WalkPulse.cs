/*
 * Makes a character's walk speed pulse. It moves speedPulse up and down between about 0.1 and 1.75
 * while the character is in the base state and not sprinting, and holds it at 1 otherwise. The
 * component removes itself once the character is gone.
 */
using UnityEngine;

namespace SubClass
{
	public class Trait_WalkPulse : MonoBehaviour
	{
		public void Init(Combatant_Base inChar)
		{
			this.myChar = inChar;
			this.myChar.speedPulse = (float)PriteVan.randNum(this.min, this.max);
		}

		private void LateUpdate()
		{
			if (!this.myChar)
			{
				Object.Destroy(this);
				return;
			}
			if (this.myChar.amSprinting || this.myChar.currentRepository)
			{
				this.myChar.speedPulse = 1f;
				return;
			}
			// Direction flips only after a bound is crossed, so the value briefly overshoots each
			// bound.
			if (this.myChar.speedPulse < this.min)
			{
				this.mod = 1;
			}
			else if (this.myChar.speedPulse > this.max)
			{
				this.mod = -1;
			}
			// The step is 0.02 × scaled time, so going from 0.1 to 1.75 takes about 82 units of
			// scaled time.
			this.myChar.speedPulse = ((this.myChar.myState == StateList.Base && !this.myChar.amSprinting) ? (this.myChar.speedPulse + Game_Manager.timeScaled * 0.02f * (float)this.mod) : 1f);
		}

		private Combatant_Base myChar;

		private int mod = 1;

		private readonly float min = 0.1f;

		private readonly float max = 1.75f;
	}
}

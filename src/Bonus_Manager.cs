/*
 * Creates flat and percentage stat bonuses, attaches them to a character's data under the object
 * that granted them, and reads them back to scale values. GiveBonus builds a Bonus and passes it
 * with its source to Char_Data.GiveBonus, and RemoveBonuses later hands that same source to
 * Char_Data.RemoveBonus. Per BonusType, a two-slot float array holds the summed flat amount at
 * index 0 and the summed percentage at index 1, and the static RecalculateBonuses rebuilds one
 * such entry. The ReturnBonusValue overloads turn those slots into an amount added to a starting
 * value, and ApplyBonusAndPenaltyToDamage totals them per damage source and type. The rest formats
 * display names for bonus stats and prices a list of them as a cost multiplier.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bonus_Manager {
    /// <summary>
    /// One granted bonus. Amount is added as-is when amPercent is false, otherwise it is a fraction
    /// of the starting value, so 0.2 means +20% and -0.3 means -30%.
    /// </summary>
    public class Bonus {
        public BonusType Type;
        public float Amount;
        public bool amPercent;
        public string myIdentifier;

        /// <summary>
        /// The constructor leaves myIdentifier null.
        /// </summary>
        public Bonus(BonusType inType, float inAmount, bool inAmPercent) {
            this.Type = inType;
            this.Amount = inAmount;
            this.amPercent = inAmPercent;
        }
    }

    /// <summary>
    /// Every entry gets the same source object, which is what RemoveBonuses later takes.
    /// </summary>
    public static void GiveBonuses(Char_Data inDude, List<BonusStats> inBonusStatsFromCard, System.Object inSource) {
        for (int i = 0; i < inBonusStatsFromCard.Count; i++) {
            GiveBonus(inDude, inBonusStatsFromCard[i], inSource);
        }
    }
    public static Bonus GiveBonus(Char_Data inDude, BonusStats inBonusStatFromCard, System.Object inSource) {
        return GiveBonus(inDude, inBonusStatFromCard.Type, inBonusStatFromCard.Amount, inBonusStatFromCard.amPercent, inSource);
    }
    /// <summary>
    /// The created Bonus is returned so a caller can keep it and change its amount through
    /// AlterBonus, as Buff_Kinetic_Start does.
    /// </summary>
    public static Bonus GiveBonus(Char_Data inDude, BonusType inType, float inValue, bool inAmPercent, System.Object inSource) {
        Bonus bonusHolder = new Bonus(inType, inValue, inAmPercent);

        inDude.GiveBonus(inSource, bonusHolder);

        return bonusHolder;
    }

    public static void RemoveBonuses(Char_Data inDude, System.Object inSource) {
        inDude.RemoveBonus(inSource);
    }

    /// <summary>
    /// Changes the shared Bonus instance in place, then asks the character to recalculate only that
    /// bonus's type. Without the recalculation the cached slot totals would keep the old amount.
    /// </summary>
    public static void AlterBonus(Char_Data inDude, Bonus inBonus, float inNewValue) {
        inBonus.Amount = inNewValue;

        inDude.RecalculateBonuses(inBonus.Type, true);
    }

    /// <summary>
    /// Zeroes both slots for one type and re-sums every bonus of that type. Example: +5 flat, +0.2
    /// percent and -0.1 percent give [5, 0.1]. Both dictionaries must already hold the type, or the
    /// indexer throws KeyNotFoundException.
    /// </summary>
    public static void RecalculateBonuses(Dictionary<BonusType, float[]> inBonusValues, Dictionary<BonusType, List<Bonus>> inBonuses, BonusType inType) {
        inBonusValues[inType][0] = 0;
        inBonusValues[inType][1] = 0;

        foreach (Bonus aBonus in inBonuses[inType]) {
            if (aBonus.amPercent) {
                inBonusValues[inType][1] += aBonus.Amount;
            } else {
                inBonusValues[inType][0] += aBonus.Amount;
            }
        }
    }

    public static float ReturnBonusValue(Combatant_Base inDude, BonusType inType, float startingValue) {
        return ReturnBonusValue(inDude.myData, inType, startingValue);
    }
    /// <summary>
    /// Returns only the bonus part, not the starting value plus bonus. It is 0 when the character
    /// has no bonuses or none of this type, so callers can always add the result.
    /// </summary>
    public static float ReturnBonusValue(Char_Data inDude, BonusType inType, float startingValue) {
        if (inDude.HaveBonuses && inDude.myBonusValues.ContainsKey(inType)) {
            return ReturnBonusValue(inDude.myBonusValues, inType, startingValue);
        } else {
            return 0;
        }
    }
    /// <summary>
    /// Flat plus percentage times the starting value. Example: slots [3, 0.25] with a starting
    /// value of 40 give 3 + 10 = 13.
    /// </summary>
    public static float ReturnBonusValue(Dictionary<BonusType, float[]> inBonusValues, BonusType inType, float startingValue) {
        return inBonusValues[inType][0] + (inBonusValues[inType][1] * startingValue);
    }
    public static float ReturnValueWithBonus(Combatant_Base inDude, BonusType inType, float startingValue) {
        return ReturnValueWithBonus(inDude.myData, inType, startingValue);
    }
    /// <summary>
    /// Example: with slots [3, 0.25], a starting value of 40 becomes 40 + 13 = 53.
    /// </summary>
    public static float ReturnValueWithBonus(Char_Data inDude, BonusType inType, float startingValue) {
        return startingValue + ReturnBonusValue(inDude, inType, startingValue);
    }
    public static float ReturnBonus_Percent(Combatant_Base inDude, BonusType inType) {
        return ReturnBonus_Percent(inDude.myData, inType);
    }
    /// <summary>
    /// Reads only the percentage slot and ignores any flat amount of the type.
    /// </summary>
    public static float ReturnBonus_Percent(Char_Data inDude, BonusType inType) {
        if (!inDude.HaveBonuses || !inDude.myBonusValues.ContainsKey(inType)) {
            return 0;
        }

        return inDude.myBonusValues[inType][1];
    }

    /// <summary>
    /// Every bonus is computed against the original inDamage, so percentages add together instead
    /// of compounding. Zero or negative damage and characters without bonuses pass through
    /// unchanged. Example: 10 melee Blunt damage with DamageFromH2H at 0.1 percent and
    /// DamageFromPhysical at flat 2 gives 10 + 1 + 2 = 13.
    /// </summary>
    public static float ApplyBonusAndPenaltyToDamage(Char_Data inData, DamageType inType, DamageSource inSource, float inDamage) {
        if (!inData.HaveBonuses || inDamage <= 0) {
            return inDamage;
        }

        float finalDamage = 0;

        // Only Unarmed and Melee sources add anything here, through DamageFromH2H, and it stacks
        // with the type bonus below.
        switch (inSource) {
            case DamageSource.Unarmed:
            case DamageSource.Melee:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromH2H, inDamage);
                break;
        }
        // Ballistic, Blunt, Biting, Slashing, Piercing and Explosive add DamageFromPhysical plus
        // their own bonus. Burn, Shock, Cold and Caustic add DamageFromElements plus their own.
        // The remaining listed types add only their own bonus, and unlisted types add nothing.
        switch (inType) {
            case DamageType.Ballistic:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromPhysical, inDamage);
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromBullet, inDamage);
                break;
            case DamageType.Blunt:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromPhysical, inDamage);
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromBlunt, inDamage);
                break;
            case DamageType.Biting:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromPhysical, inDamage);
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromBite, inDamage);
                break;
            case DamageType.Slashing:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromPhysical, inDamage);
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromSlash, inDamage);
                break;
            case DamageType.Piercing:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromPhysical, inDamage);
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromPierce, inDamage);
                break;
            case DamageType.Explosive:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromPhysical, inDamage);
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromExplosive, inDamage);
                break;
            case DamageType.Stun:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromStun, inDamage);
                break;
            case DamageType.Negative:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromNega, inDamage);
                break;
            case DamageType.Prime:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromPrime, inDamage);
                break;
            case DamageType.DeRes:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromDeRes, inDamage);
                break;
            case DamageType.Force:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromForce, inDamage);
                break;
            case DamageType.Burn:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromElements, inDamage);
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromFire, inDamage);
                break;
            case DamageType.Shock:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromElements, inDamage);
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromShock, inDamage);
                break;
            case DamageType.Cold:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromElements, inDamage);
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromCold, inDamage);
                break;
            case DamageType.Caustic:
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromElements, inDamage);
                finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromAcid, inDamage);
                break;
            default:
                break;
        }
        // DamageFromAll applies to every hit, whatever its type or source.
        finalDamage += Bonus_Manager.ReturnBonusValue(inData, BonusType.DamageFromAll, inDamage);
        return inDamage + finalDamage;
    }

    public static string ReturnDefaultName(BonusStats inBonus, bool amShort) {
		string result = ReturnDefaultName(inBonus);

		if (amShort) {
			// Spaces go first so the multi-word patterns below match the joined name.
			result = result.Replace(" ", "");

			// Order matters: "DamageFrom" must be replaced before "Damage" and "From". "Damage
			// From Fire" becomes "DamageFromFire" and then "vulnFire"; in the other order it would
			// end as "DmgByFire".
			result = result.Replace("DamageFrom", "vuln");
			result = result.Replace("Damage", "Dmg");
			result = result.Replace("Magazine", "Mag");
			result = result.Replace("RateOfFire", "RoF");
            result = result.Replace("Rate-of-Fire", "RoF");
			result = result.Replace("TacBar", "Tac");
			result = result.Replace("From", "By");
			result = result.Replace("Level", "Lvl");
			result = result.Replace("Encumbrance", "Encumb");
			result = result.Replace("Encumber", "Encumb");
			result = result.Replace("TraumaRegen", "Regen");
			result = result.Replace("Resist", "vs");
			result = result.Replace("Ballistic", "Bullet");
			result = result.Replace("Explosive", "Splode");
			result = result.Replace("Physical", "Phys");
		} else {
            // The long form expands abbreviations and lowercases "From", so "Damage From Fire"
            // becomes "Damage from Fire".
            result = result.Replace("H2H", "Hand-to-Hand");
            result = result.Replace("Tac", "Tac-");
            result = result.Replace("RoF", "Rate-of-Fire");
			result = result.Replace("From", "from");
        }

		return result;
    }
	/// <summary>
	/// A few types have fixed names. Any other type uses its enum name with "Stat_" stripped and a
	/// space inserted before each character that equals its uppercase form, unless the previous
	/// character is an underscore or a space. For example "MoveSpeed" becomes "Move Speed" and
	/// "Stat_Strength" becomes "Strength".
	/// </summary>
	static string ReturnDefaultName(BonusStats inBonus) {
        switch(inBonus.Type) {
            case BonusType.ExtraMags:
            return "Extra Mag";
            case BonusType.ExtraMags_Handgun:
            return "Handgun Mag";
            case BonusType.ExtraMags_Standard:
            return "Standard Mag";
            case BonusType.ExtraMags_Heavy:
            return "Heavy Mag";
            case BonusType.ExtraAmmo_Thrown:
            return "Thrown Ammo";
            case BonusType.RateOfFireNon_Automatics:
            return "Non-Auto Rate-of-Fire";
            default:
            string result = inBonus.Type.ToString();
            result = result.Replace("Stat_", "");
            for (int i = 1; i < result.Length; i++) {
                string curString = result.Substring(i, 1);
                string prevString = result.Substring(i - 1, 1);
                if (curString == curString.ToUpper() && prevString != "_" && prevString != " ") {
                    result = result.Insert(i, " ");
                    // The inserted space pushes the current character to i+1, so this extra step
                    // stops the loop from visiting that capital again.
                    i++;
                }
            }
            return result;
        }
	}

    /// <summary>
    /// Starts at 1, so an empty list costs 1. Each bonus adds its own share, and bonuses not marked
    /// good can pull the total below 1.
    /// </summary>
    public static float CostMult(List<BonusStats> inBonuses) {
        float result = 1;
        for (int i = 0; i < inBonuses.Count; i++) {
            result += CostMult(inBonuses[i]);
        }
        return result;
    }
    /// <summary>
    /// The type sets a base weight: 2 for the four core stats, 0.4 for the other listed stats and
    /// thrown ammo, 0.2 to 0.6 for magazines, and 0.1 otherwise. That weight is multiplied by
    /// Amount, and by 20 more for percentages. Examples: good Stat_Strength of 3 gives 6; good
    /// percent AllDamage of 0.2 gives 0.1 × 0.2 × 20 = 0.4, and the same bonus not marked good
    /// gives -0.1.
    /// </summary>
    static float CostMult(BonusStats inBonus) {
        float cost = 0;
        switch (inBonus.Type) {
            case BonusType.ExtraMags:
                cost += .6f;
                break;
            case BonusType.ExtraMags_Handgun:
                cost += .2f;
                break;
            case BonusType.ExtraMags_Standard:
                cost += .3f;
                break;
            case BonusType.ExtraMags_Heavy:
                cost += (.4f);
                break;

            case BonusType.ExtraAmmo_Thrown:
                cost += .4f;
                break;

            case BonusType.AllDamage:
                cost += .1f;
                break;

            case BonusType.Stat_Strength:
                cost += 2;
                break;
            case BonusType.Stat_Dexterity:
                cost += 2;
                break;
            case BonusType.Stat_Endurance:
                cost += 2f;
                break;
            case BonusType.Stat_Tactics:
                cost += 2f;
                break;
            case BonusType.Stat_Athletics:
                cost += .4f;
                break;
            case BonusType.Stat_Critical:
                cost += .4f;
                break;
            case BonusType.Stat_Force:
                cost += .4f;
                break;
            case BonusType.Stat_Lethality:
                cost += .4f;
                break;
            case BonusType.Stat_Senses:
                cost += .4f;
                break;
            case BonusType.Stat_Strive:
                cost += .4f;
                break;

            default:
                cost += .1f;
                break;
        }
        cost *= inBonus.Amount;
        if (inBonus.amPercent) {
            cost *= 20;
        }
        // Taking the absolute value means the sign depends only on markAsGood, never on the sign
        // of Amount.
        cost = Mathf.Abs(cost);
        if (!inBonus.markAsGood) {
            // Negative bonuses actually bring the cost down.
            cost *= -.25f;
        }
        return cost;
    }
}

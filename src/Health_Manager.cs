/*
 * Tracks health as a stack of corpus layers plus a trauma meter instead of plain hit points. Hits
 * add trauma, scaled by the active layer's multiplier. When a hit lands while trauma is already at
 * its cap, the active layer breaks. The active layer is the highest unbroken one, layers break
 * from the top down, and a character counts as dead once layer 0 is broken. The remaining methods
 * build, reload, break and regenerate these layer arrays, and some of them notify the owner
 * through LostACorpus or RefreshBonuses_CurrentCorpus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*TRAUMA SYSTEM*/
/*  Characters take traumatic hit instead of damage
 *  When Traumatic Hit adds up to beyond total max health, a corpus layer is cracked
 */
public class Health_Manager {
    private static float HealthCalc_Standard(Char_Data inDude) => inDude.MyHealth;

    /// <summary>
    /// On Madness difficulty the loss is divided by the character's scale. With health 100 and a
    /// loss of 0.66, scale 1 gives 34 and scale 2 gives 67.
    /// </summary>
    private static float HealthCalc_Madness(Char_Data inDude) => inDude.MyHealth - (inDude.MyHealth * (HeathLossByDifficulty / inDude.myScale));

    public delegate float HealthCalc(Char_Data inDude);

    public static HealthCalc GameHealthCalc = HealthCalc_Standard;
    public static float HeathLossByDifficulty = 1;

    private const float StaggerThreshBonus = 1.3f;

    /// <summary>
    /// The fields marked NonSerialized are not saved, so loaded blocks have to be rebuilt from
    /// myCardName (see CleanCorpusOnLoad).
    /// </summary>
    [System.Serializable]
    public struct CorpusBlock {
        public string myName;
        public string myCardName;
        [NonSerialized] public StatCard_Corpus myCard;
        public bool amBroken;
        public float myDamageMult;
        public List<TraitList> myBonusTraits;
        [NonSerialized] public int DeathEvent_Current;
        [NonSerialized] public int DeathEvent_Attempts;

        public CorpusBlock(StatCard_Corpus inCard) {
            // The card is passed by ref, so it may be replaced by its override before any values
            // are copied from it.
            StatCard_Base.FixForOverride(ref inCard);
            myName = inCard.name;
            amBroken = false;
            myCard = inCard;
            myCardName = inCard.name;
            myDamageMult = inCard.DamageMultiplier;
            myBonusTraits = inCard.BonusTraits;
            DeathEvent_Current = DeathEvent_Attempts = 0;
        }
    }

    public static void SetHealthMultByDifficulty(GameDifficulty inDiff) {
        GameHealthCalc = inDiff == GameDifficulty.Madness ? HealthCalc_Madness : HealthCalc_Standard;
        HeathLossByDifficulty = inDiff == GameDifficulty.Madness ? 0.66f : 0;
    }

    public static StatCard_Corpus DefaultPlayerCorpus;

    public static void DefineDefaultCorpus() {
        DefaultPlayerCorpus = StatCard_Base.ReturnCardByName<StatCard_Corpus>("Hero");
    }

    public static CorpusBlock ReturnCorpus(StatCard_Corpus inCard) {
        return new CorpusBlock(inCard);
    }

    public static CorpusBlock[] ReturnNewCorpusTrack(StatCard_Corpus[] inCards) {
        CorpusBlock[] newBlock = new CorpusBlock[inCards.Length];
        for (int index1 = 0; index1 < inCards.Length; index1++) {
            newBlock[index1] = new CorpusBlock(inCards[index1]);
        }return newBlock;
    }

    /// <summary>
    /// Each block is rebuilt from its saved card name, and the default player corpus is used when
    /// the lookup fails. DefineDefaultCorpus must therefore have run first. Every rebuilt block
    /// starts unbroken, so saved broken flags are not kept.
    /// </summary>
    public static void CleanCorpusOnLoad(CorpusBlock[] inHealthTrack) {
        for (int index1 = 0; index1 < inHealthTrack.Length; index1++) {
            StatCard_Corpus consideredCorpus = StatCard_Base.ReturnCardByName<StatCard_Corpus>(inHealthTrack[index1].myCardName);
            if (!consideredCorpus)
                consideredCorpus = DefaultPlayerCorpus;
            inHealthTrack[index1] = ReturnCorpus(consideredCorpus);
        }
    }

    public static bool ApplyDamage(Target_Object inTarget, float inDmg, bool amWeakSpot, bool ignoreThresh = false, bool noKill = false, DamageType inType = DamageType.None, DamageSource inSource = DamageSource.Terrain, bool ignoreInvincible = false) {
        // Applies target-specific bonuses, then passes to the main overload with no attacker.
        inDmg = inTarget.ReturnDamageAfterBonuses(inType, inSource, inDmg);
        return ApplyDamage(inTarget, inDmg, amWeakSpot, ignoreThresh, noKill, inType, inSource, null, ignoreInvincible);
    }

    public static bool ApplyDamage(Target_Object inTarget, float inDmg, bool amWeakSpot, bool ignoreThresh = false, bool noKill = false, DamageType inType = DamageType.None, DamageSource inSource = DamageSource.Terrain, Target_Object inAttacker = null, bool ignoreInvincible = false) {
        int indexIncomingDamageAffects = ReturnActiveCorpusIndex(inTarget.MyCorpusTrack);
        inDmg *= inTarget.MyCorpusTrack[indexIncomingDamageAffects].myDamageMult;
        if ((!ignoreInvincible && inTarget.ReturnAmInvincible()) || inDmg < 0)
        { inDmg = 0;}
        else if (amWeakSpot)
        { inDmg *= 1.2f;}

        noKill |= inTarget.ReturnAmUnbreakable();

        // Unless the threshold is ignored, a hit can break a layer only if trauma was already at
        // its cap before this hit. With health 10, a 5-damage hit at trauma 8 fills trauma to 10
        // but does not break a layer; the next hit does.
        if (!ignoreThresh)
        {noKill |= inTarget.am_Staggerable ? (!CheckTraumaAtThresh_Stagger(inTarget)) : (!CheckTraumaAtThresh(inTarget));}

        inTarget.myTrauma += inDmg;

        // Staggerable targets have a cap 1.3 times their health. For those targets, an overflow
        // clamps trauma to the larger value.
        float threshSize = inTarget.MyHealth * (inTarget.am_Staggerable ? StaggerThreshBonus : 1);
        // A breaking hit returns true without clamping trauma or calling TookAHit.
        if (!noKill && inTarget.myTrauma >= threshSize && !ReturnCharacterDead(inTarget)) {
            BreakCurrentCorpus(inTarget);
            return true;
        }
        inTarget.myTrauma = Mathf.Min(inTarget.myTrauma, threshSize);
        inTarget.TookAHit(inDmg, inAttacker, inType, inSource, amWeakSpot);
        return false;
    }

    public static CorpusBlock ReturnActiveCorpus(Target_Object inChar) { return inChar.MyCorpusTrack[ReturnActiveCorpusIndex(inChar)]; }
    public static CorpusBlock ReturnActiveCorpus(Char_Data inChar) { return inChar.myCorpusTrack[ReturnActiveCorpusIndex(inChar)]; }

    public static int ReturnActiveCorpusIndex(Target_Object inChar) { return ReturnActiveCorpusIndex(inChar.MyCorpusTrack); }
    public static int ReturnActiveCorpusIndex(Char_Data inChar) { return ReturnActiveCorpusIndex(inChar.myCorpusTrack); }
    /// <summary>
    /// Scans from the top down and returns the highest unbroken index. For [unbroken, unbroken,
    /// broken] it returns 1. An all-broken track also returns 0, the same as a track whose only
    /// unbroken layer is 0.
    /// </summary>
    public static int ReturnActiveCorpusIndex(CorpusBlock[] inTrack) {
        for (int index1 = inTrack.Length - 1; index1 >= 0; index1--) {
            if (!inTrack[index1].amBroken)
            { return index1;}
        }
        return 0;
    }

    public static int ReturnLowestBrokenCorpusIndex(Target_Object inChar) { return ReturnLowestBrokenCorpusIndex(inChar.MyCorpusTrack); }
    public static int ReturnLowestBrokenCorpusIndex(CorpusBlock[] inTrack) {
        for (int index1 = 0; index1 < inTrack.Length; index1++) {
            if (inTrack[index1].amBroken)
            { return index1;}
        }
        return -1;
    }

    public static bool CheckTraumaAtThresh(Target_Object inChar) { return CheckTraumaAtPercentOfThresh(inChar, 1); }
    public static bool CheckTraumaAtThresh_Stagger(Target_Object inChar) { return CheckTraumaAtPercentOfThresh(inChar, StaggerThreshBonus); }

    /// <summary>
    /// Equals handles exact equality, which happens after the clamp in ApplyDamage, so a value
    /// sitting exactly at the cap counts as reached.
    /// </summary>
    public static bool CheckTraumaAtPercentOfThresh(Target_Object inChar, float inPercentToFull) { return inChar.myTrauma.Equals(inChar.MyHealth * inPercentToFull) || inChar.myTrauma > inChar.MyHealth * inPercentToFull; }

    /// <summary>
    /// Breaks the given index directly and always notifies the owner. Its death-event counters are
    /// left untouched.
    /// </summary>
    public static void BreakCorpus(Target_Object inChar, int inIndex) {
        inChar.MyCorpusTrack[inIndex].amBroken = true;
        inChar.LostACorpus();
    }
    public static void BreakCurrentCorpus(Target_Object inChar) {
        int indexOfCorpus = ReturnActiveCorpusIndex(inChar.MyCorpusTrack);
        // This is false only when layer 0 is broken and the active index is 0, meaning every layer
        // was already broken. In that case no LostACorpus is raised.
        bool didntHaveFirstCorpus = inChar.MyCorpusTrack[0].amBroken == false || indexOfCorpus != 0;
        SetCorpusBroken(ref inChar.MyCorpusTrack[indexOfCorpus], true);
        if (didntHaveFirstCorpus)
        { inChar.LostACorpus();}
    }

    public static void BreakAllCorpus(Char_Data inChar) {
        BreakAllCorpus(inChar.myCorpusTrack);
    }

    public static void BreakAllCorpus(Target_Object inChar) {
        // The owner is notified once, and only if the character was alive before every layer was
        // broken.
        bool hadFirstCorpus = inChar.MyCorpusTrack[0].amBroken == false;
        BreakAllCorpus(inChar.MyCorpusTrack);
        if (hadFirstCorpus)
        { inChar.LostACorpus();}
    }
    public static void BreakAllCorpus(CorpusBlock[] inTrack) {
        for (int index1 = 0; index1 < inTrack.Length; index1++) {
            SetCorpusBroken(ref inTrack[index1], true);
        }
    }

    /// <summary>
    /// The death-event counters are reset only when a layer is restored, not when it breaks.
    /// </summary>
    private static void SetCorpusBroken(ref CorpusBlock inCorpus, bool inBroken) {
        inCorpus.amBroken = inBroken;
        if (!inBroken)
            inCorpus.DeathEvent_Current = inCorpus.DeathEvent_Attempts = 0;
    }

    public static bool ReturnCharacterDead(Target_Object inChar) { return ReturnCharacterDead(inChar.MyCorpusTrack); }
    public static bool ReturnCharacterDead(Char_Data inChar) { return ReturnCharacterDead(inChar.myCorpusTrack); }
    public static bool ReturnCharacterDead(CorpusBlock[] inTrack) { return inTrack[0].amBroken; }

    public static bool ReturnCorpusFull(Char_Data inChar) {
        return inChar.myCorpusTrack[inChar.myCorpusTrack.Length - 1].amBroken == false;
    }

    public static void ResetTrauma(Target_Object inChar) {
        inChar.myTrauma = 0;
    }

    /// <summary>
    /// Passing the track length as the inclusive upper index restores every layer.
    /// </summary>
    public static void RegenerateAllCorpus(Char_Data inChar) { RegenerateAllCorpus(inChar, inChar.myCorpusTrack.Length); }
    public static void RegenerateAllCorpus(Char_Data inChar, int highestIndex)
    {RegenerateAllCorpus_LOCAL(inChar.myCorpusTrack, highestIndex); inChar.RefreshBonuses_CurrentCorpus();}

    static void RegenerateAllCorpus_LOCAL(CorpusBlock[] inTrack, int highestIndex)
    {
        for (int index = 0;  index < inTrack.Length && index <= highestIndex; index++)
        { SetCorpusBroken(ref inTrack[index], false);}
    }

    /// <summary>
    /// The lowest broken layer is restored first. On a fully broken track this is index 0, which
    /// brings the character back from dead.
    /// </summary>
    public static void RegenerateOneCorpus(Char_Data inChar) {
        int lowestBroken = ReturnLowestBrokenCorpusIndex(inChar.myCorpusTrack);
        if (lowestBroken <= -1)
        { return;}
        SetCorpusBroken(ref inChar.myCorpusTrack[lowestBroken], false);
        inChar.RefreshBonuses_CurrentCorpus();
    }

    public static void RegenerateFirstCorpusOnly(Char_Data inChar)
    {
        if (inChar.myCorpusTrack.Length == 0 || !inChar.myCorpusTrack[0].amBroken)
        { return; }

        SetCorpusBroken(ref inChar.myCorpusTrack[0], false);
        inChar.RefreshBonuses_CurrentCorpus();
    }
}

/*
 * Animation card with clips, clip pairs and sub-group cards, plus spare per-set flags and numbers.
 * Its helpers pick an entry by index or at random. Group lookups resolve through OrOverride, and
 * the random group pick can return the card itself.
 */
using UnityEngine;

public class StatCard_Animation : StatCard_Base
{
    public AnimationClip[] myClips = new AnimationClip[] { };
    public AnimationPairBasic[] myPairs = new AnimationPairBasic[] { };
    public StatCard_Animation[] myGroups = new StatCard_Animation[] { };

    [Header("For Use with Special Animation Sets")]
    [Tooltip("Used by things like Jesus charge-up animations to designate this as an attack that hurts everyone nearby. Example: [0] on Attacks means 'Dangerous to Allies' (Jeb charge-up)")]
    public bool[] ArbitraryBools = new bool[4];
    public float[] ArbitraryFloats = new float[4];
    public int RequiredCore = 0;

    public AnimationClip ReturnAnimClip()
    {
        // Draws a random index capped at the last clip index and delegates to the indexed lookup.
        return ReturnAnimClip(PriteVan.randNum(0, myClips.Length-1));
    }
    public AnimationClip ReturnAnimClip(int i)
    {
        return myClips[i];
    }
    public AnimationPairBasic ReturnAnimPair(int i)
    {
        // An index past the end, or an empty slot, logs an error naming the card and returns null
        // instead of throwing.
        if (i >= myPairs.Length)
        {
            Debug.LogError("No Pair Found in StatCard - Safety1 " + name, this);
            return null;
        }
        if (myPairs[i] == null)
        {
            Debug.LogError("No Pair Found in StatCard - Safety2" + name, this);
            return null;
        }
        return myPairs[i];
    }
    public int ReturnAnimPairIndex()
    {
        return PriteVan.randNum(myPairs.Length - 1);
    }
    public bool HavePairs()
    {
        return myPairs.Length != 0;
    }
    public StatCard_Animation ReturnGroup(int i)
    {
        return myGroups[i].OrOverride();
    }
    public StatCard_Animation ReturnRandomGroup(bool randomlyReturnMyself)
    {
        // With n groups and randomlyReturnMyself set, a group is picked with chance n/(n+1), so
        // this card counts as one more equal option. For example, 3 groups give 3/4 for a group
        // and 1/4 for itself. With no groups, the card always returns itself.
        if (myGroups.Length == 0 || (randomlyReturnMyself && !PriteVan.RandomChance((float)myGroups.Length / ((float)myGroups.Length+1f))))
        {
            return this;
        }
        else
        {
            return PriteVan.RandomElement<StatCard_Animation>(myGroups).OrOverride();
        }
    }
    
    #region Customization
    public static void DefineAllAnimationCards()
    {
    }
    public static StatCard_Animation ReturnCardByName(string inName)
    {
        return StatCard_Animation.ReturnCardByName<StatCard_Animation>(inName);
    }
    #endregion
}

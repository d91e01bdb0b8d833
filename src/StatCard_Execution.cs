/*
 * Card for one execution move, holding its source, priority, conditions, a scale range, an
 * optional required item, special rules and two sets of leader/target clip pairs.
 * ReturnExecuteAnimPair picks one pair at random, preferring the no-kill set when asked and it is
 * non-empty.
 */
using UnityEngine.Events;
using UnityEngine;
using System.Collections.Generic;

public class StatCard_Execution : StatCard_Base
{
    public string myName;
    public Execution_Manager.Source mySource;
    public int Priority;
    public Controller_Player.SelectionColors SelectColor = Controller_Player.SelectionColors.Highlight;
    public List<Execution_Manager.Conditions> myConditions = new List<Execution_Manager.Conditions>() { Execution_Manager.Conditions.Front };
    /// <summary>
    /// Two values, each limited to 0–3 in the inspector.
    /// </summary>
    [Range(0,3)]
    public float[] ScaleDiffMinMax = {.8f, 1.25f };

    public StatCard_Item RequiredItem;
    public bool CheckOffHand;
    public SpecialRules Special = SpecialRules.NONE;

    public AnimationPair[] Animations = new AnimationPair[0];
    public AnimationPair[] Animations_NoKill = new AnimationPair[0];



    public AnimationPair ReturnExecuteAnimPair( bool noKill )
    {
        // Falls back to Animations when the no-kill list is empty, so Animations should not be
        // empty itself.
        return PriteVan.RandomElement(
            noKill && Animations_NoKill.Length > 0 ?
            Animations_NoKill : Animations);
    }
    
    public enum SpecialRules
    {
        NONE, Bribe, ImprovWeapon
    }
}

[System.Serializable]
public class AnimationPairBasic
{
    public AnimationClip Leader;
    public AnimationClip Target;

    public AnimationClip ReturnClipBySlot(int slot)
    {
        // Slot 0 is the leader clip and slot 1 is the target clip. Any other slot returns null.
        switch (slot)
        {
            case 0: return Leader;
            case 1: return Target;
        }
        return null;
    }


    public bool PairMatches()
    {
        // True when both slots hold the same clip, including when both are empty.
        return Leader == Target;
    }
}

[System.Serializable]
public class AnimationPair : AnimationPairBasic
{
    public bool SizeDifferenceSpeed;
}

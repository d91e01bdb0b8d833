/*
 * Card bundling one character's movement, emote, full-override and core-skill animation cards with
 * footstep and landing sound paths. CloneMeAsOverride returns the card itself when mods are off.
 * Otherwise it clones the card OrOverride resolves and passes each single animation reference,
 * plus every element of the death and stun arrays, to FixForOverride. The HaveCore_ methods all
 * share one bounds and null check.
 */
using System;
using UnityEngine;

public class StatCard_AnimSet : StatCard_Base
{
    public StatCard_Animation WalkAnimation;
    public StatCard_Animation RunAnimation;
    public StatCard_Animation DashAnimation;
    /// <summary>
    /// Two slots by default, but the clone walks however many elements the array holds.
    /// </summary>
    public StatCard_Animation[] DeathAnimations = new StatCard_Animation[2];
    public StatCard_Animation[] StunAnimations = new StatCard_Animation[2];

    public StatCard_Animation PickupAnimation;
    public StatCard_Animation IdleAnimation;
    public StatCard_Animation StandUp;
    public StatCard_Animation FallLand;

    [Space(10)]
    public StatCard_Animation IdleEmotes;
    public StatCard_Animation CombatEmotes;
    public StatCard_Animation WakeupEmotes;
    public StatCard_Animation HuntingEmotes;
    public StatCard_Animation AngryEmotes;

    [Header("FULL OVERRIDES")]
    [Space(10)]
    public StatCard_Animation Override_Grapple;
    public StatCard_Animation Override_Unarmed;
    public StatCard_Animation Override_Melee;
    public StatCard_Animation Override_Melee2h;
    public StatCard_Animation Override_Ranged;
    public StatCard_Animation Override_Block;
    public StatCard_Animation Override_DashAttack;
    public StatCard_Animation Override_DashSpecial;
    public StatCard_Animation Override_Dodge;
    public StatCard_Animation Override_ChargeUp;
    public StatCard_Animation Override_Shove;
    public StatCard_Animation Override_HeadLeap;
    public StatCard_Animation Override_Counter_MVM;
    public StatCard_Animation Override_Counter_MVU;
    public StatCard_Animation Override_Counter_UVM;
    public StatCard_Animation Override_Counter_UVU;
    public StatCard_Animation Override_SnapDodge;
    [Space(10)]
    public StatCard_Animation HandsTied_Unarmed;
    public StatCard_Animation RearSmash;
    public StatCard_Animation Bullrush;
    public StatCard_Animation SpawnIn;
    public StatCard_Animation Congratulate;

    [Header("CORE SKILL OVERRIDES")]
    [Space(10)]
    public StatCard_Animation[] OverrideCore_Unarmed;
    public StatCard_Animation[] OverrideCore_Melee;
    public StatCard_Animation[] OverrideCore_Melee2h;
    public StatCard_Animation[] OverrideCore_MeleeDual;
    public StatCard_Animation[] OverrideCore_Dodge;

    [Header("\tAnimation Dependent Sounds")]
    [Tooltip("0 = Walk, 1 = Run")]
    [FMODUnity.EventRef]
    public string[] FootstepAudio = new string[2] { "/Foley/Footsteps/FootstepPavement", "/Foley/Footsteps/RunstepPavement" };
    [Tooltip("0 = Heavy, 1 = Light, 2 = Jump, 3 = JumpHurt")]
    [FMODUnity.EventRef]
    public string[] FallLandAudio = new string[3] { "/Combat/Bloody/NeckBreak", "/Combat/Falls/Fall", "/Foley/Char Movement/Landing" };

    [Space(10)]
    [Tooltip("Tantrum from x5 hits")]
    public StatCard_Animation Special_Angry;

    /// <summary>
    /// With mods off, callers get this very instance, so any change they make lands on the shared
    /// card. With mods on, they get the object CloneCard returns, whose fields are then rewritten.
    /// </summary>
    public StatCard_AnimSet CloneMeAsOverride()
    {
        if (!Game_Manager.ModsEnabled)
        {
            return this;
        }

        // The copy is built from the card OrOverride resolves, but it keeps this card's name.
        StatCard_AnimSet animCard = Converter_SC.CloneCard<StatCard_AnimSet>(this.OrOverride(), name);

        // Fields go by ref so FixForOverride can replace the reference stored on the clone itself.
        FixForOverride(ref animCard.WalkAnimation);
        FixForOverride(ref animCard.RunAnimation);
        FixForOverride(ref animCard.DashAnimation);


        // Null arrays are skipped, and each element is passed by ref so its slot can be replaced
        // in place.
        if (animCard.DeathAnimations != null)
        {
            for (int i=0; i<animCard.DeathAnimations.Length; i++)
            {
                FixForOverride(ref animCard.DeathAnimations[i]);
            }
        }
        if (animCard.StunAnimations != null)
        {
            for (int i = 0; i < animCard.StunAnimations.Length; i++)
            {
                FixForOverride(ref animCard.StunAnimations[i]);
            }
        }

        FixForOverride(ref animCard.PickupAnimation);
        FixForOverride(ref animCard.IdleAnimation);
        FixForOverride(ref animCard.StandUp);
        FixForOverride(ref animCard.FallLand);

        FixForOverride(ref animCard.IdleEmotes);
        FixForOverride(ref animCard.CombatEmotes);
        FixForOverride(ref animCard.WakeupEmotes);
        FixForOverride(ref animCard.HuntingEmotes);
        FixForOverride(ref animCard.AngryEmotes);

        FixForOverride(ref animCard.Override_Unarmed);
        FixForOverride(ref animCard.Override_Melee);
        FixForOverride(ref animCard.Override_Melee2h);
        FixForOverride(ref animCard.Override_Ranged);
        FixForOverride(ref animCard.Override_Block);
        FixForOverride(ref animCard.Override_Grapple);
        FixForOverride(ref animCard.Override_DashAttack);
        FixForOverride(ref animCard.Override_DashSpecial);
        FixForOverride(ref animCard.Override_Dodge);
        FixForOverride(ref animCard.Override_ChargeUp);
        FixForOverride(ref animCard.Override_Shove);
        FixForOverride(ref animCard.Override_HeadLeap);
        FixForOverride(ref animCard.Override_Counter_MVM);
        FixForOverride(ref animCard.Override_Counter_MVU);
        FixForOverride(ref animCard.Override_Counter_UVM);
        FixForOverride(ref animCard.Override_Counter_UVU);
        FixForOverride(ref animCard.Override_SnapDodge);

        FixForOverride(ref animCard.HandsTied_Unarmed);
        FixForOverride(ref animCard.RearSmash);
        FixForOverride(ref animCard.Bullrush);
        FixForOverride(ref animCard.SpawnIn);
        FixForOverride(ref animCard.Congratulate);
        FixForOverride(ref animCard.Special_Angry);

        // The OverrideCore_ arrays and sound paths are not passed to FixForOverride, so they stay
        // as CloneCard produced them.
        return animCard;
    }

    /// <summary>
    /// Each wrapper hands its own array to the shared check. For example, HaveCore_Melee(2) on a
    /// two-element OverrideCore_Melee is false because a Length of 2 is not greater than 2.
    /// </summary>
    public bool HaveCore_Unarmed(int inCore)
    {
        return HaveCore(inCore, OverrideCore_Unarmed);
    }
    public bool HaveCore_Melee(int inCore)
    {
        return HaveCore(inCore, OverrideCore_Melee);
    }
    public bool HaveCore_MeleeDual(int inCore)
    {
        return HaveCore(inCore, OverrideCore_MeleeDual);
    }
    public bool HaveCore_Melee2H(int inCore)
    {
        return HaveCore(inCore, OverrideCore_Melee2h);
    }
    public bool HaveCore_Dodge(int inCore)
    {
        return HaveCore(inCore, OverrideCore_Dodge);
    }
    private bool HaveCore(int inCore, StatCard_Animation[] inSet)
    {
        // Short-circuit order lets the null test guard Length and the length test guard indexing.
        // With three slots and slot 1 null, core 0 is true, while cores 1 and 3 are false.
        return inSet != null && inSet.Length > inCore && inSet[inCore] != null;
    }
}

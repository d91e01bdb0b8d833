/*
 * Describes one way a character can come back from death, and walks a character's ordered list of
 * such events through the static AttemptApplyToCharacter. The caller owns the list position and
 * the attempt count and passes both by ref. A success can advance them, and a failure can fall
 * through to later events within the same call. ApplyToCharacter rolls for failure and checks
 * blocking death flags. It then swaps the corpus, adds skills, breaks armor, calls
 * CircumventDeath, grants timed protection and sets trauma. Recovery visuals run at once, or are
 * handed to the character when RecoverAnimation is set.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DeathEvents
{
    [Range(0,1)]
    public float ChanceToFail;
    public List<DeathFlags> PreventRegen = new List<DeathFlags>();
    /// <summary>
    /// Caps the health left after regen. ApplyToCharacter sets trauma to MyHealth minus this, and a
    /// value of 0 or less sets trauma to 0 instead.
    /// </summary>
    public int RegenMaxHealth = 30;
    /// <summary>
    /// Selects which of the three Make calls ApplyToCharacter uses. It is ignored unless
    /// Invincibility is above zero.
    /// </summary>
    public InvincibilityTypes InvincibilityType = InvincibilityTypes.Unbreakable;
    public List<Catalog_Armor.ArmorSlots> DestroyLinkedArmor = new List<Catalog_Armor.ArmorSlots>();
    [Tooltip("If present, bring me back with this corpus. It will replace my final corpus. If NULL, just regen my last corpus.")]
    public StatCard_Corpus ReplaceFinalCorpus;
    public bool RezInertRagdoll;
    public float Invincibility;

    [Space(5)]
    public StatCard_SkillGroup GiveSkills;
    public StatCard_Animation RecoverAnimation;
    [FMODUnity.EventRef]
    public string playSFX = "";
    public Color FlashColor = Color.green;
    /// <summary>
    /// Zero or less skips the flash entirely.
    /// </summary>
    public int FlashTimes;
    public bool PreventDeathAnimation = false;
    [Tooltip("Will not start checking until owner is on their final Corpus. Otherwise won't advance index and will FAIL automatically. NOTE: This can even apply to Corpus, like with Zeds who COULD have multi corpus but only regen on the final.")]
    public bool LastCorpusOnly = true;
    [Tooltip("How many times can this Event bring its character back to life after the first one (aka, 0 means one regen, 1 is 2, etc). Once this is up, we're done.   NOTE: -1 or less is infinite (unless it fails).")]
    public int Retries;
    [Tooltip("If I fail to regen, I stop checking and do not advance my owner's index to the next event. I must SUCCEED   Ex: Magic ring that SOMETIMES saves you, but might not.")]
    public bool NoAdvanceOnFail = false;




    /// <summary>
    /// Tries the event at inCurrent for inChar and returns true on the first event that succeeds.
    /// inCurrent and inAttempts are written back only on success, or when a failed event is skipped
    /// past.
    /// </summary>
    static public bool AttemptApplyToCharacter(List<DeathEvents> inEvents, Combatant_Base inChar, ref int inCurrent, ref int inAttempts, bool calledOnCondemn, bool amHeadshot)
    {
        if (inEvents == null || inEvents.Count == 0 || inCurrent >= inEvents.Count)
            return false;

        // Stops without moving the index while the character is not yet on corpus index 0, so the
        // same event is tried again on a later death.
        if (inEvents[inCurrent].LastCorpusOnly && Health_Manager.ReturnActiveCorpusIndex(inChar) > 0)
            return false;

        // On a condemn call, only an event that prevents the death animation, on a character that
        // actually has death anims for this hit, may proceed.
        if (calledOnCondemn && !(inEvents[inCurrent].PreventDeathAnimation && inChar.HaveDeathAnims(amHeadshot)))
            return false;



        // The corpus and condemn checks above look only at the event that was current on entry.
        // Events reached by falling through in this loop are tried without them.
        while (inCurrent < inEvents.Count)
        {
            int newCurrent = inCurrent;
            int newAttempts = inAttempts;

            if (inEvents[inCurrent].ApplyToCharacter(inChar, calledOnCondemn))
            {
                // With negative Retries the attempt count is left alone and the event stays
                // current forever. Example: with Retries 1, the first success sets attempts to 1
                // and stays, and the second sets it to 2, which is above 1, so the index moves on.
                if ( inEvents[inCurrent].Retries > -1)
                {
                    newAttempts++;
                    if (newAttempts > inEvents[inCurrent].Retries)
                        newCurrent++;
                }


                inAttempts = newAttempts;
                inCurrent = newCurrent;

                return true;
            }

            // Keeps the index on this event, so it is rolled again on the next death instead of
            // passing to the next event.
            if ( inEvents[inCurrent].NoAdvanceOnFail)
            {
                return false;
            }


            // The attempt count belongs to the current event, so it restarts at 0 for the next
            // one.
            inCurrent++;
            inAttempts = 0;

        }

        return false;
    }


    /// <summary>
    /// Plays the sound, flashes and starts the recovery animation under a stun state. With no
    /// RecoverAnimation it clears the character's pending death event instead.
    /// </summary>
    public void ApplyRecoveryEffects(Combatant_Base inChar)
    {
        Audio_Manager.PlaySound(playSFX, inChar.myTransform.position);
        if (FlashTimes > 0)
        {
            // The second argument shrinks by 2 per flash but never goes below 15. Example: 1 flash
            // gives 18, 2 give 16, and 3 or more give 15.
            inChar.FlashColor(FlashColor, Mathf.Max(20 - FlashTimes * 2, 15), FlashTimes);
        }

        if (RecoverAnimation)
        {
            inChar.SetStateLite(StateList.Stun);
            Catalog_Animations.ApplyAnimationFromCard(
                inChar, RecoverAnimation.OrOverride(), inChar.ReturnStandIndex(), Catalog_Animations.OverrideStates.Stun, true);
            inChar.myAnimator.SetLayerAnimationFade("Stun", 0, .001f);
        }
        else
        {
            inChar.ClearDeathEvent();
        } // sometimes a death event just makes you regen.. and that's it.


    }



    /// <summary>
    /// Returns false with no side effects if the failure roll or CheckForFailure hits. Otherwise it
    /// applies every regen step and returns true.
    /// </summary>
    public bool ApplyToCharacter(Combatant_Base inChar, bool calledOnCondemn)
    {
        // Because && binds tighter than ||, the death-flag check runs even when ChanceToFail is 0.
        if (ChanceToFail > 0 && PriteVan.RandomChance(ChanceToFail) || CheckForFailure(inChar))
            return false;


        if (RecoverAnimation) //We only ready the effects until the animation is complete.
            inChar.SetDeathEventForOnRecovery( this );
        else ApplyRecoveryEffects(inChar);



        if (ReplaceFinalCorpus)
        {
            // The replacement card goes into the slot Health_Manager reports as the lowest broken
            // corpus.
            int corpusIndex = Health_Manager.ReturnLowestBrokenCorpusIndex(inChar);
            inChar.MyCorpusTrack[corpusIndex] = Health_Manager.ReturnCorpus(ReplaceFinalCorpus);
        }

        if (GiveSkills)
        {
            var mySkill = GiveSkills.OrOverride();
            // The skills are appended on every successful regen, and ApplyAllStats then recomputes
            // the character's stats with them.
            foreach (var skill in mySkill.Skills)
            {
                inChar.myData.mySkills.Add(skill);
            }
            inChar.ApplyAllStats();
        }


        for (int i = 0; i < DestroyLinkedArmor.Count; i++)
        {
            inChar.TurnArmorToDebris(DestroyLinkedArmor[i]);
        }


        // A condemn call passes false here.
        inChar.CircumventDeath(!calledOnCondemn);
        if (RezInertRagdoll)
            inChar.ApplyRagdollSpring(false, false);
        else if (inChar.amRagdoll)
            inChar.DropItemsStuckInMe();

        if (Invincibility > 0)
        {
            if (InvincibilityType == InvincibilityTypes.Full)
                inChar.MakeInvincible(Invincibility);
            else if (InvincibilityType == InvincibilityTypes.Intangible)
                inChar.MakeIntangible(Invincibility);
            else if (InvincibilityType == InvincibilityTypes.Unbreakable)
                inChar.MakeUnbreakable(Invincibility);
        }

        // RegenMaxHealth is an int, so the 0.1 test means 0 or less. Example: MyHealth 100 with
        // RegenMaxHealth 30 gives trauma 70, while MyHealth 20 gives 0.
        inChar.myTrauma = RegenMaxHealth <= .1f ? 0 : Mathf.Max( 0, inChar.MyHealth - RegenMaxHealth);

        Buffs_Manager.RemoveBuff(inChar, Buffs_Manager.BuffEffects.Dizzied);
        return true;
    }

    /// <summary>
    /// GodKilled, PermaQuiet and Obliterated block every event. The flags in PreventRegen then
    /// block this event only.
    /// </summary>
    public bool CheckForFailure(Combatant_Base inChar)
    {
        if (inChar.HasDeathFlag(DeathFlags.GodKilled) || inChar.HasDeathFlag(DeathFlags.PermaQuiet) || inChar.HasDeathFlag(DeathFlags.Obliterated))
            return true;


        for (int i = 0; i < PreventRegen.Count; i++)
        {
            if (inChar.HasDeathFlag(PreventRegen[i]))
                return true;
        }
        return false;
    }

    public enum InvincibilityTypes
    {
        Full, Unbreakable, Intangible
    }
}

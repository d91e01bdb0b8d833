/*
 * Attaches damage-over-time instances to targets and feeds their ticks into the health system as
 * hazard damage. AssignDoT creates or refreshes a DoT_Instance, and its Update calls the card
 * overload of ApplyDamage. That overload records the tick and hands off to the general overload.
 * UpdateDoTs and ClearAllDOTs end or shorten instances in response to game events, and
 * ReturnHaveEffect queries the active cards.
 */
using UnityEngine;

public class DoT_Manager
{
    public enum ResolutionConditions
    {
        DodgeLanding,
        Ragdoll,
        Water
    }
    public enum Effects
    {
        CrazyRagdoll
    }
    
    /// <summary>
    /// Returns true only when a new instance is created. A failed chance roll returns false, as
    /// does a combatant whose bonuses cut the card's damage to zero or less, or a refresh of an
    /// existing instance of the same card.
    /// </summary>
    public static bool AssignDoT(Target_Object inTarget, StatCard_DoT inCard)
    {
        if(!inCard || !PriteVan.RandomChance(inCard.Chance))
        { return false; }
        if(inCard.Damage > 0)
        {
            if(inTarget.myType_Combatant && Bonus_Manager.ApplyBonusAndPenaltyToDamage(inTarget.myType_Combatant.myData, inCard.Type, DamageSource.Hazard, inCard.Damage) <= 0)
            { return false; }
        }
        var inst = inTarget.myDoTs.Find((t) => t.myCard == inCard);
        // A card that is already active restarts the existing instance's duration instead of
        // stacking a second instance.
        if (inst != null)
        { inst.Init(inst.myCard, inst.myVictim); return false; }
        DoT_Instance newInst = inTarget.gameObject.AddComponent<DoT_Instance>();
        newInst.Init(inCard, inTarget);
        inTarget.myDoTs.Add(newInst);
        return true;
    }

    public static void ClearAllDOTs(Target_Object inTarget)
    {
        // Relies on EndMe removing the first entry; destroyed entries compare equal to null and
        // are removed directly, since they cannot run EndMe.
        while(inTarget.myDoTs.Count > 0)
        {
            if (inTarget.myDoTs[0] == null)
            { inTarget.myDoTs.RemoveAt(0); continue; }
            inTarget.myDoTs[0].EndMe();
        }
    }

    public static void ApplyDamage(Target_Object inTarget, StatCard_DoT inCard, float inDamage, DoT_Instance inInstance)
    {
        // The flash lasts two thirds of a tick interval, e.g. 40 for a buffer of 60.
        ApplyDamage(inTarget, inDamage, inCard.Type, inCard.AttachPart, inCard.FlashColor, inCard.DamageFrameBuffer / 1.5f, false, inCard.NoBlood);
        // Counted even when the general overload returned early for an invincible or dead target.
        inInstance.totalDamageDone += inDamage;
        if (inCard.DamageEffect)
        {
            Transform attachPoint = inCard.AttachPart == ModelParts.Head ? inTarget.ReturnAimPoint_Head() : inTarget.ReturnAimPoint_Default().parent;
            GameObject fx = GameObject.Instantiate(inCard.DamageEffect, attachPoint);
            fx.transform.position = attachPoint.position;
        }
    }
    public static void ApplyDamage(Target_Object inTarget, float inDamage, DamageType inType, ModelParts inAttachPart, Color inFlashColor, float inFlashTime, bool ignoreThreshold = false, bool doBlood = false)
    {
        if (inTarget.ReturnAmInvincible() || inTarget.AmDead()) { return; }
        // Armor is bypassed for unbreakable or synched targets and for combatants in the player's
        // squad.
        bool ignoreArmor = inTarget.ReturnAmUnbreakable() || inTarget.amSynched || (inTarget.myType_Combatant && Squad_Main.AmPlayerSquad(inTarget.myType_Combatant.myData.mySquad));
        bool inflictWound = Health_Manager.ApplyDamage(inTarget, inDamage, false, ignoreThreshold, ignoreArmor, inType, DamageSource.Hazard, false);
        inTarget.ApplyHitTimer();
        inTarget.myPersonalInterface.DamageTick(inDamage, null, false);
        // A wound kills only if the health system then reports the character dead; the health UI
        // loses a corpus on every wound either way.
        if (inflictWound)
        {
            if (Health_Manager.ReturnCharacterDead(inTarget))
            {
                if (inTarget.myType_Combatant)
                {
                    Wounds_System.ApplyDeathByDamageType(inType, inTarget.myType_Combatant);
                    // Combatants flagged to replace their death animation are condemned instead of
                    // killed outright.
                    if (inTarget.myType_Combatant.ReplaceDeathAnimation)
                    {
                        inTarget.CondemnMe(null, KillSource.Damage);
                    }
                    else
                    {
                        inTarget.KillMe(KillSource.Damage);
                    }

                }
                else
                {
                    inTarget.KillMe(KillSource.Damage);
                }
            }
            if (inTarget.myHealthUI)
            {
                inTarget.myHealthUI.LostCorpus();
            }
        }
        // Pain plays for 5 or more damage or for a wound; smaller ticks play Gasp.
        inTarget.PlayVoice((inDamage >= 5f | inflictWound) ? VoiceTypes.Pain : VoiceTypes.Gasp, .75f);
        inTarget.FlashColor(inFlashColor * 0.5f, inFlashTime, 1);
        PartLogger attachedPart = inTarget.ReturnPartByType_REDUNDANT(inAttachPart);
        if(attachedPart != null)
        {
            // Gore uses five times the damage and the blood trickle forty times, so a 3-damage
            // tick gives 15 and 120.
            if (inTarget.myType_Combatant)
            { Wounds_System.ApplyGore(inTarget.myType_Combatant, inDamage * 5, attachedPart.myTransform.position, -inTarget.myTransform.forward, inTarget.myTransform.forward, inType, DamageSource.Terrain, attachedPart); }
            if (doBlood)
            { 
                Wounds_System.ApplyBloodSprays(inTarget, attachedPart, inDamage * 5, attachedPart.myTransform.position, -inTarget.myTransform.forward, inTarget.myTransform.forward, inType);
                if (inTarget.myType_Combatant)
                {
                    SubClass.BloodTrickleEffect.NewBloodTrickle(inTarget.myType_Combatant, inDamage * 5 * 8);
                }
            }
        }
    }

    public static void UpdateDoTs(Combatant_Base inTarget, ResolutionConditions inEffect)
    {
        // Walks backwards because EndMe removes the instance from this list. A condition listed
        // for both ending and reducing ends the DoT.
        for (int i = inTarget.myDoTs.Count - 1; i >= 0; i--)
        {
            if (inTarget.myDoTs[i].myCard.ConditionsToEnd.Contains(inEffect))
            { inTarget.myDoTs[i].EndMe(); }
            else if (inTarget.myDoTs[i].myCard.ConditionsToReduce.Contains(inEffect))
            { inTarget.myDoTs[i].ReduceSeverity(); }
        }
    }

    /// <summary>
    /// True if any active DoT's card carries the effect.
    /// </summary>
    public static bool ReturnHaveEffect(Combatant_Base inTarget, Effects inEffect)
    {
        foreach(DoT_Instance doT in inTarget.myDoTs)
        {
            if (doT.myCard.Effects.Contains(inEffect))
            { return true; }
        }
        return false;
    }
}

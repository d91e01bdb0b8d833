/*
 * Gives combatants timed status effects by attaching one Buff_Effect component per effect and
 * keeping it in the character's myBuffs dictionary, keyed by BuffEffects. AddBuff finds static
 * methods by name through reflection: Buff_<Effect> and Buff_<Effect>_End become the action and
 * end delegates passed to Buff_Effect.Init, and Buff_<Effect>_Start is invoked once after the new
 * component is registered. Adding a buff that is already active re-initialises its existing
 * component instead of adding a second one. Many start methods grant Bonus_Manager bonuses with
 * the Buff_Effect itself as the source. Buffs end through EndMe, through EndAllBuffs, or by
 * RemoveBuffsOnGameObject destroying the components outright.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System.Reflection;

public class Buffs_Manager {
    /// <summary>
    /// Serializable so Unity can store it in serialized fields. It pairs an effect with a chance
    /// and a duration.
    /// </summary>
    [System.Serializable]
    public struct BuffData {
        public BuffEffects myEffect;
        public float myChance;
        public float myDuration;
    }

    /// <summary>
    /// Member names must match the method suffixes exactly, because AddBuff builds "Buff_" plus the
    /// name. Renaming a member without its methods leaves the delegates null and skips _Start. The
    /// name is also the default icon suffix under "UI/Buffs/Icon_".
    /// </summary>
    public enum BuffEffects {
        None    = 0,

        // Weapon-Based Buffs
        Bloodlust       = 50,
        Riposting       = 51,
        Kinetic         = 52,
        Bleeding        = 53,

        Dizzied     = 100,
        Distracted  = 101,
        Slowed      = 102,
        Drugged     = 103,

        // Cheats
        InfiniteAmmo    = 125,
        DoubleDamage    = 126,
        SpeedBoost      = 127,
        Invulnerable    = 128,

        ChargeAttack    = 150,
        Irradiate       = 175,
        Cold            = 176,
        Acid            = 177,
        Doom            = 178,
        Bribed          = 200,
    }

    // Buffs that warrant a spinning icon in the buff canvas.
    public static HashSet<BuffEffects> IconEffect_Spin = new HashSet<BuffEffects>() {
        BuffEffects.Dizzied,
    };

    /// <summary>
    /// Buff_Effect is a Unity component, so the null test uses Unity's overloaded comparison and
    /// also reports false once the component has been destroyed.
    /// </summary>
    public static bool HasBuff(Combatant_Base inChar, BuffEffects inBuff) {
        return inChar.myBuffs.ContainsKey(inBuff) && inChar.myBuffs[inBuff] != null;
    }

    public static Buff_Effect AddBuff(Combatant_Base inChar, BuffEffects inBuff, float inLifespan) {
        // The icon name defaults to the enum name.
        return AddBuff(inChar, inBuff, inLifespan, inBuff.ToString());
    }
    public static Buff_Effect AddBuff(Combatant_Base inChar, BuffEffects inBuff, float inLifespan, string inIcon) {
        if (HasBuff(inChar, inBuff)) {
            // The refresh path only re-runs Init with the new lifespan, keeping the existing icon
            // and delegates. No icon is loaded and _Start is not invoked again.
            return inChar.myBuffs[inBuff].Init(inChar, inBuff, inLifespan, inChar.myBuffs[inBuff].myImage, inChar.myBuffs[inBuff].myBuffAction, inChar.myBuffs[inBuff].myBuffEnd);
        } else {
            Buff_Effect result;
            MethodInfo method;
            
            Image newIcon = null;
            // Resources.Load returns null when no asset exists at the path, so icons are optional.
            UnityEngine.Object newIconObject = Resources.Load("UI/Buffs/Icon_" + inIcon);
            if (newIconObject != null) {
                newIcon = CreateBuffIcon(inChar, newIconObject);
            }

            // GetMethod(string) finds public methods only and throws AmbiguousMatchException if
            // the name is overloaded. Each hook must therefore be a single public static method
            // whose signature fits BuffAction, or CreateDelegate throws.
            method      = typeof(Buffs_Manager).GetMethod("Buff_"+inBuff.ToString());
            Buff_Effect.BuffAction newBuffAction    = method == null ? null : System.Delegate.CreateDelegate(typeof(Buff_Effect.BuffAction), method) as Buff_Effect.BuffAction;
            method      = typeof(Buffs_Manager).GetMethod("Buff_"+inBuff.ToString()+"_End");
            Buff_Effect.BuffAction newBuffEnd       = method == null ? null : System.Delegate.CreateDelegate(typeof(Buff_Effect.BuffAction), method) as Buff_Effect.BuffAction;

            // The component is registered in myBuffs before _Start runs, so anything _Start
            // triggers already sees the buff through HasBuff.
            result  = inChar.gameObject.AddComponent<Buff_Effect>().Init(inChar, inBuff, inLifespan, newIcon, newBuffAction, newBuffEnd);
            
            inChar.myBuffs[inBuff] = result;
            
            method     = typeof(Buffs_Manager).GetMethod("Buff_"+inBuff.ToString()+"_Start");
            if (method != null) {
                // The target is null because the hook is static. _Start is looked up and invoked
                // through reflection each time instead of being bound as a delegate.
                method.Invoke(null, new object[] { result });
            }
            return result;
        }
    }
    public static void RemoveBuff(Combatant_Base inChar, BuffEffects inBuff) {
        if (!Buffs_Manager.HasBuff(inChar, inBuff)) { return; }
        // Only asks the effect to end; the dictionary entry is left in place.
        inChar.myBuffs[inBuff].EndMe();
    }
    public static void RemoveBuffInstantly(Combatant_Base inChar, BuffEffects inBuff) {
        RemoveBuff(inChar, inBuff);
        // Also drops the key right away. Remove on a missing key just returns false.
        inChar.myBuffs.Remove(inBuff);
    }
    public static Image CreateBuffIcon(Combatant_Base inChar, UnityEngine.Object inImage) {
        // The buff canvas is created lazily on the first icon. The negation uses Unity's existence
        // check on the object.
        if (!inChar.myPersonalInterface.myBuffCanvas) {
            inChar.myPersonalInterface.myBuffCanvas = BuffCanvas.NewBuffCanvas(inChar);
        }

        // Instantiate and set as a child of the Buff canvas.
        Image result = (UnityEngine.GameObject.Instantiate(inImage) as GameObject).GetComponent<Image>();
        inChar.myPersonalInterface.myBuffCanvas.GiveBuffIcon(result);

        return result;
    }

    public static void EndAllBuffs(Combatant_Base inChar) {
        // Usually just called when the character is destroyed.
        if (inChar.myBuffs.Count == 0) { return; }
        // The keys are copied into the shared scratch list, so the loop indexes the dictionary
        // instead of enumerating it while buff code runs.
        buffList.AddRange(inChar.myBuffs.Keys);
        for (int i = 0; i < buffList.Count; i++) {
            inChar.myBuffs[buffList[i]].EndMe();
            inChar.myBuffs[buffList[i]].BuffOver();    // Just in case.
        }
        buffList.Clear();
        // The dictionary is emptied only after every buff has been ended.
        inChar.myBuffs.Clear();
    }

    // This clears the buff list of a character when their prefab is reloaded.
    // This is because when a prefab is reloaded, it just starts behaving like it was never destroyed,
    //  leaving pointers to buffs that are now null.
    // This method resets the buff list to reflect the previously loaded prefab, in which no buffs were applied.
    public static void RemoveBuffsOnGameObject(Combatant_Base inChar) {
        Buff_Effect[] buffComponents = inChar.GetComponents<Buff_Effect>();

        for (int i = 0; i < buffComponents.Length; i++) {
            // Unity's Destroy only takes effect at the end of the frame, so disabling first stops
            // each component from updating in the meantime.
            buffComponents[i].enabled = false;
            UnityEngine.Object.Destroy(buffComponents[i]);
        }

        inChar.myBuffs.Clear();
    }

    // If you add a buff here, make sure to put the same buff in CombatantStats script,
    //  so that the buff can be hidden while the character is dead!
    #region Buff Effect Functions
    public static void Buff_Bloodlust_Start(Buff_Effect inBuff) {
        // Returns early if the buff already lists bonuses. Otherwise it grants +20% melee and
        // unarmed damage and +2 flat move speed. TraumaRegen gets a percentage of 1 + (1 - 0.2) =
        // 1.8, which adds 1.8 times the starting value.
        if (inBuff.myBonuses.Count > 0) {
            return;
        }
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.MeleeDamage, 0.20f, true, inBuff);
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.UnarmedDamage, 0.20f, true, inBuff);
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.MoveSpeed, (2f), false, inBuff);
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.TraumaRegen, (1f+(1-(.2f))), true, inBuff);
    }
    public static void Buff_Bloodlust(Buff_Effect inBuff) {
    }
    public static void Buff_Bloodlust_End(Buff_Effect inBuff) {
    }

    public static void Buff_Riposting_Start(Buff_Effect inBuff) {
        // The flag set here is cleared again in Buff_Riposting_End.
        inBuff.myChar.buff_IgnoreArmorEdged = true;
    }
    public static void Buff_Riposting(Buff_Effect inBuff) {
        if (inBuff.myChar.myState == StateList.Melee) {
            // While the character is in the Melee state, lifeSpan grows by the scaled time step on
            // every call.
            inBuff.lifeSpan += Game_Manager.timeScaled;
        }
        // Ends when the last melee attack check falls within the last two scaled time steps.
        // Example: at time 10.0 with a step of 0.02, the window is 9.96 to 10.0.
        if (inBuff.myChar.myFrame_LastMeleeAttackCheck >= Game_Manager.timeInSceneScaled - Game_Manager.timeScaled * 2 &&
            inBuff.myChar.myFrame_LastMeleeAttackCheck <= Game_Manager.timeInSceneScaled) {
            // If the character just played a melee animation, end this effect.
            inBuff.EndMe();
        }
    }
    public static void Buff_Riposting_End(Buff_Effect inBuff) {
        inBuff.myChar.buff_IgnoreArmorEdged = false;
    }

    public static void Buff_Kinetic_Start(Buff_Effect inBuff) {
        if (inBuff.myBonuses.Count == 0) {
            // The first start records a +1 flat unarmed damage bonus. Later starts reuse that
            // Bonus, and AlterBonus with its current amount only forces a recalculation.
            inBuff.myBonuses.Add(Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.UnarmedDamage, 1f, false, inBuff));
        } else {
            // In case a character loops between States.Melee and States.Normal quickly, don't create an infinite stack of bonuses.
            Bonus_Manager.AlterBonus(inBuff.myChar.myData, inBuff.myBonuses[0], inBuff.myBonuses[0].Amount);
        }
    }
    public static void Buff_Kinetic(Buff_Effect inBuff) {
        // && binds tighter than ||, so the buff ends when an item is held in slot 0, or when a
        // melee check falls within the same two-step window as Riposting.
        if (inBuff.myChar.AmHoldItem(0) || 
            inBuff.myChar.myFrame_LastMeleeAttackCheck >= Game_Manager.timeInSceneScaled - Game_Manager.timeScaled * 2 &&
            inBuff.myChar.myFrame_LastMeleeAttackCheck <= Game_Manager.timeInSceneScaled) {
            // If a character pulled something out or just played a melee animation, end this effect.
            inBuff.EndMe();
        }
    }
    public static void Buff_Kinetic_End(Buff_Effect inBuff) {
    }

    public static void Buff_Bleeding_Start(Buff_Effect inBuff) {
        // Stamps the start time as the last tick for the damage timer below.
        inBuff.frame_LastDoT    = Game_Manager.timeInSceneScaled;
        // A lifespan of 0 or less sends 120 to the trickle instead.
        SubClass.BloodTrickleEffect.NewBloodTrickle(inBuff.myChar, inBuff.lifeSpan > 0 ? inBuff.lifeSpan : 120);
    }
    public static void Buff_Bleeding(Buff_Effect inBuff) {
        // Waits until the timer reports 60 reached since the last tick, then restamps it and deals
        // 0.5 Blunt damage.
        if (!PriteVan.ScaledTimerFrameReached(inBuff.frame_LastDoT, 60)) { return; }
        
        inBuff.frame_LastDoT    = Game_Manager.timeInSceneScaled;
        DoT_Manager.ApplyDamage(inBuff.myChar, 0.5f, DamageType.Blunt, ModelParts.Body, (Color.red * 0.2f), 60);
    }
    public static void Buff_Bleeding_End(Buff_Effect inBuff) {
    }

    public static void Buff_Dizzied_Start(Buff_Effect inBuff) {
        inBuff.myChar.CancelSprint();
        inBuff.myChar.buff_NoDash = true;
        // Grants -30% move speed, a TraumaRegen percentage of 1 - 0.5 = 0.5, and -20% H2H speed.
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.MoveSpeed, -.3f, true, inBuff);
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.TraumaRegen, (1f-(.5f)), true, inBuff);
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.H2HSpeed, -.2f, true, inBuff);
        // Both skills drop by one with a floor of 0, and the H2H animations are then reset to
        // match.
        inBuff.myChar.coreSkill_Unarmed     = Mathf.Max(0, inBuff.myChar.coreSkill_Unarmed - 1);
        inBuff.myChar.coreSkill_Melee       = Mathf.Max(0, inBuff.myChar.coreSkill_Melee - 1);
        Anim_CharacterPacks.SetAnimations_H2H(inBuff.myChar);
    }
    public static void Buff_Dizzied(Buff_Effect inBuff) {
        if (inBuff.myChar.amRagdoll || inBuff.myChar.amStaggered) {
            // The lifespan keeps growing while the character is ragdolled or staggered.
            inBuff.lifeSpan += Game_Manager.timeScaled;
        }
    }
    public static void Buff_Dizzied_End(Buff_Effect inBuff) {
        inBuff.myChar.buff_NoDash       = false;
        // Skills are restored through SetCoreSkillValues instead of adding one back.
        inBuff.myChar.SetCoreSkillValues();
        Anim_CharacterPacks.SetAnimations_H2H(inBuff.myChar);
    }

    public static void Buff_Distracted_Start(Buff_Effect inBuff) {
        // The melee-hit counter is zeroed at start, on every action call and at end.
        // ResetFlankable runs at start and end.
        inBuff.myChar.timesHitMelee_BeforeAngry = 0;
        inBuff.myChar.ResetFlankable();
    }
    public static void Buff_Distracted(Buff_Effect inBuff) {
        inBuff.myChar.timesHitMelee_BeforeAngry = 0;
    }
    public static void Buff_Distracted_End(Buff_Effect inBuff) {
        inBuff.myChar.timesHitMelee_BeforeAngry = 0;
        inBuff.myChar.ResetFlankable();
    }

    public static void Buff_Slowed_Start(Buff_Effect inBuff) {
        inBuff.myChar.CancelSprint();
        // Four percentage penalties: -30% move speed, and -40% each to H2H speed, ranged accuracy
        // and recoil recovery.
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.MoveSpeed, -.3f, true, inBuff);
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.H2HSpeed, -.4f, true, inBuff);
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.RangedAccuracy, -.4f, true, inBuff);
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.RecoilRecovery, -.4f, true, inBuff);
    }
    public static void Buff_Slowed(Buff_Effect inBuff) {
    }
    public static void Buff_Slowed_End(Buff_Effect inBuff) {
    }

    public static void Buff_Drugged_Start(Buff_Effect inBuff) {}
    public static void Buff_Drugged(Buff_Effect inBuff) {
        // The health UI is checked for existence first, so characters without one skip the
        // AmPlayer call.
        if (inBuff.myChar.myHealthUI && inBuff.myChar.myHealthUI.AmPlayer()) {
            Cam_UI.PlayerDrugged();
        }
    }
    public static void Buff_Drugged_End(Buff_Effect inBuff) {}

    // Cheats
    public static void Buff_InfiniteAmmo_Start(Buff_Effect inBuff) {
        // buff_InfAmmo is set to 0 here and back to 1 at end.
        inBuff.myChar.buff_InfAmmo = 0;
    }
    public static void Buff_InfiniteAmmo(Buff_Effect inBuff) { }
    public static void Buff_InfiniteAmmo_End(Buff_Effect inBuff) {
        inBuff.myChar.buff_InfAmmo = 1;
    }

    public static void Buff_DoubleDamage_Start(Buff_Effect inBuff) {
        // A percentage of 2 adds twice the starting value wherever AllDamage is read through
        // Bonus_Manager.
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.AllDamage, 2f, true, inBuff);
    }
    public static void Buff_DoubleDamage(Buff_Effect inBuff) { }
    public static void Buff_DoubleDamage_End(Buff_Effect inBuff) { }

    public static void Buff_SpeedBoost_Start(Buff_Effect inBuff) {
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.MoveSpeed, 3f, false, inBuff);
    }
    public static void Buff_SpeedBoost(Buff_Effect inBuff) { }
    public static void Buff_SpeedBoost_End(Buff_Effect inBuff) { }

    public static void Buff_Invulnerable_Start(Buff_Effect inBuff) { }
    public static void Buff_Invulnerable(Buff_Effect inBuff) {
        // MakeInvincible(10f) is reapplied on every action call. At end, EndInvincible runs only
        // if temporary invincibility is active.
        inBuff.myChar.MakeInvincible(10f);
    }
    public static void Buff_Invulnerable_End(Buff_Effect inBuff) {
        if (inBuff.myChar.ReturnAmInvincible_Temporary()) {
            inBuff.myChar.EndInvincible();
        }
    }

    public static void Buff_ChargeAttack_Start(Buff_Effect inBuff) {
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.MoveSpeed, 3f, false, inBuff);
    }
    public static void Buff_ChargeAttack(Buff_Effect inBuff) { }
    public static void Buff_ChargeAttack_End(Buff_Effect inBuff) { }

    public static void Buff_Irradiate_Start(Buff_Effect inBuff) {
        // +2 flat move speed, and 0.25 Caustic damage each time the 30 timer is reached.
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.MoveSpeed, 2f, false, inBuff);
        inBuff.frame_LastDoT    = Game_Manager.timeInSceneScaled;
    }
    public static void Buff_Irradiate(Buff_Effect inBuff) {
        if (!PriteVan.ScaledTimerFrameReached(inBuff.frame_LastDoT, 30)) { return; }
        
        inBuff.frame_LastDoT    = Game_Manager.timeInSceneScaled;
        DoT_Manager.ApplyDamage(inBuff.myChar, 0.25f, DamageType.Caustic, ModelParts.Body, new Color(0.75f, 1f, 0f, 0.3f), 30);
    }
    public static void Buff_Irradiate_End(Buff_Effect inBuff) { }

    public static void Buff_Cold_Start(Buff_Effect inBuff) {
        // -75% move speed and +2 flat armor defense.
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.MoveSpeed, -.75f, true, inBuff);
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.ArmorDefense, 2f, false, inBuff);
    }
    public static void Buff_Cold(Buff_Effect inBuff) { }
    public static void Buff_Cold_End(Buff_Effect inBuff) { }

    public static void Buff_Acid_Start(Buff_Effect inBuff) {
        // -5 flat armor defense, and 1 Caustic damage each time the 30 timer is reached.
        Bonus_Manager.GiveBonus(inBuff.myChar.myData, BonusType.ArmorDefense, -5f, false, inBuff);
        inBuff.frame_LastDoT    = Game_Manager.timeInSceneScaled;
    }
    public static void Buff_Acid(Buff_Effect inBuff) {
        if (!PriteVan.ScaledTimerFrameReached(inBuff.frame_LastDoT, 30)) { return; }
        
        inBuff.frame_LastDoT    = Game_Manager.timeInSceneScaled;
        DoT_Manager.ApplyDamage(inBuff.myChar, 1, DamageType.Caustic, ModelParts.Body, new Color(0.2f, 1f, 0f, 0.3f), 30);
    }
    public static void Buff_Acid_End(Buff_Effect inBuff) { }

    public static void Buff_Doom_Start(Buff_Effect inBuff) {
        // Started with MakeUnbreakable(999).
        inBuff.myChar.MakeUnbreakable(999);
    }
    public static void Buff_Doom(Buff_Effect inBuff) { }
    public static void Buff_Doom_End(Buff_Effect inBuff) {
        // The temporary unbreakable state is ended before the 50 Explosive damage is applied. The
        // character is gibbed only if it exists, is dead, and is neither despawning nor
        // force-incapacitated.
        inBuff.myChar.EndUnbreakable_TemporaryOnly();
        DoT_Manager.ApplyDamage(inBuff.myChar, 50, DamageType.Explosive, ModelParts.Body, Color.black, 30, true);
        if (inBuff.myChar && inBuff.myChar.AmDead() && !inBuff.myChar.AmDespawning && !inBuff.myChar.incapForced) {
            inBuff.myChar.GibMe();
        }
    }

    public static void Buff_Clown_Start(Buff_Effect inBuff) { }
    public static void Buff_Clown(Buff_Effect inBuff) { }
    public static void Buff_Clown_End(Buff_Effect inBuff) { }

    public static void Buff_Bribed_Start(Buff_Effect inBuff) { }
    public static void Buff_Bribed(Buff_Effect inBuff) { }
    public static void Buff_Bribed_End(Buff_Effect inBuff) { }
    #endregion

    /// <summary>
    /// A shared scratch list for EndAllBuffs, cleared after each use.
    /// </summary>
    static List<BuffEffects> buffList = new List<BuffEffects>();
}

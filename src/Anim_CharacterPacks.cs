using System;                       //Enables basic C# functions.
using UnityEngine;                  //Enables functions in the Unity Engine.

/*Anim_CharacterPacks holds all the functions neccessary for applying                
 * animations from StatCard_Animation objects to the Combatant_Base objects
 * that will be using them.                                                 */
public class Anim_CharacterPacks
{
    /// <summary>
    /// One field shared by every method in this class. Each method assigns it a fresh prefix before
    /// appending, so no method may append to it without first resetting it, or it would carry a
    /// previous method's name.
    /// </summary>
    static string cardName;     //Working string.
    
    /// <summary>
    /// SetAnimations_Startup is called during character creation,
    /// applying the starting animation set, as well as a few overrides.
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    public static void SetAnimations_Startup(Combatant_Base myChar)
    {
        // The default set goes on first so the sprint, stand and special calls below overwrite
        // only their own states on top of it. Reversing the order would let the default set
        // replace them.
        Catalog_Animations.ApplyAnimationSet_Default(myChar);   //Apply the default animation set.
        SetAnimations_Sprint(myChar);               //Set Sprint.
        SetAnimations_Stand(myChar);                //Set Stand.
        SetAnimation_SpecialAttack(myChar);         //Set Special attack.
    }

    /// <summary>
    /// SetAnimations_AllCombat sets the animations for H2H, Pistol Whip, and throw,
    /// as well as the animations those animations feed into when executed through
    /// a combo string.
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    public static void SetAnimations_AllCombat(Combatant_Base myChar)
    {
        // H2H runs before the pistol whip and the throw. It reads the held weapons and shield the
        // same way they do, so all three stay consistent with one loadout.
        SetAnimations_H2H(myChar);              //Set H2H (Melee, ranged, and unarmed attack animations, including combos).
        SetAnimation_PistolWhip(myChar);        //Set pistol whip.
        // False selects the held weapon and the ordinary Throw state, not the grenade slot.
        SetAnimations_Throw(myChar, false);     //Set throw.
    }

    /// <summary>
    /// SetAnimations_H2H sets all animations needed for H2H combat.
    /// This includes attacks, dodges, counters, blocks, and stuns.
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    public static void SetAnimations_H2H(Combatant_Base myChar)
    {
        //Base name for combat card.
        cardName = "Combat_";

        //Used combat core.
        int useCore = 0;
        //Use card.
        StatCard_Animation useCard = null;


        //If we're tying up hands and not unarmed.
        if(!myChar.ReturnHandsUnrestrained())
        {
            //Set "HANDSTIED" override card.
            useCard = myChar.myAnimSet.HandsTied_Unarmed;
        }
        //Otherwise..
        else
        {
            #region UNARMED
            //If we are unarmed.
            if (myChar.AmUnarmed)
            {
                //Set card by unarmed core skill.
                useCore = myChar.coreSkill_Unarmed;

                //If we have an OVERRIDE...
                if (myChar.myAnimSet.Override_Unarmed)
                {
                    //Use "OVERRIDE" card.
                    useCard = myChar.myAnimSet.Override_Unarmed;
                }
                //If we have a CORE specific card.
                else if(myChar.myAnimSet.HaveCore_Unarmed(useCore))
                {
                    //Set "US" card.
                    useCard = myChar.myAnimSet.OverrideCore_Unarmed[useCore].OrOverride();
                }
                //Otherwise..
                else
                {
                    //Add "U" to the card name.
                    cardName += "U";  //SKill based animtions.
                }
            }
            #endregion
            #region RANGED_OR_THROWN
            //If our first held item is ranged...
            else if(myChar.ReturnUsedWeapon(0).AmRanged)
            {
                //Set card by PISTOL core skill.
                useCore = 0;

                //If we have an OVERRIDE...
                if (myChar.myAnimSet.Override_Ranged)
                {
                    //Use "OVERRIDE" card.
                    useCard = myChar.myAnimSet.Override_Ranged;
                }
                //If we're not dual wielding...
                else if (!myChar.AmHoldItem(1))
                {
                    // The middle argument is a hand count: 1 for one hand, 2 for two-hand IK, and
                    // 3 for dual wield, as in the other usage checks. OutCard is only read when
                    // the call returns true.
                    StatCard_Animation OutCard;

                    //If our held weapon has a usage animation that is good for our skill level...
                    if ((myChar.ReturnUsedWeapon(0).StatCard as StatCard_Weapon).CanUseUsageAnimation(
                        myChar.coreSkill_Ranged, 
                        myChar.myType_Character.ReturnWeaponUsesTwoHandIK(myChar.ReturnUsedWeapon(0)) ? 2 : 1,
                        out OutCard))
                    {
                        //Set card by usage animation.
                        useCard = OutCard;
                    }
                    //Otherwise, if we're using a thrown weapon...
                    else if (myChar.ReturnUsedWeapon(0).AmThrown)
                    {
                        //Set card by RANGED core skill.
                        useCore = myChar.coreSkill_Ranged;
                        //Add "U" to the card name.
                        cardName += "U";  //SKill based animtions.
                    }
                    //Otherwise, if our held weapon uses two hand IK.
                    else if (myChar.myType_Character.ReturnWeaponUsesTwoHandIK(myChar.ReturnUsedWeapon(0)))
                    {
                        //If this weapon is a pistol (includes Tarm Cannons).
                        if (myChar.ReturnUsedWeapon(0).WeaponCategory == WeaponCategories.Pistol || myChar.ReturnUsedWeapon(0).WeaponCategory == WeaponCategories.Revolver)
                        {
                            //Set card by RANGED core skill.
                            useCore = myChar.coreSkill_Ranged;
                            //Add "U" to the card name.
                            cardName += "U";  //SKill based animtions.
                        }
                        //Otherwise...
                        else
                        {
                            //Use two handed ranged attack anim.
                            cardName += "Ranged_2x";
                        }
                    }
                    //Otherwise, if our character can aim while using a ranged weapon.
                    else if (myChar.can_Aim)
                    {
                        //Set card by RANGED core skill.
                        useCore = myChar.coreSkill_Ranged;
                        //Add "U" to the card name.
                        cardName += "U";  //SKill based animtions.
                    }
                    //Otherwise..
                    else
                    {
                        //Use one handed ranged attack anim.
                        cardName += "Ranged";
                    }
                }
                //Otherwise, if second item is ALSO a ranged weapon type..
                else if (myChar.ReturnUsedWeapon(1).AmRanged)
                {
                    // Dual ranged asks the first weapon's card for a hand count of 3. If no card
                    // fits, the name falls back to "Combat_Ranged_Dual_0", or
                    // "Combat_Ranged_Dual_1" once ranged skill is at least 1, so skill 3 still
                    // resolves to level 1.
                    StatCard_Animation OutCard;

                    //If our held weapon has a dualWield usage animation that is good for our skill level...
                    if ((myChar.ReturnUsedWeapon(0).StatCard as StatCard_Weapon).CanUseUsageAnimation(
                        myChar.coreSkill_Ranged,
                        3,
                        out OutCard))
                    {
                        //Set card by usage animation.
                        useCard = OutCard;
                    }
                    //Otherwise..
                    else
                    {
                        //Use dual ranged attack anim.
                        cardName += "Ranged_Dual";
                        //Based on pistol skill, not secondary item core.
                        useCore = (myChar.coreSkill_Ranged >= 1) ? 1 : 0;
                    }
                }
                //Otherwise..
                else
                {
                    //Use melee second hand anim.
                    cardName += "Ranged_OffHand";
                }
            }
            #endregion
            #region MELEE
            //Otherwise..
            else
            {
                //Set card by MELEE core skill.
                useCore = myChar.coreSkill_Melee;
                
                //If attacking with two blades.
                if(myChar.AmHoldItem(1) && !myChar.ReturnUsedWeapon(0).AmRanged 
                    && myChar.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Melee && !myChar.ReturnUsedWeapon(1).HaveTrait(WeaponTraits.NotAWeapon))
                {
                    //Set skill level to unarmed if melee wpns are too heavy.
                    useCore = (myChar.myData.ReturnDualMeleeTooHeavy(myChar.ReturnUsedWeapon(0).Data, myChar.ReturnUsedWeapon(1).Data) || useCore < 2) ? 0 : useCore;

                    // Dual melee drops to level 0 when the pair is too heavy or melee skill is
                    // under 2, so skill 1 gives "Combat_Dual_0". The usage check still passes the
                    // raw melee skill, not the clamped one.
                    StatCard_Animation OutCard;

                    //If our held weapon has a dualWield usage animation that is good for our skill level...
                    if ((myChar.ReturnUsedWeapon(0).StatCard as StatCard_Weapon).CanUseUsageAnimation(
                        myChar.coreSkill_Melee,
                        3,
                        out OutCard))
                    {
                        //Set card by usage animation.
                        useCard = OutCard;
                    }
                    //Otherwise, if we have a CORE specific card.
                    else if (myChar.myAnimSet.HaveCore_MeleeDual(useCore))
                    {
                        //Set "MeleeDual" card.
                        useCard = myChar.myAnimSet.OverrideCore_MeleeDual[useCore].OrOverride();
                    }
                    //Otherwise..
                    else
                    {
                        //Append dual melee 
                        cardName += "Dual";
                    }
                }
                //Otherwise, if our held weapon prefers/requires two hands.
                else if (!myChar.myData.ReturnCanWieldOneHanded(myChar.ReturnUsedWeapon(0).Data, myChar.AmHoldItem(1)))
                {
                    // The two-handed path tries, in order: the weapon's own usage card, the
                    // character's 2h override, the fixed huge-weapon cards, and then a core card
                    // or "Combat_2x_<core>". A huge weapon never reaches the core clamp below.
                    StatCard_Animation OutCard;

                    //If our held weapon has a two handed usage animation that is good for our skill level...
                    if ((myChar.ReturnUsedWeapon(0).StatCard as StatCard_Weapon).CanUseUsageAnimation(
                        myChar.coreSkill_Melee,
                        2,
                        out OutCard))
                    {
                        //Set card by usage animation.
                        useCard = OutCard;
                    }
                    //Otherwise, if we have a melee 2 hand override.
                    else if (myChar.myAnimSet.Override_Melee2h)
                    {
                        //Use melee 2h override card.
                        useCard = myChar.myAnimSet.Override_Melee2h;
                    }
                    //Otherwise, if this is a huge weapon...
                    else if (myChar.ReturnUsedWeapon(0).Trait_AmHuge)
                    {
                        //If character is sufficiently skilled to swing a huge weapon?
                        if (myChar.MyScale >= 1.2f || myChar.HaveSkill(SkillsList.BigWeapons))
                        {
                            //Use "Huge 2" card.
                            useCard = StatCard_Animation.ReturnCardByName("Combat_M_Huge2");
                        }
                        //Otherwise..
                        else
                        {
                            //Use "Huge" card.
                            useCard = StatCard_Animation.ReturnCardByName("Combat_M_Huge1");
                        }
                    }
                    //Otherwise..
                    else
                    {
                        //Set skill level to lowest melee if wpn is too heavy.
                        useCore = (myChar.myData.ReturnWeaponTooHeavy(myChar.ReturnUsedWeapon(0).Data) || useCore < 2) ? 0 : useCore;

                        //If we have a CORE specific card.
                        if (myChar.myAnimSet.HaveCore_Melee2H(useCore))
                        {
                            //Set "Melee2h" card.
                            useCard = myChar.myAnimSet.OverrideCore_Melee2h[useCore].OrOverride();
                        }
                        //Otherwise..
                        else
                        {
                            //Append two handed melee attack.
                            cardName += "2x";
                        }
                    }
                }
                //Otherwise..
                else
                {
                    // The one-handed melee fallback builds "Combat_M_<core>", for example
                    // "Combat_M_3" at melee skill 3. This runs only after the usage card, the 1h
                    // override and any core card are all absent.
                    StatCard_Animation OutCard;

                    //If our held weapon has a usage animation that is good for our skill level...
                    if ((myChar.ReturnUsedWeapon(0).StatCard as StatCard_Weapon).CanUseUsageAnimation(
                        myChar.coreSkill_Melee,
                        1,
                        out OutCard))
                    {
                        //Set card by usage animation.
                        useCard = OutCard;
                    }
                    //Otherwise, if we have a melee 1 hand override.
                    else if (myChar.myAnimSet.Override_Melee)
                    {
                        //Use melee 1h override card.
                        useCard = myChar.myAnimSet.Override_Melee;
                    }
                    //Otherwise, if we have a CORE specific card.
                    else if(myChar.myAnimSet.HaveCore_Melee(useCore))
                    {
                        //Set "Melee" card.
                        useCard = myChar.myAnimSet.OverrideCore_Melee[useCore].OrOverride();  //SKill based animtions.
                    }
                    //Otherwise..
                    else
                    {
                        //Add "M" to the card name.
                        cardName += "M";
                    }
                }
            }
            #endregion
        }

        //Append core level used.
        cardName = cardName + "_" + useCore.ToString();

        //Set via card name if a card has not already been assigned.
        useCard = useCard ?? StatCard_Animation.ReturnCardByName(cardName);

        //Apply "H2H"...
        //Apply these animations from the card.
        Catalog_Animations.ApplyAnimationsFromCard(
            myChar, 
            useCard,
            Catalog_Animations.ReturnAnimations_H2H,
            false
            );

        // The finisher card is group 0 of whichever card was chosen above. From here down useCard
        // is dereferenced for its groups, floats and bools, so every branch above must leave
        // either a card or a card name that resolves.
        myChar.myH2HFinisherCard = useCard.ReturnGroup(0);

        //If we're carrying a SHIELD...
        if(myChar.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield)
        {
            //Use "Block" card.
            Catalog_Animations.ApplyAnimationFromCard(
                myChar, 
                StatCard_Animation.ReturnCardByName("Block_Shield"),
                Catalog_Animations.OverrideStates.H2H_Block,
                false
                );
        }
        //Otherwise, if we have a "BLOCK" override.
        else if (myChar.myAnimSet.Override_Block)
        {
            //Apply the animations to our character.
            Catalog_Animations.ApplyAnimationFromCard(
                    myChar,
                    myChar.myAnimSet.Override_Block,
                    Catalog_Animations.OverrideStates.H2H_Block,
                    false
                    );
        }


        //Grab charge-up card (use override if supplied, else use card received in group 1)...
        StatCard_Animation ChargeUpCard = myChar.myAnimSet.Override_ChargeUp ?? useCard.ReturnGroup(1);

        //Apply the animations to our character.
        Catalog_Animations.ApplyAnimationsFromCard(
                myChar,
                ChargeUpCard,
                //Apply the charge up animations...
                Catalog_Animations.ReturnAnimations_ChargeUp,
                false
                );

        //Account for bigger attack range at multiple strike levels (also takes into account inhuman strikes)
        myChar.chargeUpRangeIncrease = ChargeUpCard.ArbitraryFloats[0];
        //Store strike levels.
        myChar.chargeAttackLevels = (ChargeUpCard.ReturnAnimPair(0).Leader == ChargeUpCard.ReturnAnimPair(0).Target) ? 1 : 2;

        //Account for bigger attack range from animation set.
        myChar.h2hAttackRangeIncrease = useCard.ArbitraryFloats[0];

        //See if this animation set allows for normal combos...
        myChar.noCombo
            = Stats_Manager.HaveTrait(myChar, TraitList.NoCombo) || useCard.ArbitraryBools[0];

        //See if this animation lets the character ignore melee speed  (pistol gloves, etc.).
        myChar.ignoreMeleeSpeed = useCard.ArbitraryBools[1];

        //If we are wielding a shield...
        if(myChar.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield)
        {
            //Allow heavy attacks.
            myChar.noHeavyAttacks = false;
            //Don't allow light attacks.
            myChar.noLightAttacks = true;
        }
        else
        {
            //See if this animation set always performs heavy attacks...
            myChar.noHeavyAttacks = myChar.HaveBehavior(BehaviorList.NeverHeavyH2H) || myChar.ReturnUsedWeapon(0).AmRanged;

            //If we can peform heavy attacks and our heavy attack anims are actually different...
            myChar.noLightAttacks = !myChar.noHeavyAttacks && useCard.ReturnAnimPair(0).PairMatches();
        }

        //Button 1 and 2 attacks both functioning as a heavy based on a skill...
        myChar.lightAttacksCountAsHeavy = useCard.ArbitraryBools[2];
            
        //Ensure pivot offsets are correct.
        myChar.AddLateUpdateFunction(myChar.ResetMyAnimatorPivots);
    }
    
    /// <summary>
    /// SetAnimation_PistolWhip sets the animation that is performed when a 
    /// Combatant is using f+1 (pistol whip). This animation can be a character
    /// override (via the weapon's StatCard), a generic override (based on weapon size),
    /// or a generic card (returns as what should be a character specific card).
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    public static void SetAnimation_PistolWhip(Combatant_Base myChar)
    {
        // Stays null unless a weapon or addon card supplies a pistol whip override. In that case
        // the built name below is ignored.
        StatCard_Animation useCard = null;

        // Resulting names include "Whip_1x_shield", "Whip_1x_m", "Whip_2x_r" and "Whip_2x_r2".
        cardName = "Whip_";
        
        //If we have a shield (implies we're using a single handed sword)..
        if (myChar.ReturnUsedWeapon(1).WeaponCategory == WeaponCategories.Shield)
        {
            //If there's a specific matching card for this weapon's pistol whip...
            if ((myChar.ReturnUsedWeapon(1).Data.myCard as StatCard_Weapon).PistolWhipOverride)
            {
                //Use that card.
                useCard = (myChar.ReturnUsedWeapon(1).Data.myCard as StatCard_Weapon).PistolWhipOverride.OrOverride();
            }
            //Otherwise..
            else
            {
                // With a shield, the off-hand item's card is checked first, and the name skips the
                // size and ranged parts.
                cardName += "1x_shield";
            }
        }
        //Otherwise, if there's a specific matching card for this weapon's pistol whip...
        else if ((myChar.ReturnUsedWeapon(0).Data.myCard as StatCard_Weapon).PistolWhipOverride)
        {
            //Use that card.
            useCard = (myChar.ReturnUsedWeapon(0).Data.myCard as StatCard_Weapon).PistolWhipOverride.OrOverride();
        }
        //Otherwise..
        else
        {
            //If we are using a ONE handed pistol...
            cardName += (myChar.myData.ReturnItemSize_SMALL_orLess(myChar.ReturnUsedWeapon(0).Data)) ? "1x_" : "2x_";

            //If we're using a ranged weapon...
            if (myChar.ReturnUsedWeapon(0).AmRanged)
            {
                // For ranged weapons the size letter comes from ReturnItemSize_SMALL_orLess. A
                // small pistol gives "Whip_1x_r" and a larger gun gives "Whip_2x_r".
                cardName += "r";

                //If our weapon has a bayonet...
                if (myChar.ReturnUsedWeapon(0).LinkedRanged.ReturnHaveBayonet())
                {
                    // A bayonet adds "2" to the name even when the addon supplies its own card.
                    // The name is then only used if that card is absent.
                    cardName += "2";
                    //And this bayonet addon has a pistol whip animation linked to it.
                    if ((myChar.ReturnUsedWeapon(0).LinkedRanged.myAddonsByLocation[AddonLocations.Barrel2].myData.myCard as StatCard_Weapon).PistolWhipOverride)
                    {
                        //Use that card.
                        useCard = (myChar.ReturnUsedWeapon(0).LinkedRanged.myAddonsByLocation[AddonLocations.Barrel2].myData.myCard as StatCard_Weapon).PistolWhipOverride.OrOverride();
                    }
                }
            }
            //Otherwise, if held weapon is melee...
            else
            {
                //Use melee card.
                cardName += "m";
            }
        }

        // The built name is used only when no override card was found.
        useCard = useCard ?? StatCard_Animation.ReturnCardByName(cardName);

        //Apply these animations to our character.
        Catalog_Animations.ApplyAnimationFromCard(
            myChar,
            useCard,
            0,
            Catalog_Animations.OverrideStates.PistolWhip,
            false
            );
    }

    /// <summary>
    /// SetAnimation_SpecialAttack sets the animation that is performed when a 
    /// Combatant is using f+2 (special attack). This animation can be a character
    /// override (in the character's animation set), a specific card (based on game circumstance),
    /// or a generic card (returns as what should be a character specific card).  The generic card
    /// will depend on game circumstance.
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    public static void SetAnimation_SpecialAttack(Combatant_Base myChar)
    {
        // The character's shove override wins outright. The name is built only when there is none.
        StatCard_Animation useCard = null;

        //If we have an OVERRIDE...
        if (myChar.myAnimSet.Override_Shove)
        {
            //Use "OVERRIDE" card.
            useCard = myChar.myAnimSet.Override_Shove;
        }
        //Otherwise..
        else
        {
            // With the skill the name is "SpecialAttack_1", otherwise "SpecialAttack_0".
            cardName = "SpecialAttack_";

            //See if character has better stike skill...
            cardName += (Stats_Manager.HaveSkill(myChar, SkillsList.BetterSpecialStrike)) ? "1" : "0";

            //Use generic card.
            useCard = StatCard_Animation.ReturnCardByName(cardName);
        }

        //Apply animations to our character.
        Catalog_Animations.ApplyAnimationFromCard(
            myChar,
            useCard,
            0,
            Catalog_Animations.OverrideStates.Special,
            false
            );
    }

    /// <summary>
    /// SetAnimations_Dodge applies a character's dodge animations in relation
    /// to the character's dash CORE (from Combatant_Base.coreSkill_Dash).  This includes
    /// the dodge animation played when a character uses the dash button, and the so called
    /// "dash finisher" allowing for cancels.
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    public static void SetAnimations_Dodge(Combatant_Base myChar, int inCoreLevel)
    {
        // The dodge override is used only when inCoreLevel reaches the card's RequiredCore. Below
        // that, the core card or the generic card applies instead.
        StatCard_Animation useCard = null;

        //If we have an OVERRIDE and player has the skill to use the dodge...
        if (myChar.myAnimSet.Override_Dodge && inCoreLevel >= myChar.myAnimSet.Override_Dodge.RequiredCore)
        {
            //Use "OVERRIDE" card.
            useCard = myChar.myAnimSet.Override_Dodge;
        }
        //Otherwise, if we have a CORE specific card.
        else if (myChar.myAnimSet.HaveCore_Dodge(inCoreLevel))
        {
            //Use "Dodge" card.
            useCard = myChar.myAnimSet.OverrideCore_Dodge[inCoreLevel].OrOverride();
        }
        //Otherwise..
        else
        {
            // Generic dodge names take the core level directly, so core 2 gives "Dodge_Gen_2".
            cardName = "Dodge_Gen";

            //Use core skill indicated card.
            cardName = cardName + "_" + inCoreLevel.ToString();

            //Set via card name
            useCard = StatCard_Animation.ReturnCardByName(cardName);
        }

        //Store this as our DODGE card for possible dodge skill requirements.
        myChar.MyCard_Dodge = useCard;

        //Apply "DODGE"...
        //Apply dodge animation to our character.
        Catalog_Animations.ApplyAnimationsFromCard(
                myChar,
                useCard,
                Catalog_Animations.ReturnAnimation_Dodge,
                false
                );


        //Clamp our skill level for DODGE CANCEL purposes.
        inCoreLevel = Mathf.Max(0, (inCoreLevel - 1));

        //If we have a CORE specific card.
        if (myChar.myAnimSet.HaveCore_Dodge(inCoreLevel))
        {
            //Use "Dodge" card.
            useCard = myChar.myAnimSet.OverrideCore_Dodge[inCoreLevel].OrOverride();
        }
        //Otherwise..
        else
        {
            // The cancel uses one level below the dodge, with a floor of 0. Core 2 dodges with
            // level 2 and cancels with "Dodge_Gen_1", while core 0 uses "Dodge_Gen_0" for both.
            cardName = "Dodge_Gen_" + Mathf.Max(0, inCoreLevel).ToString();

            //Set via card name
            useCard = StatCard_Animation.ReturnCardByName(cardName);
        }

        //Apply "DODGE CANCEL"...
        Catalog_Animations.ApplyAnimationsFromCard(
                myChar,
                useCard,
                Catalog_Animations.ReturnAnimation_DodgeCancel,
                false
                );
    }

    /// <summary>
    /// SetAnimations_Sprint simply sets the sprint animation for
    /// a character, pending that character doesn't have a character 
    /// specific sprint animation.
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    public static void SetAnimations_Sprint(Combatant_Base myChar)
    {
        // The character's own dash animation takes priority. The skill-based name below is only a
        // fallback.
        StatCard_Animation useCard = null;
        
        // Gives "Sprint_1" with AthleticSprint, otherwise "Sprint_0".
        cardName = "Sprint_";
        //If we have a character specific dash animation.
        useCard = myChar.myAnimSet.DashAnimation;

        //See if character has athletic sprint skill...
        cardName += (Stats_Manager.HaveSkill(myChar, SkillsList.AthleticSprint)) ? "1" : "0";

        //Use generic card.
        useCard = useCard ?? StatCard_Animation.ReturnCardByName(cardName);

        //Apply animations to our character.
        Catalog_Animations.ApplyAnimationFromCard(
            myChar,
            useCard,
            0,
            Catalog_Animations.OverrideStates.Sprint,
            false
            );
    }

    /// <summary>
    /// SetAnimations_Stand sets the base stand animation...
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    public static void SetAnimations_Stand(Combatant_Base myChar)
    {
        //If there is a character specific stand animation, don't try to substitute.
        if (myChar.myAnimSet.StandUp) { return; }

        // Reached only when the character has no stand-up card of its own, so a character-specific
        // stand is never replaced.
        StatCard_Animation useCard = null;
        
        cardName = "Stand";
        // The level is 0 by default and 1 with FastGetup, giving "Stand_0" or "Stand_1".
        int speedUpInt = 0;

        //See if character has fast getup skill...
        if (Stats_Manager.HaveSkill(myChar, SkillsList.FastGetup))
        {
            speedUpInt = 1;
        }

        //Use core skill indicated card.
        cardName = cardName + "_" + speedUpInt.ToString();

        //Set via card name
        useCard = StatCard_Animation.ReturnCardByName(cardName);

        //Apply "STAND"...
        //Apply stand animation to our character.
        Catalog_Animations.ApplyAnimationsFromCard(
                myChar,
                useCard,
                Catalog_Animations.ReturnAnimation_Stand,
                false
                );
    }

    /// <summary>
    /// SetAnimation_Counter is called by Camera_Main when it is time for a interactive
    /// counter to followed on from its initial round of fast hacking...
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    /// <param name="autoApply">If specified as true, the animations are auto-applied.
    /// Otherwise, they are stored under Synch_Controller.myCard.</param>
    /// <param name="inTarget">inTarget is the target of this counter.</param>
    public static void SetAnimation_Counter(Combatant_Base myChar, bool autoApply, Combatant_Base inTarget)
    {
        // The character's counter override for the matching armed/unarmed pairing wins. The name
        // is the fallback.
        StatCard_Animation useCard = null;

        cardName = "Counter_";

        // Only the first hand decides armed or unarmed for both sides.
        bool myArmed = myChar.AmHoldItem(0);
        bool oArmed = inTarget.AmHoldItem(0);

        //If the caller of this counter is holding something...
        if(myArmed)
        {
            // Names take the form "Counter_MvM_0", "Counter_MvU_0", "Counter_UvM_0" or
            // "Counter_UvU_0".
            cardName += "Mv";

            //And the target of the counter is also armed...
            if (oArmed)
            {
                //Use the MVM counter card...
                useCard = myChar.myAnimSet.Override_Counter_MVM;
                cardName += "M";
            }
            //And the target of the counter is unarmed...
            else
            {
                //Use the MVU counter card...
                useCard = myChar.myAnimSet.Override_Counter_MVU;
                cardName += "U";
            }
        }
        //Otherwise, if the caller of this counter is unarmed...
        else
        {
            cardName += "Uv";

            //And the target of the counter is also armed...
            if (oArmed)
            {
                //Use the UVM counter card...
                useCard = myChar.myAnimSet.Override_Counter_UVM;
                cardName += "M";
            }
            //And the target of the counter is unarmed...
            else
            {
                //Use the UVU counter card...
                useCard = myChar.myAnimSet.Override_Counter_UVU;
                cardName += "U";
            }
        }

        // The level is always 0 here.
        int useLVL = 0;
        cardName = cardName + "_" + useLVL.ToString();
        // If neither the override nor the named card exists, the method returns before touching
        // either character, so a missing card applies no half of the pair.
        useCard = useCard ?? StatCard_Animation.ReturnCardByName(cardName);

        //If our finalized card does not exist...
        if (!useCard) { return; }
        
        //Otherwise, apply clashes w/ attached card.
        int clashIndex = useCard.ReturnAnimPairIndex();
        //Apply to my character.
        Catalog_Animations.ApplyAnimationFromCard_Pair(
            myChar,
            useCard,
            0,
            clashIndex,
            Catalog_Animations.OverrideStates.Synch,
            autoApply
            );
        //Apply to target character.
        Catalog_Animations.ApplyAnimationFromCard_Pair(
            inTarget,
            useCard,
            1,
            clashIndex,
            Catalog_Animations.OverrideStates.Synch,
            autoApply
            );
    }
    
    /// <summary>
    /// SetAnimation_Pickup sets the animations associated with a certain item pickup.  The information
    /// can either be applied, or stored into the character's Synch_Controller.myCard variable.
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    /// <param name="inItem">inItem is the item being grabbed.</param>
    /// <param name="inHand">Represents the hand that this item is being placed in.</param>
    /// <param name="autoApply">autoApply is whether to automatically apply the specified animations.</param>
    public static void SetAnimation_Pickup(Combatant_Base myChar, Item_Main inItem, int inHand, bool autoApply)
    {
        // The character's own pickup card overrides every name built below.
        StatCard_Animation useCard = null;

        // The prefix becomes "Pickup_Mag_" when the item is held and too hefty to wield. The
        // suffix is added after it, giving names like "Pickup_Mag_Roll".
        cardName = "Pickup_Gen_";

        //If the item is held and too hefty to wield...
        if (inItem.amHeld && inItem.amHeld.myStats.Trait_TooHeftyToWield)
        {
            //Use the heavy pickup animation.
            cardName = "Pickup_Mag_";
        }

        //Accomodates slide and roll pickup...
        if (myChar.myType_Character.ReturnSlidePickupConditions())
        {
            //If character has acrobat skill...
            if(myChar.coreSkill_Acrobatic > 1)
            {
                // Slide needs acrobatic skill above 1. Skill 1 or 0 rolls instead.
                cardName += "Slide";
            }
            //Otherwise..
            else
            {
                cardName += "Roll";
            }
        }
        //Otherwise, accomodate into anim by height...
        else
        {
            //If the item is low to the ground, kick it up into our hands to grab when we have the pickup kick skill.
            if (inItem.transform.position.y < myChar.myTransform.position.y + (0.4f * myChar.myData.myScale))
            {
                // "Low" means below 0.4 times the character's scale above its position, for
                // example 0.4 units at scale 1 or 0.48 at scale 1.2.
                cardName += Stats_Manager.HaveSkill(myChar, SkillsList.PickupKick) ? "Low_1" : "Low_0";
            }
            //Otherwise..
            else
            {
                cardName += "Mid";
            }
        }

        //Accomodates telekinetic pickup...
        if(Stats_Manager.HaveTrait(myChar, TraitList.RemotePickup) && !PriteVan.CheckInRange(myChar, inItem, 1.5f))
        {
            // Replaces the whole name, including the heavy prefix and height part, when the
            // character has RemotePickup and the item is not within 1.5 units.
            cardName = "Pickup_Jeb";
        }

        //If this character has a specific pickup animation...
        if (myChar.myAnimSet.PickupAnimation)
        {
            //Use it.
            useCard = myChar.myAnimSet.PickupAnimation;
        }


        //Finalize card.
        useCard = useCard ?? StatCard_Animation.ReturnCardByName(cardName);

        //Apply these animations to our character.
        Catalog_Animations.ApplyAnimationFromCard_Pair(
            myChar,
            useCard,
            inHand,
            0,
            Catalog_Animations.OverrideStates.Pickup,
            autoApply
            );
    }

    /// <summary>
    /// SetAnimations_Throw sets the correct throw animation for the given character.  
    /// In the case of them carrying a heavy weapon, or no skill, the appropriate
    /// weaker throw animation will be applied.
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    /// <param name="amGrenadeSlot">Indicates that this call is in reference to the character's grenade slot.</param>
    public static void SetAnimations_Throw(Combatant_Base myChar, bool amGrenadeSlot)
    {
        // The weapon card's throw animation, when present, wins over every name below.
        StatCard_Animation useCard = null;

        // Adding an int appends its digit, giving "Throw_Gen_0", "Throw_Gen_1" or "Throw_Gen_2".
        // Overhead-carried weapons use "Throw_Hefty" instead.
        cardName = "Throw_Gen_";

        //Get reference to our used weapon...
        Weapon_Stats usedWpn =
            (amGrenadeSlot && myChar.ReturnThrown_Item()) ? 
                myChar.ReturnThrown_Item().myStats : myChar.ReturnUsedWeapon(0);


        //If the character's currently held weapon has an override throw overriden...
        if((usedWpn.StatCard as StatCard_Weapon).ThrowAnimation)
        {
            //Use that card.
            useCard = (usedWpn.StatCard as StatCard_Weapon).ThrowAnimation.OrOverride();
        }
        //Otherwise, if we're using a weapon that is held over head...
        else if(usedWpn.Trait_OverheadCarry)
        {
            cardName = "Throw_Hefty";
        }
        //Otherwise, if we have no skill or the weapon is too heavy or one offset...
        else if(myChar.myType_Character.DoHeavyThrow(usedWpn) || (!amGrenadeSlot && myChar.HaveTrait(TraitList.AlwaysBadThrow)))
        {
            // The AlwaysBadThrow trait is ignored for the grenade slot. Only DoHeavyThrow can
            // force the weak throw there.
            cardName += 2;
        }
        //Otherwise, if our weapon is smaller...
        else if(myChar.myData.ReturnItemSize_TINY_orLess(usedWpn.Data) && Stats_Manager.HaveSkill(myChar, SkillsList.ShurikenThrow))
        {
            // The shuriken-style throw needs both a tiny item and the ShurikenThrow skill.
            cardName += 1;
        }
        //Otherwise..
        else
        {
            cardName += 0;
        }

        useCard = useCard ?? StatCard_Animation.ReturnCardByName(cardName);

        //Apply these animations to our character.
        Catalog_Animations.ApplyAnimationFromCard_Pair(
            myChar,
            useCard,
            0,
            0,
            amGrenadeSlot ? 
                Catalog_Animations.OverrideStates.Grenade : Catalog_Animations.OverrideStates.Throw,
            false
            );
    }

    /// <summary>
    /// SetAnimations_Fall overrides a character's falling states with
    /// the animations tied to an indicated fall level.
    /// </summary>
    /// <param name="myChar">myChar is the character in question.</param>
    /// <param name="inLevel">Represents the height level multiplied by 0.2f.</param>
    /// <param name="autoApply">Indicates that animations should be applied automatically...</param>
    public static void SetAnimations_Fall(Combatant_Base myChar, int inLevel, bool autoApply)
    {
        // The fall card always comes from the character's animation set.
        StatCard_Animation useCard = myChar.myAnimSet.FallLand;

        // inLevel selects which animation of the FallLand card to apply.
        Catalog_Animations.ApplyAnimationFromCard(
            myChar,
            useCard,
            inLevel,
            Catalog_Animations.OverrideStates.TerrainNav,
            autoApply
            );
    }

    /// <summary>
    /// SetAnimaton_HeadLeap sets the animations for the head leap synch attack...
    /// </summary>
    /// <param name="myChar">My character.</param>
    /// <param name="inTarget">Target character.</param>
    public static void SetAnimaton_HeadLeap(Combatant_Base myChar, bool autoApply, Combatant_Base inTarget)
    {
        //Use ref...
        StatCard_Animation useCard = myChar.myAnimSet.Override_HeadLeap ?? StatCard_Animation.ReturnCardByName("Special_HeadLeap");

        //Apply clash animations...
        //To us...
        Catalog_Animations.ApplyAnimationFromCard_Pair(
            myChar,
            useCard,
            0,
            0,
            Catalog_Animations.OverrideStates.Synch,
            autoApply
            );
        //To them...
        Catalog_Animations.ApplyAnimationFromCard_Pair(
            inTarget,
            useCard,
            1,
            0,
            Catalog_Animations.OverrideStates.Synch,
            autoApply
            );
    }
}

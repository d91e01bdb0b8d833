/*
 * Runs a held ranged or thrown weapon. It mounts barrel, stock, rail and magazine addons in a
 * chain, fires rounds, counts down trigger warmup, burst shots and per-shot cooldown every frame,
 * and takes a two-handed reload through staged grab callbacks. PreInit links the data and stats
 * and builds the addon objects. ItemPickup or ItemDrop must run before a shot, because they set
 * the delegates that FireRound calls. Update_Default continues bursts by calling FireRound again,
 * and BeginReload and ReloadContact take turns moving the reload stage forward. Rounds move from
 * myExtraMags into myAmmoLimbo during a reload, then into myAmmo when the reload locks.
 */
using FMOD.Studio;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

public class Item_Ranged : Item_Held
{
    /// <summary>
    /// Set in PreInit by casting the Item_Data it receives; traits, ammo data, addons, sounds and
    /// reload rules are all read from here.
    /// </summary>
    public Item_Data_RangedWeapon myData;
    /// <summary>
    /// Counts down while triggerAction_Baking is set. FireRound only starts baking while this is
    /// above zero, and it refills toward myData.haveAutofireWarmup whenever baking stops.
    /// </summary>
    public float myAutofireWarmup;
    [HideInInspector]
    public bool readyForWakeupBang = true;
    [HideInInspector]
    public static float fireSoundCooldown = 5f;
    [HideInInspector]
    public float myCooldown;
    [HideInInspector]
    public float myFrame_PressedTrigger = -1f;
    [HideInInspector]
    public float lastFiredFrame;
    /// <summary>
    /// The per-shot interval that Catalog_Weapons.ROFtoFrames makes from the stat rate of fire. It
    /// feeds the cooldown, the burst end gap and CheckEndAutofire.
    /// </summary>
    private float myROF_fromCard;
    [HideInInspector]
    public float myLastFireSoundFrame;
    public int myAmmo;
    [HideInInspector]
    public int myAmmoMax;
    [HideInInspector]
    public int myAmmoLimbo;
    [HideInInspector]
    public float myExtraMags;
    /// <summary>
    /// Shots left in the current burst. FireRound lowers it, and Update_Default resets it to
    /// autofireShots_Max when the burst ends.
    /// </summary>
    private int autofireShots_Remaining;
    private int autofireShots_Max;
    private float myReloadMult = 1f;
    private GameObject myBulletPrefab;
    private GameObject myCasingPrefab;
    public static Shader MagDropShader;
    [HideInInspector]
    public DamageSource myDamageSource;
    [HideInInspector]
    public bool amJammed;
    [HideInInspector]
    public bool triggerAction_Burst;
    public bool triggerAction_Baking;
    [FormerlySerializedAs("myMagObject")]
    public GameObject myMagPoint;
    public GameObject myBreachObject;
    public GameObject addonBarrel;
    public GameObject addonStock;
    public GameObject addonRail;
    [HideInInspector]
    public Vector3 myBreachStart;
    [HideInInspector]
    public Quaternion myBreachRotation;
    /// <summary>
    /// One live addon object per location. The barrel locations form a chain, Barrel0 then Barrel1
    /// then Barrel2 or Barrel2b, each mounted on the attach point of the one before it.
    /// </summary>
    public Dictionary<AddonLocations, Item_WeaponAddon> myAddonsByLocation = new Dictionary<AddonLocations, Item_WeaponAddon>();
    [HideInInspector]
    public Transform myShotPoint;
    public GameObject myReloadPoint;
    public GameObject myDischargePoint;
    /// <summary>
    /// When true, FireRound makes no bullets and plays BulletOverride instead, if there is one.
    /// </summary>
    private bool noBulletsOnFire;
    private bool noCasings;
    public bool Thrown_DoNotHoldUpright;
    private Combatant_Character.ThrowFrom burst_LastThrowFrom;
    /// <summary>
    /// Heatseek target kept from the first trigger pull so that baked and burst follow-up shots use
    /// it. It is cleared when the burst ends.
    /// </summary>
    private Target_Object rememberHeatseekTarget;
    /// <summary>
    /// These delegates are set to owner-based versions in ItemPickup and to fixed stand-alone
    /// versions in ItemDrop. FireRound calls them without checking them.
    /// </summary>
    private AccuracyMod myAccuracyMod;
    private RecoilMod myRecoilMod;
    private AccuracyMod myOrigin;
    private ApplyMod myApplyRecoil;
    private AccuracyMod myOwnerSpeed;
    private AmmoSpend myAmmoSpend;
    private float myHeatseekAmount;
    private FMOD.Studio.EventInstance sfx_Shot;
    private FMOD.Studio.EventInstance sfx_Impact;
    private float rof_OwnerBonus;
    [HideInInspector]
    public bool triggerClickedNoAmmo;
    /// <summary>
    /// Current step of the reload. Loaded means not reloading, and every other value makes
    /// AmReloading true.
    /// </summary>
    private ReloadStages reloadStage = ReloadStages.Loaded;
    /// <summary>
    /// Multiplied into WeaponReloadSpeed. BeginReload sets it to 1 for a new magazine, 4 for
    /// single-round inserts and 2 for the lock step.
    /// </summary>
    private float reloadPhaseSpeed = 1f;
    private int reloadStep;
    /// <summary>
    /// Number of single-round insert steps still to run. It is set only for weapons without a
    /// magazine point.
    /// </summary>
    private int loadAmount;
    /// <summary>
    /// Heatseek strength given to thrown shuriken when the holder has the ShurikenArc skill.
    /// </summary>
    private static float ShurikenHeatseek = 5f;
    private float myShurikenHeatseek;

    private delegate Vector3 AccuracyMod();

    private delegate int AmmoSpend();

    private delegate void ApplyMod(float f);

    private delegate float RecoilMod();

    public Transform Return_ShootPoint()
    {
        return myShotPoint;
    }

    public Transform Return_DischargePoint()
    {
        return myDischargePoint.transform;
    }

    /// <summary>
    /// myData is cast before anything else. Stats are linked before ApplyStats_Ranged reads
    /// myStats, and the addon objects are built before the bullet and casing traits are cached.
    /// </summary>
    protected override void PreInit(Item_Data inData)
    {
        myData = inData as Item_Data_RangedWeapon;
        base.PreInit(inData);
        myStats.LinkToRanged(this);
        base.name = "Weapon_" + myData.myNameShort;
        WeaponBar_DisconnectMe();
        ApplyStats_Ranged();
        amRanged = this;
        if (myData.myWeaponCat == WeaponCategories.Thrown)
        {
            amThrown = true;
            myDamageSource = DamageSource.Thrown;
        }

        if (!myData.myCard.AmMadCard && AdvancedAnimator)
        {
            ConnectAdvancedAnimator(AdvancedAnimator, AdvAnim_StowLengthOverride);
        }

        UpdateAddonObjects();
        // A BulletOverride also suppresses real bullets; FireRound plays the override instead.
        noBulletsOnFire = myData.myWeaponTraits.Contains(WeaponTraits.NoBullets) || BulletOverride != null;
        noCasings = myData.myWeaponTraits.Contains(WeaponTraits.NoCasings);
        // Both burst counters start at the card's burst size, so a single-shot weapon has one shot
        // per burst.
        autofireShots_Remaining = autofireShots_Max = myData.myRangedStats.myBurstFire;
    }

    public override void RemovePointRenderers()
    {
        base.RemovePointRenderers();
        Effects_ObjectVisuals.DestroyRenderers(new GameObject[] { myReloadPoint, myDischargePoint, addonBarrel, addonRail, addonStock,
            myMagPoint });
    }

    public void ApplyStats_Ranged()
    {
        // Also refills the current magazine, so calling this leaves the weapon fully loaded.
        myAmmo = myAmmoMax = myData.myRangedStats_Modded.myAmmo;
        myROF_fromCard = Catalog_Weapons.ROFtoFrames(myStats.RateOfFire);
        SetAdvancedAnimationParameter(AdvancedAnimatorParams.RoF, myStats.RateOfFire);
        mainHandPriority = alwaysOffHand ? -100 : 30;
        myAutofireWarmup = myData.haveAutofireWarmup;
        // Reload speed is worked out again here because it depends on the stats just linked.
        CalculateReloadSpeed();
    }

    /// <summary>
    /// Picks the shot point from the outermost barrel piece inward: Barrel2b, then Barrel2 unless
    /// it is a bayonet, then Barrel1, Barrel0, and finally the bare barrel. For example, with a
    /// Barrel0 addon and a Barrel2 bayonet, the shot point is the Barrel0 attach point.
    /// </summary>
    public void UpdatePoints_Ranged()
    {
        if (ReturnAddonExists(AddonLocations.Barrel2b))
            myShotPoint = ReturnAddonPointByLocation(AddonLocations.Barrel2b).transform;
        else if (ReturnAddonExists(AddonLocations.Barrel2) &&
                 AddonCountsForShotPoint(myAddonsByLocation[AddonLocations.Barrel2]))
            myShotPoint = ReturnAddonPointByLocation(AddonLocations.Barrel2).transform;
        else if (ReturnAddonExists(AddonLocations.Barrel1))
            myShotPoint = ReturnAddonPointByLocation(AddonLocations.Barrel1).transform;
        else if (ReturnAddonExists(AddonLocations.Barrel0))
            myShotPoint = ReturnAddonPointByLocation(AddonLocations.Barrel0).transform;
        else
            myShotPoint = addonBarrel.transform;
        // A Barrel0 addon with its own left grip moves the off-hand there; otherwise the weapon's
        // own left grip is used.
        if (ReturnAddonExists(AddonLocations.Barrel0) &&
            myAddonsByLocation[AddonLocations.Barrel0].myGripL != null)
            myGrip_OffHand = myAddonsByLocation[AddonLocations.Barrel0].myGripL.transform;
        else
            myGrip_OffHand = myGripL.transform;
        // The breach rest pose is recorded only without the advanced animator. Update_Default
        // eases the breach back to this pose.
        if (!HaveAdvancedAnimator() && myBreachObject != null)
        {
            myBreachStart = myBreachObject.transform.localPosition;
            myBreachRotation = myBreachObject.transform.localRotation;
        }

        // With a bayonet, melee hits come from the bayonet's attach point; otherwise they come
        // from the muzzle.
        myMeleePoint = ReturnHaveBayonet()
            ? ReturnAddonAttachPoint(myAddonsByLocation[AddonLocations.Barrel2])
            : myShotPoint.gameObject;
        if (myData.myAmmoData != null)
        {
            myCasingPrefab = myData.myAmmoData.myCasing;
            myBulletPrefab = myData.myAmmoData.myBullet;
        }
        // amRanged was set to this object in PreInit. Full length runs from muzzle to stock, or to
        // the grip when there is no stock, and falls back to 0.5 when there is no shot point.
        myStats.Length_Full = amRanged.myShotPoint
            ? Vector3.Distance(amRanged.myShotPoint.position,
                amRanged.addonStock ? amRanged.addonStock.transform.position : amRanged.Return_GripPoint().position)
            : .5f;
        myStats.Length_Melee = ReturnHaveBayonet() ? myStats.Length_Full : 1.2f;
        // A butt addon with a collider adds its half-depth along z to the full length. Stowed
        // length copies the full length after this.
        if (ReturnAddonExists(AddonLocations.Butt) &&
            myAddonsByLocation[AddonLocations.Butt].GetComponent<Collider>() != null)
            myStats.Length_Full += myAddonsByLocation[AddonLocations.Butt].GetComponent<Collider>()
                .bounds.extents.z;
        myStats.Length_Stowed = myStats.Length_Full;

        myAnimator.UpdateGripPoints();
    }

    /// <summary>
    /// Butt, Mag and Rail addons never move the shot point, and neither does a bayonet at Barrel2.
    /// </summary>
    public bool AddonCountsForShotPoint(Item_WeaponAddon inAddon)
    {
        return inAddon.myData.myLocation == AddonLocations.Barrel0 ||
               inAddon.myData.myLocation == AddonLocations.Barrel1 ||
               (inAddon.myData.myLocation == AddonLocations.Barrel2 &&
                inAddon.myData.myAddonType != WeaponAddons.Bayonet) ||
               inAddon.myData.myLocation == AddonLocations.Barrel2b;
    }

    public bool ReturnHaveBayonet()
    {
        return ReturnAddonExists(AddonLocations.Barrel2) &&
               myAddonsByLocation[AddonLocations.Barrel2].myData.myAddonType == WeaponAddons.Bayonet;
    }

    public bool ReturnAddonExists(AddonLocations inLocation)
    {
        return myAddonsByLocation.ContainsKey(inLocation);
    }

    public GameObject ReturnAddonPointByLocation(AddonLocations inLocation)
    {
        return ReturnAddonAttachPoint(myAddonsByLocation[inLocation]);
    }

    public GameObject ReturnAddonAttachPoint(Item_WeaponAddon inAddon)
    {
        return inAddon.pointAddon;
    }

    public void UpdateAddonObjects()
    {
        UpdateAddonObjects(myData.myAddons);
    }

    /// <summary>
    /// Stale addons are removed first. If Barrel1 is then missing, Barrel2 and Barrel2b are mounted
    /// again, so they hang from Barrel0 or the bare barrel instead of a destroyed piece. Missing
    /// addons are then built, and points, hold distance and animator flags are recomputed.
    /// </summary>
    public void UpdateAddonObjects(Dictionary<AddonLocations, Item_Data_WeaponAddon> inAddons)
    {
        ClearAddonObjects(inAddons);
        if (!myAddonsByLocation.ContainsKey(AddonLocations.Barrel1))
        {
            if (myAddonsByLocation.ContainsKey(AddonLocations.Barrel2))
                AssignAddonLocation(myAddonsByLocation[AddonLocations.Barrel2], AddonLocations.Barrel2);
            if (myAddonsByLocation.ContainsKey(AddonLocations.Barrel2b))
                AssignAddonLocation(myAddonsByLocation[AddonLocations.Barrel2b], AddonLocations.Barrel2b);
        }
        var myNewAdd = false;
        if (inAddons.Count > 0)
        {
            // Only locations that are empty or hold a null entry get a new object; addons with
            // matching data are kept.
            foreach (var l in inAddons.Keys)
                if (!myAddonsByLocation.ContainsKey(l) || myAddonsByLocation[l] == null)
                {
                    // When no attach point exists, for example a Mag addon on a weapon without
                    // myMagPoint, that addon is skipped.
                    var myAttach = GetAddonPoint(l);
                    if (myAttach)
                    {
                        var myNew = StatCard_Base.ReturnCardByName<StatCard_WeaponAddon>(inAddons[l].myCardName)
                            .GenerateRefObj() as Item_WeaponAddon;
                        myNew.myData = inAddons[l];
                        // AssignAddonLocation returns true at its end, so the new addon is always
                        // registered. If Barrel0 is built after Barrel2 in the enumeration, its
                        // placement mounts Barrel2 again on top of it.
                        if (AssignAddonLocation(myNew, l, myAttach)) myAddonsByLocation.Add(l, myNew);
                        myNew.name = "Addon_" + l;
                        myNewAdd = true;
                    }
                }
        }

        myStats.AssignSounds();
        UpdatePoints_Ranged();
        myAnimator.CalculateGunHoldDistance();
        myAnimator.RefreshGunHoldDistance();

        // Rebinding happens only when new addon objects were made in this call.
        if (myNewAdd) RebindAdvancedAnimator();
        SetAdvancedAnimationParameter(AdvancedAnimatorParams.HaveBarrel1,
            myAddonsByLocation.ContainsKey(AddonLocations.Barrel1));
        SetAdvancedAnimationParameter(AdvancedAnimatorParams.HaveButt,
            myAddonsByLocation.ContainsKey(AddonLocations.Butt));
        SetAdvancedAnimationParameter(AdvancedAnimatorParams.HaveRail,
            myAddonsByLocation.ContainsKey(AddonLocations.Rail));
        SetAdvancedAnimationParameter(AdvancedAnimatorParams.HaveMag,
            myAddonsByLocation.ContainsKey(AddonLocations.Mag));
        SetAdvancedAnimationParameter(AdvancedAnimatorParams.HaveBarrel2,
            myAddonsByLocation.ContainsKey(AddonLocations.Barrel2));
        SetAdvancedAnimationParameter(AdvancedAnimatorParams.HaveBarrel0,
            myAddonsByLocation.ContainsKey(AddonLocations.Barrel0));
        SetAdvancedAnimationParameter(AdvancedAnimatorParams.HaveBarrel2b,
            myAddonsByLocation.ContainsKey(AddonLocations.Barrel2b));
    }

    public void ClearAddonObjects(Dictionary<AddonLocations, Item_Data_WeaponAddon> inAddons)
    {
        if (myAddonsByLocation == null || myAddonsByLocation.Count == 0) return;
        // The keys are copied first because entries are removed inside the loop. An addon is
        // dropped when its location is gone from the new set or its data object is a different
        // instance.
        var myTrashCan = new List<AddonLocations>(myAddonsByLocation.Keys);
        for (var i = 0; i < myTrashCan.Count; i++)
            if (!inAddons.ContainsKey(myTrashCan[i]) ||
                myAddonsByLocation[myTrashCan[i]].myData != inAddons[myTrashCan[i]])
            {
                if (HaveAdvancedAnimator())
                    myAddonsByLocation[myTrashCan[i]].gameObject.name += "_DELETING";
                Destroy(myAddonsByLocation[myTrashCan[i]].gameObject);
                myAddonsByLocation.Remove(myTrashCan[i]);
            }
    }

    /// <summary>
    /// Follows the barrel chain. Barrel1 mounts on Barrel0 or the bare barrel, and Barrel2 or
    /// Barrel2b mounts on Barrel1, else Barrel0, else the bare barrel. It returns null for an
    /// unknown location or a missing base object.
    /// </summary>
    private Transform GetAddonPoint(AddonLocations inLocation)
    {
        GameObject h = null;
        if (inLocation == AddonLocations.Barrel0)
            h = addonBarrel;
        else if (inLocation == AddonLocations.Barrel1)
        {
            if (ReturnAddonExists(AddonLocations.Barrel0))
                h = ReturnAddonPointByLocation(AddonLocations.Barrel0);
            else
                h = addonBarrel;
        }
        else if (inLocation == AddonLocations.Barrel2 || inLocation == AddonLocations.Barrel2b)
        {
            if (ReturnAddonExists(AddonLocations.Barrel1))
                h = ReturnAddonPointByLocation(AddonLocations.Barrel1);
            else if (ReturnAddonExists(AddonLocations.Barrel0))
                h = ReturnAddonPointByLocation(AddonLocations.Barrel0);
            else
                h = addonBarrel;
        }
        else if (inLocation == AddonLocations.Butt)
            h = addonStock;
        else if (inLocation == AddonLocations.Mag)
            h = myMagPoint;
        else if (inLocation == AddonLocations.Rail) h = addonRail;
        if (h != null) return h.transform;
        return null;
    }

    public bool AssignAddonLocation(Item_WeaponAddon inAddon, AddonLocations inLocation)
    {
        return AssignAddonLocation(inAddon, inLocation, GetAddonPoint(inLocation));
    }

    /// <summary>
    /// After placing the addon, the barrel pieces further out are mounted again on its attach
    /// point. This keeps the chain attached when a middle piece is replaced.
    /// </summary>
    public bool AssignAddonLocation(Item_WeaponAddon inAddon, AddonLocations inLocation, Transform inAddonPoint)
    {
        SetAddonInPlace(inAddon, inAddonPoint, inLocation);
        if (inLocation == AddonLocations.Barrel0)
        {
            if (ReturnAddonExists(AddonLocations.Barrel1))
                SetAddonInPlace(myAddonsByLocation[AddonLocations.Barrel1], ReturnAddonAttachPoint(inAddon).transform,
                    AddonLocations.Barrel1);
            if (ReturnAddonExists(AddonLocations.Barrel2))
                SetAddonInPlace(myAddonsByLocation[AddonLocations.Barrel2],
                    ReturnAddonAttachPoint(ReturnAddonExists(AddonLocations.Barrel1)
                        ? myAddonsByLocation[AddonLocations.Barrel1]
                        : inAddon).transform, AddonLocations.Barrel2);
            if (ReturnAddonExists(AddonLocations.Barrel2b))
                SetAddonInPlace(myAddonsByLocation[AddonLocations.Barrel2b],
                    ReturnAddonAttachPoint(ReturnAddonExists(AddonLocations.Barrel1)
                        ? myAddonsByLocation[AddonLocations.Barrel1]
                        : inAddon).transform, AddonLocations.Barrel2b);
        }
        else if (inLocation == AddonLocations.Barrel1)
        {
            if (ReturnAddonExists(AddonLocations.Barrel2))
                SetAddonInPlace(myAddonsByLocation[AddonLocations.Barrel2], ReturnAddonAttachPoint(inAddon).transform,
                    AddonLocations.Barrel2);
            if (ReturnAddonExists(AddonLocations.Barrel2b))
                SetAddonInPlace(myAddonsByLocation[AddonLocations.Barrel2b], ReturnAddonAttachPoint(inAddon).transform,
                    AddonLocations.Barrel2b);
        }
        // Only direct children take the weapon's layer.
        foreach (Transform t in inAddon.transform)
        {
            t.gameObject.layer = gameObject.layer;
        }

        return true;
    }

    public void SetAddonInPlace(Item_WeaponAddon inAddon, Transform inTarget, AddonLocations inLocation)
    {
        // A missing addon or target only logs an error. The caller still counts the addon as
        // placed.
        if (!inAddon || !inTarget)
        {
            Debug.LogError("ERROR! Addon location tried to be set to NULL!");
            return;
        }
        // The placeholder point, grip and pointer renderers on the addon are removed.
        if (inAddon.pointAddon) Effects_ObjectVisuals.DestroyRenderer(inAddon.pointAddon);
        if (inAddon.myGripL) Effects_ObjectVisuals.DestroyRenderer(inAddon.myGripL);
        if (inAddon.myGripR) Effects_ObjectVisuals.DestroyRenderer(inAddon.myGripR);
        // Without the advanced animator, a target with any non-unit world scale gives the addon
        // the weapon root as its parent, so it does not inherit the stretched scale; otherwise the
        // target's parent is used.
        var myNewParent = !HaveAdvancedAnimator() && inTarget.transform.lossyScale != Vector3.one
            ? transform
            : inTarget.transform.parent;
        inAddon.transform.SetParent(myNewParent);
        inAddon.transform.localScale = Vector3.one;
        inAddon.transform.position = inTarget.position;
        // Magazines align with the target's forward axis, butt stocks face down its negative up
        // axis, and every other location faces along its up axis.
        inAddon.transform.rotation = inLocation == AddonLocations.Mag
            ? Quaternion.LookRotation(inTarget.forward, inTarget.up)
            : inLocation != AddonLocations.Butt
                ? Quaternion.LookRotation(inTarget.up, -inTarget.forward)
                : Quaternion.LookRotation(-inTarget.up, inTarget.forward);
    }

    public override void Update_Default()
    {
        base.Update_Default();
        if (!HaveAdvancedAnimator())
        {
            // Without the advanced animator, a breach-loading weapon swings its breach 50 degrees
            // about the x axis while reloading, and eases it back at other times at a rate of 10
            // times the frame time.
            if (myData.amBreach)
            {
                if (!AmReloading())
                {
                    // The dot check stops the easing once the rotation matches the rest rotation.
                    if (Quaternion.Dot(myBreachObject.transform.localRotation, myBreachRotation) < 1f)
                        myBreachObject.transform.localRotation = Quaternion.Slerp(
                            myBreachObject.transform.localRotation, myBreachRotation, 10f * Time.deltaTime);
                }
                else
                {
                    myBreachObject.transform.localRotation = Quaternion.Slerp(myBreachObject.transform.localRotation,
                        myBreachRotation * Quaternion.Euler(Vector3.right * 50f), 10f * Time.deltaTime);
                }
            }
            else if (myBreachObject != null && myBreachObject.transform.localPosition != myBreachStart && myAmmo > 0 &&
                     myCooldown <= 1f)
            {
                var myNewLoc = myBreachObject.transform.localPosition - Vector3.up * Time.deltaTime * 5f;
                myBreachObject.transform.localPosition = myNewLoc;
                if (myBreachObject.transform.localPosition.y < myBreachStart.y)
                    myBreachObject.transform.localPosition = myBreachStart;
            }
        }
        // The dry-click flag clears only when cooldown is exactly zero, which lets PlayNoAmmoSound
        // fire again.
        if (triggerClickedNoAmmo && myCooldown == 0f)
            triggerClickedNoAmmo = false;
        readyForWakeupBang = readyForWakeupBang || myCooldown == 0f ||
                             (bool) myOwner && myOwner.myController.IsPulseTime();
        // While baking, warmup drains. A non-automatic weapon fires its single held shot when
        // warmup reaches zero and refills. An automatic weapon keeps baking until the trigger is
        // released, and its shots come from later FireRound calls.
        if (triggerAction_Baking)
        {
            myAutofireWarmup -= Game_Manager.timeScaled;
            if (myAutofireWarmup <= 0f) myAutofireWarmup = 0f;
            if (!myStats.AmAutomatic && myAutofireWarmup <= 0f)
            {
                FireRound(false, rememberHeatseekTarget);
                myAutofireWarmup = myData.haveAutofireWarmup;
                triggerAction_Baking = false;
            }
            else if (myStats.AmAutomatic && !triggerAction_Burst)
            {
                if (!myOwner || !myOwner.myController.StillHoldingTrigger(heldHand))
                {
                    triggerAction_Baking = false;
                    if (myStats.AmAutomatic) SetAdvancedAnimationParameter(AdvancedAnimatorParams.Autofire, false);
                }
            }

            // Animator warmup runs from 0 to 1. For example, with a full warmup of 20 and 5 left,
            // it is 0.75.
            SetAdvancedAnimationParameter(AdvancedAnimatorParams.Warmup,
                1f - myAutofireWarmup / myData.haveAutofireWarmup);
        }

        // Warmup refills only when not baking, so releasing the trigger partway makes the next
        // pull wait longer.
        if (!triggerAction_Baking && myAutofireWarmup < myData.haveAutofireWarmup)
        {
            myAutofireWarmup += Game_Manager.timeScaled;
            if (myAutofireWarmup >= myData.haveAutofireWarmup) myAutofireWarmup = myData.haveAutofireWarmup;
            SetAdvancedAnimationParameter(AdvancedAnimatorParams.Warmup,
                1f - myAutofireWarmup / myData.haveAutofireWarmup);
        }
        if (AmInCooldown()) myCooldown -= Game_Manager.timeScaled;
        // Once cooled down, each burst frame fires the next round, or for a thrown weapon in a
        // character's hand, asks the character to throw again from the stored location. After the
        // shots or ammo run out, the burst resets once more than one interval plus 1 has passed
        // since the last shot.
        if (triggerAction_Burst && myCooldown <= 0f)
        {
            if (autofireShots_Remaining > 0 && myAmmo > 0)
            {
                if (amThrown && myOwner && myOwner.myType_Character)
                    myOwner.myType_Character.ThrowEvent_Burst(this, burst_LastThrowFrom);
                else
                    FireRound(false, rememberHeatseekTarget);
            }
            else if (Game_Manager.timeInSceneScaled - lastFiredFrame > myROF_fromCard + 1f)
            {
                myCooldown = 0f;
                triggerAction_Burst = false;
                autofireShots_Remaining = autofireShots_Max;
                rememberHeatseekTarget = null;
                if (myStats.AmAutomatic) SetAdvancedAnimationParameter(AdvancedAnimatorParams.Autofire, false);
                if (BulletOverride) BulletOverride.Stop();
            }
        }
    }

    public void SetThrowLocForBurst(Combatant_Character.ThrowFrom inLoc)
    {
        burst_LastThrowFrom = inLoc;
    }

    public bool AmInCooldown()
    {
        return myCooldown > 0f;
    }

    /// <summary>
    /// Cuts a burst short to a single shot, but only when at most one burst round has gone and
    /// cooldown is still within 4 of a full interval. SMG, rifle and melee weapons with bursts
    /// below 2 are left alone. For example, with a burst of 3, 2 shots left and cooldown at
    /// interval minus 1, remaining drops to 0.
    /// </summary>
    public void CheckEndAutofire()
    {
        if (autofireShots_Max < 2 &&
            (myStats.WeaponCategory == WeaponCategories.SMG || myStats.WeaponCategory == WeaponCategories.Rifle ||
             myStats.WeaponCategory == WeaponCategories.Melee)) return;
        if (autofireShots_Remaining < autofireShots_Max - 1) return;
        if (myCooldown < myROF_fromCard - 4f) return;
        autofireShots_Remaining = 0;
    }

    protected override void ReSpawn()
    {
        base.ReSpawn();
        ResetAmmo();
    }

    /// <summary>
    /// The Max with 1 keeps a zero magazine size from dividing by zero.
    /// </summary>
    public override float GetAmmoPercentFull()
    {
        return 1f * myAmmo / Mathf.Max(1, myAmmoMax);
    }

    public bool ReturnCooledDown()
    {
        return myCooldown <= 0f;
    }

    /// <summary>
    /// True when a trigger pull cannot fire: empty, jammed or mid-reload.
    /// </summary>
    public bool ReturnGunFail()
    {
        return myAmmo <= 0 || amJammed || AmReloading();
    }

    public bool ReturnCanAim()
    {
        return !AmReloading() && !amThrown;
    }

    public bool returnMeleeFail()
    {
        return false;
    }

    private Vector3 ReturnAccuracyMod_Ownerless()
    {
        return Vector3.zero;
    }

    private float ReturnRecoil_Ownerless()
    {
        return 50f;
    }

    /// <summary>
    /// Owner versions of the FireRound delegates, set in ItemPickup.
    /// </summary>
    private float ReturnRecoil_Owner()
    {
        return myOwner.MyRecoil;
    }

    private Vector3 ReturnOrigin_Ownerless()
    {
        return myTransform.position;
    }

    private Vector3 ReturnOrigin_Owner()
    {
        return myOwner.myTransform.position;
    }

    private void GiveOwnerRecoil_Ownerless(float f)
    {
    }

    /// <summary>
    /// Besides the recoil kick, the owner is told about the trigger pull and the fired round;
    /// thrown weapons pass false as the second argument.
    /// </summary>
    private void GiveOwnerRecoil_Owner(float f)
    {
        myOwner.ApplyRecoil(f, !amThrown);
        myOwner.PulledTrigger(this);
        myOwner.FiredRound(this);
    }

    private Vector3 ReturnOwnerSpeed_Ownerless()
    {
        return Vector3.zero;
    }

    private Vector3 ReturnOwnerSpeed_Owner()
    {
        // Scaled owner velocity, added to the muzzle flash position.
        return myOwner.myRigidbody.velocity * .025f;
    }

    private int ReturnAmmoSpend_Ownerless()
    {
        return 1;
    }

    private int ReturnAmmoSpend_Owner()
    {
        // The owner's buff_InfAmmo value is taken from myAmmo for each shot.
        return myOwner.buff_InfAmmo;
    }

    /// <summary>
    /// Aims along the animator's current pose and adds the owner's accuracy offset.
    /// </summary>
    public void FireRound(bool inAutoHit = false, Target_Object inHeatseek = null)
    {
        FireRound(inAutoHit, inHeatseek, myAnimator.ReturnRot(), myAnimator.ReturnPos(), myAccuracyMod());
    }

    /// <summary>
    /// Points straight at the given target through ReturnShootDir and uses no owner accuracy
    /// offset.
    /// </summary>
    public void FireRound_Sniper(bool inAutoHit, Target_Object inHeatseek, Vector3 inTarget)
    {
        FireRound(inAutoHit, inHeatseek, Quaternion.LookRotation(ReturnShootDir(inTarget, myAnimator.ReturnPos())),
            myAnimator.ReturnPos(), Vector3.zero);
    }

    public void FireRound(bool inAutoHit, Target_Object inHeatseek, Quaternion inFireRotation, Vector3 inSnapToPosition,
        Vector3 ownerAccuracyMod)
    {
        rememberHeatseekTarget = inHeatseek;
        // While warmup is left, a call only starts baking and returns without spending ammo. The
        // shot comes later from Update_Default or a later call.
        if (myAutofireWarmup > 0)
        {
            triggerAction_Baking = true;
            if (myStats.AmAutomatic) SetAdvancedAnimationParameter(AdvancedAnimatorParams.Autofire, true);
            return;
        }

        // Ammo, burst count and cooldown change before any bullet is made. A breach weapon keeps
        // its casings until it reloads.
        SpendAmmo();
        autofireShots_Remaining--;
        AddFrameCooldown();
        lastFiredFrame = Game_Manager.timeInSceneScaled;
        if (!myData.amBreach) DischargeCasing(1);

        var realShot = true;
        // Only a held weapon snaps to the given pose. A loose weapon fires along its current
        // transform.
        if (myOwner)
        {
            myTransform.rotation = inFireRotation;
            myTransform.forward += ownerAccuracyMod;
            myTransform.position = inSnapToPosition;
        }
        // The shaping is computed once per trigger pull and then offset for each pellet index, so
        // multi-shot stats spread pellets around one aim.
        var myShotShaping = myStats.ReturnAccuracyMod();

        if (!noBulletsOnFire)
            for (var i = 0; i < myStats.Shots; i++)
            {
                var myShotAccuracy = myStats.ReturnAccuracyOffset(myTransform.forward, myShotShaping, i);
                // Only pellet 0 carries the real-shot flag; the bool & gives the same result as &&
                // here.
                Bullet_Main.CreateBullet(myStats, myOwner, myDamageSource, myBulletPrefab, myOrigin(), myShotPoint.position,
                    (myShotAccuracy == Vector3.zero) ? myTransform.forward : (myTransform.forward + myShotAccuracy).normalized,
                    myRecoilMod(), myRoom, inAutoHit, inHeatseek, myHeatseekAmount,
                    Bullet_Main.ConvertGunRangeToDistance(myStats), i == 0 & realShot, readyForWakeupBang, PlaySound_Impact);
            }
        else if (BulletOverride)
            BulletOverride.Play();

        MuzzleFlash();
        // Lower recoil stats give a bigger kick. For example, Recoil 60 gives 40^1.2, about 83.7,
        // and Recoil 100 or more gives 0.
        var myModRecoil = Mathf.Pow(Mathf.Max(0, 100f - myStats.Recoil), 1.2f);
        myApplyRecoil(myModRecoil);
        if (myOwner)
        {
            // With 83.7, the weapon shifts back about 0.126 units and, unless held by the snap
            // object, tips up by 83.7^0.8/100, about 0.35, added to forward.
            myTransform.position -= myTransform.forward * (myModRecoil * .0015f);
            if (myAnimator.mySnapObject != myTransform.parent)
                myTransform.forward = myTransform.forward + Vector3.up * Mathf.Pow(myModRecoil, 0.8f) / 100f;
        }
        MoveSlideOnShot();
        var myUseVol = 1f;
        // On the round that empties the magazine, the empty animation plays, non-thrown weapons
        // play the empty-magazine sound, and then the weapon either disappears or the owner is
        // told to reload.
        if (myAmmo == 0)
        {
            PlayAdvancedAnimation(AdvancedAnimatorStates.Empty);
            if (myStats.WeaponCategory != WeaponCategories.Thrown)
                Audio_Manager.PlaySound(myData.MyCard_Ranged().Sound_EmptyMag, myTransform.position, 3f);
            // A weapon marked to be destroyed when empty, held and with nothing in limbo is
            // refilled for infinite-ammo owners, and otherwise respawned or despawned.
            if (destroyOnAmmoEmpty && myAmmoLimbo == 0 && heldHand > -1)
            {
                if (myOwner.infAmmo)
                {
                    ResetAmmo();
                }
                else if (!CheckAndAttemptRespawn())
                {
                    DeSpawn();
                }
            }
            else if (myOwner)
            {
                // An NPC owner gets a one-shot reload order. A player with no ammo anywhere also
                // hears the out-of-ammo cue, and the shot sound plays at half volume.
                Controller_NPC.AttemptAddOneShot(myOwner.myController, AI_OneShots.OS_Reload);
                if (myOwner.amPlayer && !HaveAmmo(myOwner))
                {
                    Audio_Manager.PlaySound("event:/Combat/Guns/Misc/OutOfAmmo", myTransform.position, 3f);
                    myUseVol = 0.5f;
                }
            }
        }
        if (realShot)
            PlaySound_Fire(myUseVol);
        readyForWakeupBang = false;
        // Every fired round arms the burst, so Update_Default continues it until
        // autofireShots_Remaining runs out.
        triggerAction_Burst = true;
        if (myStats.AmAutomatic) SetAdvancedAnimationParameter(AdvancedAnimatorParams.Autofire, true);
    }

    private void PlaySound_Fire()
    {
        PlaySound_Fire(1f);
    }

    /// <summary>
    /// Replaces any shot sound still playing from this weapon and stamps the real time of the shot.
    /// </summary>
    private void PlaySound_Fire(float inVol)
    {
        Audio_Manager.PlaySound_ReplacePrevious(ref sfx_Shot, myData.myShootSoundPath, myTransform.position, inVol);
        myLastFireSoundFrame = Game_Manager.timeInSceneReal;
    }

    public delegate void FirearmSFX(float inVol, Vector3 inPos);
    /// <summary>
    /// Given to each bullet as its impact callback, so all impacts from this weapon share one
    /// replaceable sound instance.
    /// </summary>
    private void PlaySound_Impact(float inVol, Vector3 inPos)
    {
        Audio_Manager.PlaySound_ReplacePrevious(ref sfx_Impact, myStats.AmmoData.myImpactSoundPath, inPos, inVol);
    }

    /// <summary>
    /// Cosmetic shot. It spends a round only if one is left, and makes no bullets, cooldown, recoil
    /// or burst state.
    /// </summary>
    public void FireRound_False() //I am fake. Don't mind me
    {
        if (myAmmo > 0) SpendAmmo();
        if (!myData.amBreach) DischargeCasing(1);
        MuzzleFlash();
        MoveSlideOnShot();
        PlaySound_Fire();
    }

    /// <summary>
    /// Adds to the cooldown instead of setting it, so leftover time carries over. For example, an
    /// interval of 10 with an owner bonus of 1 and cooldown at -0.5 gives 8.5.
    /// </summary>
    public void AddFrameCooldown()
    {
        myCooldown += myROF_fromCard - rof_OwnerBonus;
    }

    /// <summary>
    /// The flash is placed ahead by the owner's speed so it keeps up with a moving shooter. The
    /// WakeupBang is made only inside this branch, so weapons without a flare make none.
    /// </summary>
    private void MuzzleFlash()
    {
        if (myStats.AmmoData.myFlare != null)
        {
            var mySpeedBoost = myOwnerSpeed();
            var myNewFlash = Instantiate(myData.myAmmoData.myFlare, myShotPoint.position + mySpeedBoost,
                Quaternion.LookRotation(transform.forward));
            myNewFlash.transform.parent = myRoom.allDebris;
            myNewFlash.transform.Rotate(Vector3.forward, PriteVan.randNum(1, 360));
            if (myData.myRangedStats_Modded.myLoudness > 0f && readyForWakeupBang)
                WakeupBang.CreateBang(myTransform.position, myTransform.position, myData.myRangedStats_Modded.myLoudness,
                    myOwner, myRoom, .1f, false);
        }
    }

    /// <summary>
    /// When the advanced animator does not take the attack animation, a slide-type breach is pushed
    /// up by 1.1 times the grip-to-discharge depth. Update_Default then lowers it.
    /// </summary>
    private void MoveSlideOnShot()
    {
        if (!PlayAdvancedAnimation(AdvancedAnimatorStates.Attack) && !myData.amBreach && myBreachObject != null)
            myBreachObject.transform.localPosition = myBreachStart +
                                                     Vector3.up * Mathf.Abs(Return_GripPoint().localPosition.z -
                                                                            myDischargePoint.transform
                                                                                .localPosition.z) * 1.1f;
    }

    /// <summary>
    /// Called from animation events. A breach weapon ejects a full magazine's worth of casings, and
    /// the NoCasings trait is not checked here.
    /// </summary>
    public void Event_Casing(float inExpelMult)
    {
        DischargeCasing(myData.amBreach ? myAmmoMax : 1, inExpelMult, false);
    }

    /// <summary>
    /// A positive expel value throws casings straight out with impulse 10. Zero or less, as in
    /// breach reloads, gives a softer push of 5 plus a random vector. Every casing also picks up
    /// the owner's velocity, or the weapon's own when no one holds it.
    /// </summary>
    private void DischargeCasing(int inCount, float inExpel = 1f, bool checkNoCasingTrait = true)
    {
        if (myCasingPrefab == null) return;
        if (checkNoCasingTrait && noCasings) return;
        for (var i = 0; i < inCount; i++)
        {
            var myNewCasing = SpawnCasingAsDebris(myCasingPrefab, myRoom, myDischargePoint.transform.position, myTransform.rotation);
            myNewCasing.myTransform.up = myTransform.forward;
            // Any exception from these pushes is swallowed, so scale and drop sound are still
            // applied.
            try
            {
                if (inExpel > 0f)
                    myNewCasing.myRigidbody.AddForce(myDischargePoint.transform.forward * 10f, ForceMode.Impulse);
                else
                    myNewCasing.myRigidbody.AddForce(myDischargePoint.transform.forward * 5f + PriteVan.randVect(5),
                        ForceMode.Impulse);
                myNewCasing.myRigidbody.AddTorque(PriteVan.randVect(3));
                myNewCasing.myRigidbody.AddForce(myOwner ? myOwner.myRigidbody.velocity : myRigidbody.velocity,
                    ForceMode.Impulse);
            }
            catch
            {
            }
            myNewCasing.myTransform.localScale = Vector3.one * myData.myScale;
            CasingDropSound.CheckForAddCasingDropSound(myNewCasing.gameObject, myRoom, myData.myAmmoData.myCasingSoundPath);
        }
    }
    public static Debris_Main SpawnCasingAsDebris(GameObject inCasing, Room_Main inRoom, Vector3 inPos, Quaternion inRot) {
        var myNewCasing = Instantiate<GameObject>(inCasing, inPos, inRot);
        // An existing Debris_Main on the prefab is reused; otherwise one is added.
        Debris_Main myCasingDebris = myNewCasing.GetComponent<Debris_Main>() ?? myNewCasing.AddComponent<Debris_Main>();
        myCasingDebris.InitDebris(inRoom, Debris_Main.DebrisType.Casing);
        return myCasingDebris;
    }

    /// <summary>
    /// The visible magazine is copied into a physics debris object and the original is hidden until
    /// ReloadContact shows it again. The ammo count is zeroed even when there is no magazine to
    /// drop.
    /// </summary>
    private void DischargeMagazine()
    {
        if (myAddonsByLocation.ContainsKey(AddonLocations.Mag) &&
            !myData.myWeaponTraits.Contains(WeaponTraits.NoMagDrop))
        {
            var myNewMag = myAddonsByLocation[AddonLocations.Mag].gameObject;
            var myNewDropping = Instantiate(myNewMag, myNewMag.transform.position, myNewMag.transform.rotation);
            // The copy has no parent, so the world scale is taken as its local scale.
            myNewDropping.transform.localScale = myNewMag.transform.lossyScale;
            myNewDropping.AddComponent<Rigidbody>().AddTorque(
                new Vector3(PriteVan.randNum(-100, 100) / 10, PriteVan.randNum(-100, 100) / 10,
                    PriteVan.randNum(-100, 100) / 10), ForceMode.Impulse);
            var myDrop = myNewDropping.AddComponent<Debris_Main>().InitDebris(myRoom, Debris_Main.DebrisType.Magazine);
            myDrop.myRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            myDrop.myRigidbody.AddForce(myOwner ? myOwner.myRigidbody.velocity : myRigidbody.velocity,
                ForceMode.Impulse);
            myNewDropping.GetComponent<Collider>().isTrigger = false;
            Effects_ObjectVisuals.ApplyShader(myNewDropping, ReturnMagShader(), true);
            myNewMag.SetActive(false);
        }
        EmptyAmmo();
    }

    /// <summary>
    /// For non-thrown weapons the click sounds once per pull until cooldown clears the flag; thrown
    /// weapons click every time.
    /// </summary>
    public void PlayNoAmmoSound()
    {
        if (triggerClickedNoAmmo && !amThrown) return;
        Audio_Manager.PlaySound(Audio_Manager.ReloadSounds.NoAmmo, myTransform.position, 1f);
        triggerClickedNoAmmo = true;
    }

    protected override void SetRigidbody()
    {
        base.SetRigidbody();
        if (myData.myAddons.Count > 0)
        {
            var rbFixer = gameObject.AddComponent<RigidbodyFixer>();
            rbFixer.Init(myRigidbody);
        }
    }

    public override bool AmGrenadeSlot()
    {
        return myData.amGrenadeSlot;
    }

    public static Shader ReturnMagShader()
    {
        // The shader is looked up once and cached in the static field.
        if (MagDropShader == null) MagDropShader = Shader.Find("Madness/Items - Main");
        return MagDropShader;
    }

    /// <summary>
    /// Non-characters and thrown weapons skip the animation and refill at once. Otherwise this
    /// sends the off hand (1 - heldHand) to the grab point for the current stage, unless that hand
    /// is already reaching for a reload and the caller did not force it.
    /// </summary>
    public void BeginReload(bool ignoreAmRealoding = false)
    {
        if (!myOwner.myType_Character || amThrown)
        {
            ResetAmmo();
            return;
        }

        if (ignoreAmRealoding ||
            !myOwner.myAnimator_Character.AmGrabbingInIK(1 - heldHand) || myOwner.myType_Character.myGrabPurpose != Combatant_Character.GrabList.Reload)
        {
            // Starting from Loaded, the weapon tips down and drops its magazine and, for breach
            // weapons, all casings. A weapon without a magazine point then plans one insert per
            // round. For example, a size of 6 gives 5 MoreMag inserts after the first.
            if (reloadStage == ReloadStages.Loaded)
            {
                myTransform.forward += Vector3.down;
                DischargeMagazine();
                if (myData.amBreach) DischargeCasing(myAmmoMax, 0f);
                PlaySound(Audio_Manager.ReloadSounds.MagDrop);
                loadAmount = !myMagPoint
                    ? myAmmoMax - 1
                    : 0;
                SetReloadStage(ReloadStages.NewMag);
                PlayAdvancedAnimation(AdvancedAnimatorStates.Breach);
            }
            if (reloadStage == ReloadStages.NewMag)
            {
                reloadPhaseSpeed = 1f;
                // The off hand first reaches for the pocket on the weapon hand's side to fetch
                // ammo.
                myOwner.myType_Character.BeginGrabProcess(heldHand == 0
                        ? myOwner.myAnimator_Character.myPocketL
                        : myOwner.myAnimator_Character.myPocketR, Combatant_Character.GrabList.Reload,
                    1 - heldHand);
            }
            else if (reloadStage == ReloadStages.MoreMag)
            {
                reloadPhaseSpeed = 4f;
                myOwner.myType_Character.BeginGrabProcess(
                    myBreachObject ? myBreachObject.transform : myReloadPoint.transform,
                    Combatant_Character.GrabList.Reload,
                    1 - heldHand);
            }
            else if (reloadStage == ReloadStages.Lock)
            {
                reloadPhaseSpeed = 2f;
                myOwner.myType_Character.BeginGrabProcess(myReloadPoint.transform,
                    Combatant_Character.GrabList.Reload, 1 - heldHand);
            }
            // Each new grab begins at step 0 so ReloadContact knows the hand is still travelling.
            reloadStep = 0;
        }
    }

    /// <summary>
    /// Called when the reloading hand reaches its target. In each stage, step 0 sends the hand to
    /// the weapon, and step 1 finishes the stage and calls BeginReload(true) to start the next
    /// grab.
    /// </summary>
    public override void ReloadContact()
    {
        if (reloadStage == ReloadStages.NewMag)
        {
            if (reloadStep == 0)
            {
                myOwner.myType_Character.BeginGrabProcess(myMagPoint ? myMagPoint.transform : myDischargePoint.transform,
                    Combatant_Character.GrabList.Reload, 1 - heldHand);
                PlaySound(Audio_Manager.ReloadSounds.MagGrab);
                reloadStep++;
            }
            else
            {
                // If limbo already holds rounds, no extra magazine is spent. If the stockpile is
                // empty, limbo stays 0 and the reload later loads nothing.
                if (myAmmoLimbo == 0) TakeAmmoFromStockpile();
                if (myAddonsByLocation.ContainsKey(AddonLocations.Mag))
                    myAddonsByLocation[AddonLocations.Mag].gameObject.SetActive(true);
                if (loadAmount > 0)
                {
                    SetReloadStage(ReloadStages.MoreMag);
                    PlaySound(Audio_Manager.ReloadSounds.ShotgunInsert, 0.5f);
                }
                else
                {
                    SetReloadStage(ReloadStages.Lock);
                    PlaySound(Audio_Manager.ReloadSounds.MagInsert);
                }
                BeginReload(true);
            }
        }
        else
        {
            if (reloadStage == ReloadStages.MoreMag)
            {
                if (reloadStep == 0)
                {
                    myOwner.myType_Character.BeginGrabProcess(myDischargePoint.transform,
                        Combatant_Character.GrabList.Reload, 1 - heldHand);
                    reloadStep++;
                }
                else
                {
                    loadAmount--;
                    // Each insert counts down, and the last one moves on to the lock stage.
                    SetReloadStage(loadAmount > 0 ? ReloadStages.MoreMag : ReloadStages.Lock);
                    PlaySound(Audio_Manager.ReloadSounds.ShotgunInsert, 0.5f);
                    BeginReload(true);
                }
            }
            else if (reloadStage == ReloadStages.Lock)
            {
                if (reloadStep == 0)
                {
                    myOwner.myType_Character.BeginGrabProcess(myDischargePoint.transform,
                        Combatant_Character.GrabList.Reload, 1 - heldHand);
                    PlaySound(myMagPoint
                        ? Audio_Manager.ReloadSounds.MagGrab
                        : myStats.WeaponCategory == WeaponCategories.Revolver
                            ? Audio_Manager.ReloadSounds.Lock1_Revolver
                            : Audio_Manager.ReloadSounds.Lock1);
                    reloadStep++;
                }
                else
                {
                    // myAmmo is set to limbo rather than added to it, so rounds left before the
                    // reload are lost. The magazine drop had already zeroed them.
                    LoadAmmo();
                    PlaySound(myMagPoint
                        ? Audio_Manager.ReloadSounds.MagInsert
                        : Audio_Manager.ReloadSounds.Lock2);
                    SetReloadStage(ReloadStages.Loaded);
                    myAnimator.ResetDefaultSpeed();
                    PlayAdvancedAnimation(AdvancedAnimatorStates.Reloaded);
                    myOwner.ReloadComplete(heldHand, myData.myReloadRule);
                }
            }
        }
    }

    /// <summary>
    /// Changing the stage always restarts its two-step contact sequence.
    /// </summary>
    private void SetReloadStage(ReloadStages inStage)
    {
        reloadStage = inStage;
        reloadStep = 0;
    }

    public override bool AmReloading()
    {
        return reloadStage != ReloadStages.Loaded;
    }

    public override bool ReturnCanBeReloaded()
    {
        return myAmmo < myAmmoMax || AmReloading();
    }

    /// <summary>
    /// Thrown weapons refill from the stockpile as soon as they run dry, with no reload animation;
    /// if nothing is left, LoadAmmo leaves the count at 0.
    /// </summary>
    private void SpendAmmo()
    {
        myAmmo -= myAmmoSpend();
        if (amThrown && myAmmo <= 0)
        {
            TakeAmmoFromStockpile();
            LoadAmmo();
        }
        else
        {
            UpdateAmmoUI();
        }
    }

    private enum ReloadStages
    {
        NewMag,
        MoreMag,
        Lock,
        Loaded
    }

    private void EmptyAmmo()
    {
        myAmmo = 0;
        UpdateAmmoUI();
    }

    /// <summary>
    /// Clamps only above, to the magazine size.
    /// </summary>
    public void SetAmmo(int inAmmo)
    {
        myAmmo = Mathf.Min(inAmmo, myAmmoMax);
        UpdateAmmoUI();
    }

    public void LoadAmmo()
    {
        myAmmo = myAmmoLimbo;
        myAmmoLimbo = 0;
        SetReloadStage(ReloadStages.Loaded);
        UpdateAmmoUI();
    }

    public void ResetAmmo()
    {
        myAmmo = myAmmoMax;
        myAmmoLimbo = 0;
        SetReloadStage(ReloadStages.Loaded);
        UpdateAmmoUI();
    }

    public override void GiveMags(float inMags)
    {
        myExtraMags += inMags;
        myResetMagsUI();
    }

    public void SetMags(float inMags)
    {
        myExtraMags = inMags;
        myResetMagsUI();
    }

    /// <summary>
    /// Uses one spare magazine, or the part that is left. For example, with 30 rounds per magazine,
    /// 0.4 magazines gives ceil(12) = 12 rounds and leaves 0; 2.5 gives 30 and leaves 1.5. With no
    /// spares, an infinite-reload weapon or an owner's spare magazine gives a full one.
    /// </summary>
    private void TakeAmmoFromStockpile()
    {
        var myAmmoMagFactor = 0f;
        if (myExtraMags > 0)
        {
            myAmmoMagFactor = myExtraMags >= 1 ? 1 : myExtraMags;
            myExtraMags = Mathf.Max(myExtraMags - 1f, 0);
        }
        else if (myData.myInfiniteReload || myOwner.SpareMag_Spend(this))
        {
            myAmmoMagFactor = 1;
        }
        if (myAmmoMagFactor > 0)
        {
            myAmmoLimbo = Mathf.CeilToInt(myAmmoMax * myAmmoMagFactor);
            myResetMagsUI();
        }
    }

    public override bool AmLoaded()
    {
        return myAmmo > 0;
    }

    public override bool HaveAmmo()
    {
        // True when something can still be loaded, even with an empty chamber; infinite-reload
        // weapons always count.
        return AmLoaded() || myAmmoLimbo > 0 || myExtraMags > 0 || myData.myInfiniteReload;
    }

    public override bool HaveAmmo(Combatant_Base inChar)
    {
        return HaveAmmo() || inChar.SpareMag_Have(this);
    }

    public override bool AmmoFull()
    {
        return myAmmo == myAmmoMax;
    }

    public float WeaponReloadSpeed()
    {
        return myReloadMult * reloadPhaseSpeed;
    }

    /// <summary>
    /// The Reload stat scales speed both ways. For example, 50 gives 1.5, 0 gives 1, and -50 gives
    /// 1/(1+0.5), about 0.67.
    /// </summary>
    private void CalculateReloadSpeed()
    {
        myReloadMult = myStats.Reload / 100f;
        if (myReloadMult >= 0)
            myReloadMult += 1;
        else
            myReloadMult = 1f / (1 + -myReloadMult);
    }

    public override float ReturnRecoilRecovery()
    {
        return myStats.Recovery;
    }

    public override void ItemPickup(Combatant_Base inChar, int inHand, bool amStowed)
    {
        base.ItemPickup(inChar, inHand, amStowed);
        // Heatseek comes from the stat when positive, else from the shuriken skill value of 5,
        // else a default of 50.
        myShurikenHeatseek = amThrown && myData.myWeaponTraits.Contains(WeaponTraits.Shuriken) && Stats_Manager.HaveSkill(inChar, SkillsList.ShurikenArc)
            ? ShurikenHeatseek
            : 0;
        myHeatseekAmount = myStats.Heatseek > 0f ? myStats.Heatseek : myShurikenHeatseek > 0 ? myShurikenHeatseek : 50f;
        myAccuracyMod = inChar.ReturnAccuracyMod;
        myRecoilMod = ReturnRecoil_Owner;
        myOrigin = ReturnOrigin_Owner;
        myApplyRecoil = GiveOwnerRecoil_Owner;
        myOwnerSpeed = ReturnOwnerSpeed_Owner;
        myAmmoSpend = ReturnAmmoSpend_Owner;
        // Automatic weapons always take 1 off each shot's cooldown. Others get a bonus from
        // Bonus_Manager based on the card's interval.
        rof_OwnerBonus = myStats.AmAutomatic
            ? 1f
            : Bonus_Manager.ReturnBonusValue(myOwner, BonusType.RateOfFireNon_Automatics, myROF_fromCard);
    }

    public override void ItemDrop(Room_Main inRoom)
    {
        base.ItemDrop(inRoom);
        // Loose weapons fire from their own position, with no accuracy offset, a fixed recoil of
        // 50, one round per shot and no owner callbacks.
        myAccuracyMod = ReturnAccuracyMod_Ownerless;
        myRecoilMod = ReturnRecoil_Ownerless;
        myOrigin = ReturnOrigin_Ownerless;
        myApplyRecoil = GiveOwnerRecoil_Ownerless;
        myOwnerSpeed = ReturnOwnerSpeed_Ownerless;
        myAmmoSpend = ReturnAmmoSpend_Ownerless;
        rof_OwnerBonus = 0f;
    }

    protected override bool AmConvertToDebrisOnRest()
    {
        // && binds tighter than ||, so apart from the base rule, a weapon becomes debris only when
        // it is unregistered or outside headquarters, unowned, out of ammo and tagged.
        return base.AmConvertToDebrisOnRest() ||
               (!myData.amRegistered || !Headquarters_Manager.currentManager) && (!myOwner && !HaveAmmo()) && myCollider
                   .tag != "Untagged";
    }

    protected override void RoomLists_AddTo(Room_Main inRoom)
    {
        if (!inRoom) return;
        // A weapon goes into the thrown list or the ranged list, never both, and also into the
        // weapon and held lists. RoomLists_RemoveFrom mirrors this.
        if (amThrown)
            inRoom.listThrown.Add(this);
        else
            inRoom.listRanged.Add(this);
        inRoom.listWeapons.Add(this);
        inRoom.listHeld.Add(this);
    }

    protected override void RoomLists_RemoveFrom()
    {
        if (!myRoom) return;
        if (amThrown)
            myRoom.listThrown.Remove(this);
        else
            myRoom.listRanged.Remove(this);
        myRoom.listWeapons.Remove(this);
        myRoom.listHeld.Remove(this);
    }

    public override Vector3 ReturnShootDir(Vector3 aimPoint, Vector3 shootFrom)
    {
        // Gravity ammo gets an arcing direction only while the animator is snapping and outside
        // menus; in every other case the direction is a straight line.
        return AmMenuObject || !myData.myAmmoData.useGravity || !myAnimator.AmSnapping()
            ? aimPoint - shootFrom
            : PriteVan.ReturnGravityArc_Direction(aimPoint, shootFrom, myData.myAmmoData.mySpeed,
                myData.myAmmoData.gravity, 0f);
    }

    public override void SwingMe()
    {
    }

    public bool HaveAmmoRemaining()
    {
        return myAmmo + myAmmoLimbo + myExtraMags > 0;
    }

    /// <summary>
    /// Thrown weapons show their spare stock too. For example, 3 per magazine, 2 loaded and 1.5
    /// spares shows 2 + 4 = 6, capped at 99.
    /// </summary>
    public int MyDisplayedAmmo()
    {
        return amThrown ? Mathf.Min(99, myAmmo + Mathf.FloorToInt(myAmmoMax * myExtraMags)) : myAmmo;
    }

    protected override string ReturnPopupName()
    {
        var myName = base.ReturnPopupName();
        var myShownAmmo = MyDisplayedAmmo();
        // The count is green above a third of the magazine size, using integer division (30 gives
        // 10), and red otherwise. Limbo rounds are added to the shown number.
        myName += " <color=#999999><size=8>x</size>" + (myShownAmmo > myAmmoMax / 3 ? "<color=#99FF99>" : "<color=#FF9999>") +
                   (myShownAmmo + myAmmoLimbo) + "</color></color> ";
        return myName;
    }

    public override Material ReturnDefaultSelectionMaterial(int inColorIndex, Combatant_Base inUser)
    {
        // Material index: 2 is always added, 2 more for a weapon with no ammo, and 6 for a
        // grenade-slot weapon that still has ammo.
        inColorIndex += 2;
        if (!HaveAmmo())
            inColorIndex += 2;
        else if (AmGrenadeSlot()) inColorIndex += 6;
        return base.ReturnDefaultSelectionMaterial(inColorIndex, inUser);
    }

    public override bool Select_AssignNameAndIcons(Combatant_Base inUser)
    {
        if (!base.Select_AssignNameAndIcons(inUser)) return false;
        // Icons are added while i is below the float count, so 2.5 spare magazines show 3 icons,
        // with at most 5 shown.
        if (!amThrown)
            for (var i = 0; i < myExtraMags && i < 5; i++)
                myNamePopup.AddIcon(Popup.Popup_Name.IconTypes.ExtraMag, false);
        return true;
    }
}

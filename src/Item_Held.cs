/////IN THIS SCRIPT
// public Item_Held					1.0		Declares Class: Data pool for weapon

using System;
using System.Collections.Generic;
using UnityEngine;

public class Item_Held : Item_Main
{
    public enum AdvancedAnimatorParams { CoreSkill, RoF, Warmup, Autofire, Hand, Ammo, HaveBarrel1 = 50, HaveButt, HaveRail, HaveMag, HaveBarrel2, HaveBarrel0, HaveBarrel2b }
    public enum AdvancedAnimatorStates { Base, Attack, Empty, Breach, Reloaded, Dropped, Stowed, Thrown, Ammo}

    [NonSerialized, HideInInspector] public Item_Data_Held myData;
    [HideInInspector] public Weapon_Stats myStats;
    [HideInInspector] public Item_AnimController myAnimator;

    [HideInInspector] public int mainHandPriority = 10;
    [HideInInspector] string itemLayer = "Item";

    #region Logic
    [HideInInspector] public int heldHand;
    [HideInInspector] public int myMeleeAmmo;
    [HideInInspector] public int myMeleeAmmoMax;
    [HideInInspector] public bool amMelee;
    [HideInInspector] public bool amThrown;
    [HideInInspector] public Item_Held_Chain amChain;

    [HideInInspector] public bool occupyBothHands;
    [HideInInspector] public bool destroyOnAmmoEmpty;
    [HideInInspector] public bool alwaysOffHand;
    [HideInInspector] public bool alwaysOnBack;
    [HideInInspector] public bool dropMeLast;
    [HideInInspector] public bool leanBackWield;
    [HideInInspector] public bool notAWeapon;
    [HideInInspector] public bool dropOnAttack;
    [HideInInspector] public bool dropOnOwnerRagdoll;
    [HideInInspector] public bool throwOnly;
    [HideInInspector] public bool solidOnFloor;
    bool breakOnCollision;
    [HideInInspector] public bool DontShowAsPickupable;
    #endregion

    [HideInInspector] public Target_Object myThrower;
    Vector3 myPrevVelocity;
    Vector3 myPrevTorque;
    Quaternion myPrevRotation;


    [HideInInspector] public bool amDeadlyThrown;
    protected List<Collider> ignoredColliders = new List<Collider>();
    protected Collider[] myColliders;
    //Throw Stat Logic
    protected bool throwSpin;
    protected bool throwIgnoreTac;
    protected bool throwBluntDeadly;
    protected bool throwPassThrough;
    protected bool throwSideways;
    [HideInInspector] public bool amZeroG;
    [HideInInspector] public bool bouncedSinceThrown = true;

    [HideInInspector] public bool trait_DecayOnFloor;
    [HideInInspector] public bool trait_NoPickUp;

    #region Animation
    [Header("== ADVANCED ANIMATOR ==")]
    [Space(15)]
    public Animator AdvancedAnimator;
    public Bullet_Particle BulletOverride;

    [Space(15)]
    public Transform myOrientPoint1;
    public Transform myOrientPoint2;
    public GameObject myGripR;
    public GameObject myGripL;
    public GameObject myMeleePoint;
    public GameObject myHolster;
    [HideInInspector] public Transform myGrip_Main;
    [HideInInspector] public Transform myGrip_OffHand;

    [HideInInspector] public Effect_TrailManager myTrail;

    public float AdvAnim_StowLengthOverride = -1;
    public Vector3 StowEuler = Vector3.zero;

    [HideInInspector] public bool amRoped;
    [HideInInspector] public bool amReturnThrown;
    [HideInInspector] public Item_Effect_Rope myRope;
    [HideInInspector] public Item_Addon myItemAddon;

    List<int> StoredAdvAnimatorStates = new List<int>();
    Dictionary<AdvancedAnimatorParams, bool> StoredParameters_Bool = new Dictionary<AdvancedAnimatorParams, bool>();
    Dictionary<AdvancedAnimatorParams, float> StoredParameters_Float = new Dictionary<AdvancedAnimatorParams, float>();
    Dictionary<AdvancedAnimatorParams, int> StoredParameters_Int = new Dictionary<AdvancedAnimatorParams, int>();
    static HashSet<AdvancedAnimatorStates> NoReplayStates = new HashSet<AdvancedAnimatorStates>
    {
        AdvancedAnimatorStates.Base,
        AdvancedAnimatorStates.Stowed,
        AdvancedAnimatorStates.Dropped
    };
    #endregion

    #region Weapon Static Objects
    public static Shader WeaponShader;

    #endregion

    #region Getter Functions
    /// <summary>
    /// Retrieves the weapon's first orient point, used to decide the main hand to use it
    /// </summary>
    /// <returns></returns>
    public Transform Return_OrientPoint_1()
    {
        return myOrientPoint1;
    }

    /// <summary>
    /// Retrieves the weapon's second orient point, used to decide the off-hand to use it
    /// </summary>
    /// <returns></returns>
    public Transform Return_OrientPoint_2()
    {
        return myOrientPoint2;
    }

    /// <summary>
    /// Retrieve the weapon's primary grip point
    /// </summary>
    /// <returns></returns>
    public Transform Return_GripPoint()
    {
        return myGrip_Main;
    }

    /// <summary>
    /// Retrieve the weapon's secondary grip point
    /// </summary>
    /// <returns></returns>
    public Transform Return_GripPoint_OffHand()
    {
        return myGrip_OffHand;
    }

    /// <summary>
    /// Retrieves the weapon's end point
    /// </summary>
    /// <returns></returns>
    public Transform Return_MeleePoint()
    {
        return myMeleePoint.transform;
    }
    #endregion

    #region Internal Functions

    protected override void Awake_Default()
    {
        base.Awake_Default();

        myAnimator = gameObject.AddComponent<Item_AnimController>();
        myAnimator.Init(this);
    }

    /// <summary>
    /// Initializes variables
    /// </summary>
    /// <param name="inData">The weapon instance to pull record and settings from</param>
    protected override void PreInit(Item_Data inData)
    {
        //Start base function
        myData = inData as Item_Data_Held;
        base.PreInit(inData);

        //Set Equip Stats
        myStats = new Weapon_Stats(this);

        //Set Values
        name = "Weapon_" + myData.myNameShort;
        tag = "Weapon";

        if (HaveAdvancedAnimator())
            FindAdvancedAnimatorParameters();

        //Reset animation state
        {
            PlayAdvancedAnimation(AdvancedAnimatorStates.Base);
        }

        //Hide Holster
        if (myHolster) myHolster.SetActive(false);

        //Start settings
        amHeld = this;
        ApplyStats_Held();

        trait_DecayOnFloor = myData.myWeaponTraits.Contains(WeaponTraits.DecayOnFloor);
        trait_NoPickUp = myData.myWeaponTraits.Contains(WeaponTraits.CannotPickUp);

        UpdatePoints_Held();
        RemovePointRenderers();

        myAnimator.PostInit(myRigidbody);

        // The max is captured from the ammo that ApplyStats_Held set. Changing stats later does
        // not update it.
        myMeleeAmmoMax = myMeleeAmmo;
    }

    protected override void PostInit()
    {
        base.PostInit();

        myStats.PostInit();
        // The rigidbody mass is the full length plus 5, so a weapon with length 1 has mass 6. This
        // must run after Length_Full is set.
        myRigidbody.mass = myStats.Length_Full + 5;

        ResetAdvancedAnimatorValues_Ammo();
    }

    /// <summary>
    /// Updates functions each frame
    /// </summary>
    public override void Update_Default()
    {
        base.Update_Default();

        if (amDeadlyThrown)
        {
            // A thrown weapon stops being deadly once it is kinematic, has lost its rigidbody, or
            // has slowed below a speed of about 0.45 (a squared value of 0.2). Until then its last
            // velocity is recorded so a pass-through can restore it.
            if (myRigidbody == null || myRigidbody.isKinematic || myRigidbody.velocity.sqrMagnitude < 0.2f)
                DeadlyThrowEnd();

            else StorePrevVelocities();
        }
    }

    /// <summary>
    /// Removes visual children that point to offhand grip, must be called in all Item_Held implements
    /// </summary>
    public virtual void RemovePointRenderers()
    {
        Effects_ObjectVisuals.DestroyRenderers(new GameObject[] { myGripR, myGripL });
    }

    /// <summary>
    /// Start the weapon's ammo reloading sequence, to be used in object prefabs with Acts
    /// </summary>
    public virtual void ReloadContact()
    { }

    /// <summary>
    /// Return if the weapon is currently reloading, to be used in object prefabs with Acts
    /// </summary>
    /// <returns>Returns status of reloading cycle</returns>
    public virtual bool AmReloading()
    {
        return false;
    }

    public virtual bool ReturnCanBeReloaded()
    {
        return false;
    }

    /// <summary>
    /// Subtract a Melee ammo if Melee ammo is 0 or above, otherwise return max ammo value
    /// </summary>
    /// <param name="inAmmo"></param>
    public void SpendMeleeAmmo(int inAmmo)
    {
        //Melee ammo less than 0 is infinite, weapons cannot have 0 melee ammo
        if (myMeleeAmmoMax < 0)
        {
            myMeleeAmmo = 999;
            return;
        }
        myMeleeAmmo -= inAmmo;
        UpdateAmmoUI();
    }

    /// <summary>
    /// Set melee ammo to an exact value, capped at melee ammo max
    /// </summary>
    /// <param name="inAmmo"></param>
    public void SetMeleeAmmo(int inAmmo)
    {
        // With a negative max this clamps the ammo below zero, but CheckBreakOnSurface ignores
        // negative maxes.
        myMeleeAmmo = Mathf.Min(inAmmo, myMeleeAmmoMax);
        UpdateAmmoUI();
    }

    /// <summary>
    /// Applies base data stats when the weapon is instantiated
    /// </summary>
    public void ApplyStats_Held()
    {
        //Melee Weapons use tactical planning
        amMelee = myData.myMeleeStats != null;
        if (amMelee) mainHandPriority = 20;

        alwaysOffHand = Catalog_Weapons.HasTrait(this, WeaponTraits.HoldInOffHand);
        // This assignment sets both alwaysOnBack and dropMeLast.
        alwaysOnBack = dropMeLast = myData.myWeaponTraits.Contains(WeaponTraits.ForceStowOnBack);

        if (myData.myWeaponTraits.Count > 0)
        {
            occupyBothHands = Catalog_Weapons.HasTrait(this, WeaponTraits.ShowInOffHand);
            destroyOnAmmoEmpty = Catalog_Weapons.HasTrait(this, WeaponTraits.RemoveOnEmpty);
            leanBackWield = Catalog_Weapons.HasTrait(this, WeaponTraits.LeanBackHold);
            notAWeapon = Catalog_Weapons.HasTrait(this, WeaponTraits.NotAWeapon);
            dropOnAttack = Catalog_Weapons.HasTrait(this, WeaponTraits.DropOnAttack);
            dropOnOwnerRagdoll = Catalog_Weapons.HasTrait(this, WeaponTraits.DropOnRagdoll);

            myStats.Trait_AmHuge = Catalog_Weapons.HasTrait(this, WeaponTraits.AmHuge);
            myStats.Trait_TooHeftyToWield = Catalog_Weapons.HasTrait(this, WeaponTraits.TooHeftyToWield);
            myStats.Trait_OverheadCarry = Catalog_Weapons.HasTrait(this, WeaponTraits.OverheadCarry);
            myStats.Trait_AutoExecute = Catalog_Weapons.HasTrait(this, WeaponTraits.InstaExecute);
            myStats.Trait_NoImpactBounce = Catalog_Weapons.HasTrait(this, WeaponTraits.NoImpactBounce);
            myStats.Trait_SweepRagdolls = Catalog_Weapons.HasTrait(this, WeaponTraits.SweepRagdolls);

            throwOnly = Catalog_Weapons.HasTrait(this, WeaponTraits.ThrowOnly);
            solidOnFloor = Catalog_Weapons.HasTrait(this, WeaponTraits.SolidOnFloor);
            breakOnCollision = Catalog_Weapons.HasTrait(this, WeaponTraits.BreakOnCollision);
            DontShowAsPickupable = Catalog_Weapons.HasTrait(this, WeaponTraits.DontShowAsPickup);

            // Solid-on-floor items drop onto the Obstacle layer instead of Item.
            if (solidOnFloor) itemLayer = "Obstacle";
            // A priority of -100 overrides the melee value of 20, so off-hand items never win the
            // main hand.
            if (alwaysOffHand) mainHandPriority = -100;
        }
        
        myMeleeAmmo = myStats.MeleeAmmo;
    }

    /// <summary>
    /// Updates positional data when the weapon is instantiated
    /// </summary>
    public void UpdatePoints_Held()
    {
        //Set Primary points
        {
            myGrip_Main = myGripR.transform;
            myGrip_OffHand = myGripL.transform;

            if (!myOrientPoint1) myOrientPoint1 = myGrip_Main;
            if (!myOrientPoint2) myOrientPoint2 = myGrip_OffHand;
        }

        if (myMeleePoint)
        {
            myStats.Length_Melee = Vector3.Distance(Return_MeleePoint().position, Return_GripPoint().position);
            myStats.Length_Full = Vector3.Distance(Return_MeleePoint().position, Return_GripPoint_OffHand().position);
            // The stowed length takes the animator override first, then the addon override, then
            // the full length.
            myStats.Length_Stowed = HaveAdvancedAnimator() && AdvAnim_StowLengthOverride > 0 ? 
                AdvAnim_StowLengthOverride : myItemAddon && myItemAddon.StowedLengthOverride > 0 ? 
                myItemAddon.StowedLengthOverride : myStats.Length_Full;

            // Unarmed reach is widened by half, and the 0.05 margin is added after that. A length
            // of 1 becomes 1.55.
            if (myStats.WeaponCategory == WeaponCategories.Unarmed) myStats.Length_Melee *= 1.5f;
            myStats.Length_Melee += 0.05f; myStats.Length_Full += 0.05f;
        }
        else myStats.Length_Melee = myStats.Length_Full = 0.5f;
    }
    #endregion

    #region Weapon Spawning
    /// <summary>
    /// Create an instance of the stats in the scene at a location and rotation
    /// </summary>
    /// <param name="inWeaponData">The information to apply to the weapon</param>
    /// <param name="inStart">The position to place the weapon</param>
    /// <param name="inRotation">The rotation to set the weapon toward</param>
    /// <returns></returns>
    static Item_Held CreateHeld_Local(Item_Data_Held inWeaponData, Vector3 inStart, Quaternion inRotation, Room_Main inRoom)
    {
        //Pick Card Resources
        StatCard_Item myCard = inWeaponData.myCard;
        if (!myCard)
        {
            myCard = inWeaponData.IsMelee() ? StatCard_Base.ReturnCardByName(inWeaponData.myCardName, inWeaponData.myWeaponCat)
                : StatCard_Base.ReturnCardByName<StatCard_Item>(inWeaponData.myCardName);

            if (!myCard)
            {
                Debug.Log("<color=red> Did not create held item with broken Stat Card Link:</color><color=white>" + inWeaponData.myCardName + "</color> (aka " + inWeaponData.myName + ")");
                // A missing stat card returns null, and the CreateHeld callers return null in
                // turn.
                return null;
            }
        }

        //Instantiate Reference Object
        Item_Held myWeapon = myCard.GenerateRefObj(inStart, inRotation) as Item_Held;

        return myWeapon;
    }

    /// <summary>
    /// Create an instance of the stats in the scene at a location and rotation. Used by the home scene
    /// </summary>
    /// <param name="inWeaponData">The information to apply to the weapon</param>
    /// <param name="inStart">The position to place the weapon</param>
    /// <param name="inRotation">The rotation to set the weapon toward</param>
    /// <returns></returns>
    public static Item_Held CreateHeld(Item_Data_Held inWeaponData, Vector3 inStart, Quaternion inRotation, Room_Main inRoom = null)
    {
        return CreateHeld(inWeaponData, inStart, inRotation, inRoom, false);
    }

    /// <summary>
    /// Create an instance of the stats in the scene at a location and rotation. Used by the menus.
    /// </summary>
    /// <param name="inWeaponData">The information to apply to the weapon</param>
    /// <param name="inStart">The position to place the weapon</param>
    /// <param name="inRotation">The rotation to set the weapon toward</param>
    /// <param name="inAmMenuItem">Whether this item is a menu object</param>
    /// <returns></returns>
    public static Item_Held CreateHeld(Item_Data_Held inWeaponData, Vector3 inStart, Quaternion inRotation, Room_Main inRoom, bool inAmMenuItem)
    {
        //Instantiate Reference Object
        Item_Held myWeapon = CreateHeld_Local(inWeaponData, inStart, inRotation, inRoom);
        if (!myWeapon) return null;

        //Apply data and return
        if (inAmMenuItem) myWeapon.SetAsMenuObject(inWeaponData);
        myWeapon.Init(inWeaponData);

        if (inRoom) myWeapon.ItemDrop(inRoom);

        return myWeapon;
    }

    /// <summary>
    /// Create an instance of the stats in the scene at a location and rotation. Used by the battle scene.
    /// </summary>
    /// <param name="inWeaponData">The information to apply to the weapon</param>
    /// <param name="inStart">The position to place the weapon</param>
    /// <param name="inRotation">The rotation to set the weapon toward</param>
    /// <returns></returns>
    public static Item_Held CreateHeld_Background(Item_Data_Held inWeaponData, Vector3 inStart, Quaternion inRotation, Room_Main inRoom)
    {
        //Instantiate Reference Object
        Item_Held myWeapon = CreateHeld_Local(inWeaponData, inStart, inRotation, inRoom);
        if (!myWeapon) return null;

        //Apply data and return
        myWeapon.SetAsSecondaryObject();
        myWeapon.Init(inWeaponData);

        return myWeapon;
    }

    #endregion

    #region Pickup/Drop

    /// <summary>
    /// Entering room object
    /// </summary>
    public override void EnterRoom(Room_Main inRoom)
    {
        base.EnterRoom(inRoom);
        
        if (myItemAddon)
            myItemAddon.SetRoom(inRoom);
    }

    /// <summary>
    /// Triggers when our owner leaves to an extra areay
    /// </summary>
    public void OwnerGivenToDoor(Vector3 inPos, Transform inParent)
    {
        gameObject.SetActive(false);
        myTransform.position = inPos;
        myTransform.SetParent(inParent);
    }

    /// <summary>
    /// Triggers when our owner enters an extra area
    /// </summary>
    public void OwnerEnabledInDoor(Vector3 inPos)
    {
        myTransform.position = inPos;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Attach weapon item to character
    /// </summary>
    /// <param name="inChar">The target character to attach the weapon to</param>
    public override void ItemPickup(Combatant_Base inChar, int inHand, bool amStowed)
    {
        //Clear from other guy
        if (myOwner && myOwner != inChar) myOwner.ClearItemFromSlot(this);

        //Do base stuff
        base.ItemPickup(inChar, inHand, amStowed);
        myAnimator.enabled = true;
        
        //Various changes
        myTransform.gameObject.layer = LayerMask.NameToLayer("Item");
        myThrower = null;
        
        heldHand = inHand;

        CalculateUserValues(inChar);

        //Equip and set scale
        SetWeaponParentAndScale(myTransform.parent);
        SetStowed(amStowed);

        //Reset Rope
        if (myRope) myRope.EndMe();

        //Disable Tangibility
        SetTangible(false);

        CheckWarchest_TakeFrom();

        SetAdvancedAnimationParameter(AdvancedAnimatorParams.Hand, inHand);
    }

    /// <summary>
    /// Drop weapon from owner onto room and uncollectable
    /// </summary>
    public override void ItemDrop()
    {
        ItemDrop(myRoom);
    }

    /// <summary>
    /// Drop weapon from owner onto specified room and uncollectable
    /// </summary>
    public override void ItemDrop(Room_Main inRoom)
    {
        // The warchest check must run before the base drop, while myOwner is still set.
        CheckWarchest_SendTo();
        
        //Various changes
        base.ItemDrop(inRoom);

        myAnimator.CancelSnap();
        myAnimator.enabled = false;

        myTransform.gameObject.layer = ReturnItemLayer();
        
        //Set to Floor
        SetWeaponParentAndScale(myTransform.parent);

        //Set Stowed
        SetStowed(false);

        SetTangible(true);
    }

    int ReturnItemLayer()
    {
        return LayerMask.NameToLayer(itemLayer);
    }

    /// <summary>
    /// Switches weapon hold setting
    /// </summary>
    public void SetStowed(bool amStowed)
    {
        PlayAdvancedAnimation(amStowed ? AdvancedAnimatorStates.Stowed : AdvancedAnimatorStates.Base);

         //Toggle sheath stowing
        if (myHolster) myHolster.SetActive(amStowed);

        if (myItemAddon)
        {
            //Disable
            if (amStowed || !myOwner)
                myItemAddon.ItemNowUnheld();

            //Activate
            else
                myItemAddon.ItemNowHeld();
        }
    }

    public bool CanTargetForPickup()
    {
        return myData.amRegistered || HaveAmmo();
    }

    public override bool CanBePickedupBy(Combatant_Base inChar)
    {
        return myData.CanEquip(inChar.myData) && base.CanBePickedupBy(inChar);
    }

    public override bool CanBePickedUp()
    {
        return AmMenuObject || base.CanBePickedUp();
    }

    public bool CanBeDropped()
    {
        return !myData.myWeaponTraits.Contains(WeaponTraits.NoUnequip);
    }

    /// <summary>
    /// Attach weapon to room's target and warp lists. Sets weapons to the clickable layer
    /// </summary>
    public override void MakePickupable(Room_Main inRoom)
    {
        // No-pickup items never join the room lists, and MakeUnpickupable mirrors this.
        if (trait_NoPickUp) return;

        RoomLists_AddTo(inRoom);

        base.MakePickupable(inRoom);
    }

    /// <summary>
    /// Remove weapon from room. Sets weapons to the held layer
    /// </summary>
    public override void MakeUnpickupable()
    {
        // The base call runs before the trait check, so the layer still resets for no-pickup
        // items.
        base.MakeUnpickupable();

        if (trait_NoPickUp) return;

        RoomLists_RemoveFrom();
    }

    protected virtual void RoomLists_AddTo(Room_Main inRoom)
    {
        if (!inRoom)
            return;

        if (amMelee)
        {
            inRoom.listWeapons.Add(this);
            inRoom.listMelee.Add(this);
        }
        inRoom.listHeld.Add(this);
    }

    protected virtual void RoomLists_RemoveFrom()
    {
        if (!myRoom)
            return;

        if (amMelee)
        {
            myRoom.listWeapons.Remove(this);
            myRoom.listMelee.Remove(this);
        }
        myRoom.listHeld.Remove(this);
    }

    void CheckWarchest_SendTo()
    {
        if (!AmMenuObject)
        {
            if (myOwner && myData.amRegistered && Game_Manager.currentCareer != null)
            {
                myData.GetDataFromMyWeaponObject();
                Game_Manager.currentCareer.myWarchest.AddItem(myData);
            }
        }
    }

    void CheckWarchest_TakeFrom()
    {
        if (!AmMenuObject)
        {
            if (myData.amRegistered && Game_Manager.currentCareer != null)
            {
                Game_Manager.currentCareer.myWarchest.RemoveItem(myData);
            }
        }
    }

    protected override void SetResting(bool inResting)
    {
        if (inResting) PlayAdvancedAnimation(AdvancedAnimatorStates.Dropped);

        // Conversion happens only on the change into a resting state.
        if (inResting && !amResting && AmConvertToDebrisOnRest()) ConvertToDebris();

        base.SetResting(inResting);
    }

    protected virtual bool AmConvertToDebrisOnRest()
    {
        if (!myOwner)
            if (trait_DecayOnFloor || trait_NoPickUp)
                return myFrame_Born != Game_Manager.timeInSceneScaled;

        return false;
    }

    /// <summary>
    /// Turn an weapon item from an interactable into debris
    /// </summary>
    public void ConvertToDebris()
    {
        ConvertToDebris(!solidOnFloor);
    }

    /// <summary>
    /// Turn an weapon item from an interactable into debris
    /// </summary>
    public void ConvertToDebris(bool decayOnRest)
    {
        // Solid-on-floor items pass decayOnRest false and so never take the break path.
        if (decayOnRest && myData.myWeaponTraits.Contains(WeaponTraits.BreakOnDecay))
        {
            BreakMe();
            return;
        }

        if (AmQuest())
        {
            // A quest item is respawned as a fresh copy before this one is destroyed, and the copy
            // keeps the serial number and respawn info.
            Item_Held quest = CreateHeld(Catalog_Weapons.GenerateWeapon(myData.myCard as StatCard_Weapon), myTransform.position, myTransform.rotation, myRoom, AmMenuObject);
            quest.SetSerialNumber(ReturnSerialNumber());
            quest.QuestObject_Assign(myRespawnInfo);
        }

        QuestObject_Remove();

        //Remove collisions and tag
        myCollider.tag = "Untagged";
        gameObject.layer = LayerMask.NameToLayer("Debris");

        //Remove Mechs
        if (myAnimator) Destroy(myAnimator);
        if (myItemAddon) Destroy(myItemAddon);
        if (myRope) Destroy(myRope);
        if (myReturnThrown) Destroy(myReturnThrown);

        //Add debris script
        var myDebris = gameObject.AddComponent<Debris_Main>().InitDebris(myRoom, Debris_Main.DebrisType.Item, decayOnRest);

        //Remove collectability
        MakeUnpickupable();

        //Disable
        enabled = false;
        // Destroy is deferred until the end of the frame, so the steps below still run on this
        // component.
        Destroy(this);

        //redecorate if needed
        if (myData.amRegistered)
        {
            myData.GetDataFromMyWeaponObject();

            FlashColor(Color.white, 20, 500);
            Instantiate(Resources.Load("Effects/Effect_Despawn_Weapon"), Position, Quaternion.LookRotation(Vector3.up), myRoom.allDebris);

            //Throw off
            myRigidbody.useGravity = false;
            // A registered weapon floats straight up, since X and Z are frozen, while it decays.
            myRigidbody.velocity = Vector3.up * 1.25f;
            myRigidbody.angularVelocity += PriteVan.randVect(1);
            myRigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

            myDebris.DecayMeNow();
        }
    }
    #endregion

    /// <summary>
    /// Set equipped weapon into oblivion if it exists and is removable
    /// </summary>
    public override void DeSpawn()
    {        
        //Tell owner tp remove weapon
        if (myOwner && !myOwner.DropThrowable(false, this)) 
            myOwner.DropHeld(this);
        
        //Remove collectability
        if (myRoom)
            MakeUnpickupable();

        base.DeSpawn();
    }
    protected override void ReSpawn()
    {
        //Tell owner tp remove weapon
        if (myOwner)
            myOwner.DropHeld(this);

        base.ReSpawn();
        MakePickupable(myRoom);
    }

    /// <summary>
    /// Check if the item in question is in the specified hand of the character
    /// </summary>
    /// <param name="inHand">The hand being evaluated</param>
    /// <returns></returns>
    public bool ReturnInHand(int inHand)
    {
        return this == myOwner.ReturnHeld_Item(inHand);
    }

    #region Falling

    /// <summary>
    /// When object falls into the abyss 
    /// </summary>
    public override void FallToDeath(bool removeFromGame)
    {
        //Drop to floor if it's a returning thrown weapon
        if (myReturnThrown)
        {
            ItemDrop();
        }

        //Despawn held weapons
        else if (!CheckAndAttemptRespawn())
        {
            if (removeFromGame) DeSpawn();
            else amUnreachable = true;
        }
    }
    #endregion

    public override bool ReturnAmOffHandHeld() 
    {
        return myStats.WeaponCategory == WeaponCategories.Shield;
    }

    #region Contact and Embedding
    /// <summary>
    /// Break an item for impacting against a surface
    /// </summary>
    /// <param name="inNormal">The direction of the surface</param>
    public bool CheckBreakOnSurface(Vector3 inNormal, int inAmmoCost)
    {
        //Owners that cannot be disarmed don't spend melee ammo
        if (!myOwner || !Stats_Manager.HaveTrait(myOwner, TraitList.NoDisarm))
        {
            //Check for melee ammo
            if (!myData.amRegistered || !Headquarters_Manager.currentManager)
                SpendMeleeAmmo(inAmmoCost);
        }

        //Melee ammo less than 0 is infinite
        if (!amRanged && myMeleeAmmoMax >= 0 && myMeleeAmmo <= 0)
        {
            BreakOnSurface();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Break an item for impacting against a surface
    /// </summary>
    public void BreakOnSurface()
    {
        //Silly audio and slowmo
        if (myOwner && myOwner.amPlayer)
        {
            Audio_Manager.PlaySound("event:/Combat/Melee/Utility/MeleeBreak", 2.5f);
            Game_Manager.SlowMo_SinglePlayerOnly(0.5f, 0.75f, myOwner);
        }

        //Spawn a replacement
        StatCard_Weapon currentCard = myStats.StatCard as StatCard_Weapon;
        if (currentCard.BrokenReplacement)
        {
            if (myOwner)
            {
                if (myOwner.HaveSkill(SkillsList.ImprovWeapon) || !currentCard.BrokenReplacement.Traits.Contains(WeaponTraits.DecayOnFloor))
                    Char_DataAssigner.GiveItemToCharacter(Catalog_Weapons.GenerateHeld(currentCard.BrokenReplacement), myOwner, 0, heldHand);
            }
            else if (!currentCard.BrokenReplacement.Traits.Contains(WeaponTraits.DecayOnFloor))
            {
                CreateHeld(Catalog_Weapons.GenerateHeld(currentCard.BrokenReplacement), myTransform.position, myTransform.rotation, myRoom);
            }
        }

        //Explode
        if (currentCard.BrokenExplosion)
            Bullet_Main.CreateAOE(Position, Vector3.up, currentCard.BrokenExplosion, myRoom, null);

        CheckWarchest_SendTo();

        //Destroy Item
        BreakMe();
    }
    #endregion

    #region Advanced Animations

    public bool HaveAdvancedAnimator()
    {
        return AdvancedAnimator != null;
    }

    public void ConnectAdvancedAnimator(Animator inAnimator, float inStowOverride, ParticleSystem inBulletOverride = null)
    {
        AdvancedAnimator = inAnimator;

        if (AdvancedAnimator) 
            AdvancedAnimator.keepAnimatorControllerStateOnDisable = true;

        AdvAnim_StowLengthOverride = inStowOverride;

        if (inBulletOverride != null)
            BulletOverride = Bullet_Particle.ApplyBulletParticle(inBulletOverride);
        
        if (HaveAdvancedAnimator())
            FindAdvancedAnimatorParameters();
    }
    
    bool ranParamScan = false;
    void FindAdvancedAnimatorParameters()
    {
        // The parameters are scanned once; calling Add twice would throw on duplicate keys.
        if (ranParamScan) return;
        ranParamScan = true;

        foreach (var param in AdvancedAnimator.parameters)
        {
            // Every animator parameter name must match an AdvancedAnimatorParams member, or
            // Enum.Parse throws.
            var paramName = (AdvancedAnimatorParams)Enum.Parse( typeof(AdvancedAnimatorParams), param.name );

            if (param.type == AnimatorControllerParameterType.Bool)
                StoredParameters_Bool.Add(paramName, false);

            if (param.type == AnimatorControllerParameterType.Float)
                StoredParameters_Float.Add(paramName, 0);
            
            if (param.type == AnimatorControllerParameterType.Int)
                StoredParameters_Int.Add(paramName, 0);
        }
    }

    [ContextMenu(" >> Force Rebind (TESTING)")]
    protected void RebindAdvancedAnimator()
    {
        if (!HaveAdvancedAnimator() || AmMenuObject) return;
        
        StoreWeaponAnimatorState();
        AdvancedAnimator.Rebind();
        RestoreWeaponAnimatorParameters();
        RestoreWeaponAnimatorState();
    }

    protected bool PlayAdvancedAnimation(AdvancedAnimatorStates linkedAnimState, float inTime = 0)
    {
        if (!HaveAdvancedAnimator()) return false;

        var ignoreReplay = NoReplayStates.Contains(linkedAnimState);
        for (int i = 0; i < AdvancedAnimator.layerCount; i++)
        {
            // A state is played on every layer that has it, so a layer without it keeps its
            // current state.
            if (AdvancedAnimator.HasState( i, Animator.StringToHash(linkedAnimState.ToString()) ))
            {
                // Base, Stowed and Dropped are not restarted if they are already playing, which
                // avoids a visible snap.
                if (ignoreReplay && AdvancedAnimator.GetCurrentAnimatorStateInfo(i).IsName(linkedAnimState.ToString())) continue;
                AdvancedAnimator.Play(linkedAnimState.ToString(), i, inTime);
            }
        }
        return true;
    }

    protected bool SetAdvancedAnimationParameter(AdvancedAnimatorParams inParam, bool setBool)
    {
        if (!HaveAdvancedAnimator() || !StoredParameters_Bool.ContainsKey(inParam)) return false;

        AdvancedAnimator.SetBool(inParam.ToString(), setBool);
        StoredParameters_Bool[inParam] = setBool;

        return true;
    }

    protected bool SetAdvancedAnimationParameter(AdvancedAnimatorParams inParam, float setFloat)
    {
        if (!HaveAdvancedAnimator() || !StoredParameters_Float.ContainsKey(inParam)) return false;

        AdvancedAnimator.SetFloat(inParam.ToString(), setFloat);
        StoredParameters_Float[inParam] = setFloat;

        return true;
    }

    protected bool SetAdvancedAnimationParameter(AdvancedAnimatorParams inParam, int setInt)
    {
        if (!HaveAdvancedAnimator() || !StoredParameters_Int.ContainsKey(inParam)) return false;

        AdvancedAnimator.SetInteger(inParam.ToString(), setInt);
        StoredParameters_Int[inParam] = setInt;

        return true;
    }
    
    void ResetAdvancedAnimatorValues_Ammo()
    {
        if (!HaveAdvancedAnimator()) return;

        var myAmmo = GetAmmoPercentFull();
        // The Ammo state's normalized time is the fill fraction, so 3 of 4 ammo plays at 0.75.
        PlayAdvancedAnimation(AdvancedAnimatorStates.Ammo, myAmmo);
        SetAdvancedAnimationParameter(AdvancedAnimatorParams.Ammo, myAmmo);
    }

    public void RestoreWeaponAnimatorParameters()
    {
        if (!ranParamScan) return;

        foreach (var param in AdvancedAnimator.parameters)
        {
            var paramName = (AdvancedAnimatorParams)Enum.Parse(typeof(AdvancedAnimatorParams), param.name);

            if (param.type == AnimatorControllerParameterType.Bool)
                AdvancedAnimator.SetBool(param.name, StoredParameters_Bool[paramName]);

            if (param.type == AnimatorControllerParameterType.Float)
                AdvancedAnimator.SetFloat(param.name, StoredParameters_Float[paramName]);

            if (param.type == AnimatorControllerParameterType.Int)
                AdvancedAnimator.SetInteger(param.name, StoredParameters_Int[paramName]);
        }
    }

    public void StoreWeaponAnimatorState()
    {
        // A snapshot already taken is kept until it is restored, so a second store does not
        // overwrite it.
        if (AmMenuObject || StoredAdvAnimatorStates.Count > 0 || gameObject.tag == "Placeholder") return;

        StoredAdvAnimatorStates = new List<int>();
        for (int i = 0; i < AdvancedAnimator.layerCount; i++)
            StoredAdvAnimatorStates.Add(AdvancedAnimator.GetCurrentAnimatorStateInfo(i).shortNameHash);
    }
    
    public void ForceStoreAnimatorState()
    {
        if (HaveAdvancedAnimator())
            RestoreWeaponAnimatorState();
    }

	public void RestoreWeaponAnimatorState()
    {
        if (AmMenuObject || StoredAdvAnimatorStates.Count == 0) return;

        for (int i = 0; i < AdvancedAnimator.layerCount; i++)
            AdvancedAnimator.Play(StoredAdvAnimatorStates[i], i, 1);

        StoredAdvAnimatorStates.Clear();

        // The ammo pose is reapplied after the restore overwrote it.
        PlayAdvancedAnimation(AdvancedAnimatorStates.Ammo, GetAmmoPercentFull());
    }
    
    #endregion


    float statingThrownVelocity_SqrMag;

    public void MakeDeadly()
    {
        amDeadlyThrown = true;
        bouncedSinceThrown = false;
        // The launch speed is stored squared, for comparison in CheckDeadlyThrowEnd.
        statingThrownVelocity_SqrMag = myRigidbody.velocity.sqrMagnitude;
        PlayAdvancedAnimation(AdvancedAnimatorStates.Thrown);
        StorePrevVelocities();
    }

    void StorePrevVelocities()
    {
        myPrevVelocity = myRigidbody.velocity;
        myPrevTorque = myRigidbody.angularVelocity;
        myPrevRotation = myTransform.rotation;
    }

    void CheckDeadlyThrowEnd()
    {
        bouncedSinceThrown = true;
        if (myRigidbody.velocity.sqrMagnitude <  statingThrownVelocity_SqrMag * 0.75f)
            DeadlyThrowEnd();
    }

    void DeadlyThrowEnd()
    {
        // Inactive children are included, so every collider goes back to the item layer.
        foreach (Collider c in GetComponentsInChildren<Collider>(true))
            c.gameObject.layer = ReturnItemLayer();

        if (amChain)
            for (int c = 0; c < amChain.myColliders.Length; c++)
                amChain.myColliders[c].gameObject.layer = ReturnItemLayer();

        bouncedSinceThrown = true;
        amDeadlyThrown = false;
        RefreshAngularVelocity();
        WipeIgnoreCollisions();
        myItemAddon?.ItemNowUnheld();
    }
    PartLogger hitPart;

    /// <summary>
    /// Embeds Weapon into environment
    /// </summary>
    /// <param name="inPlace">Point of Impact</param>
    /// <param name="inDir">Direction of entry</param>
    /// <param name="inMount">What it connects to</param>
    /// <param name="pointToHitLocation">If we should reorientate the weapon</param>
    public bool EmbedInObject(Vector3 inPlace, Vector3 inDir, Transform inMount, bool pointToHitLocation)
    {
        return EmbedInObject(inPlace, inDir, inDir, inMount, pointToHitLocation);
    }
    public bool EmbedInObject(Vector3 inPlace, Vector3 inDir, Vector3 inNormal, Transform inMount, bool pointToHitLocation)
    {
        if (AmQuest() || HasSerialNumber() || myData.myWeaponTraits.Contains(WeaponTraits.NeverEmbed)) return false;

        if (pointToHitLocation)
        {
            // The direction is weighted two parts travel to one part normal. Melee weapons point
            // their up axis along it, while ranged weapons point their forward axis along it.
            if (!amRanged) myTransform.up = (inDir + inDir + inNormal) / 3f;
            else myTransform.forward = (inDir + inDir + inNormal) / 3f;

            // This backs the weapon off the impact point along its own axis by a quarter of its
            // melee length, but never less than 0.75. It then pulls it toward the mount's centre
            // by 75% of the distance, capped at 0.85, so the weapon sits inside the body it hit.
            myTransform.position = inPlace - (!amRanged ? myTransform.up : myTransform.forward) * Mathf.Max(myStats.Length_Melee * 0.25f, 0.75f) +
                (inMount.position - inPlace).normalized * Mathf.Min(Vector3.Distance(inPlace, inMount.transform.position) * 0.75f, 0.85f);
        }
        else
            myTransform.position += inDir * (myStats.Length_Melee * 0.3f);

        ApplyEmbed(inMount);
        return true;
    }

    public void ApplyEmbed(Transform inMount)
    {
        //Set Resting
        SetResting(true);
        // ConvertToDebris untags the collider, so an untagged collider here marks a weapon that
        // has already become debris. Its rigidbody is removed so that it stays fixed to the mount.
        if (myCollider.tag == "Untagged") Destroy(myRigidbody);

        //Remove Collisions
        EnableCollision(false, false);

        //Parent to target
        SetWeaponParentAndScale(inMount);
    }

    #region Visuals
    public void SetWeaponParentAndScale(Transform inParent)
    {
        SetWeaponParentAndScale(inParent, Vector3.one);
    }
    /// <summary>
    /// Sets the weapon's parent transform and compensates for large differences
    /// </summary>
    /// <param name="inParent">What the weapon will be attached to</param>
    /// <param name="inLossyScale">An added scale factor for physics, headstones for example only pretend to be enormous</param>
    public void SetWeaponParentAndScale(Transform inParent, Vector3 inLossyScale)
    {

        // Only absurdly scaled parents get a scale reset. All other parents go through the room.
        if (inParent && Bullet_Main.CheckAbsurdScaledObject(inParent.lossyScale))
        {
            ResetScale(inParent, inLossyScale);
        }
        else
        {
            if (myRoom)
            {
                myRoom.GiveToRoom(this);
                if (inParent && inParent.GetComponent<Rigidbody>()) EnableCollision(true, false);
            }
        }
    }

    public void ResetScale()
    {
        ResetScale(myTransform.parent, Vector3.one);
    }

    public void ResetScale(Transform inParent, Vector3 inLossyScale)
    {
        Vector3 storedPos = myTransform.position;
        // The weapon is unparented first, so the scale is set in world terms before reparenting.
        myTransform.parent = null;
        myTransform.localScale = inLossyScale * myData.myScale;
        myTransform.parent = inParent;
        myTransform.position = storedPos;
    }
    #endregion

    #region ThrowingWeapons

    /// <summary>
    /// Applies values based on weapon traits to determine drag/spin when thrown
    /// </summary>
    void SetDrag()
    {
        // A spinning melee throw may turn up to 200; all other throws are capped at 50.
        myRigidbody.maxAngularVelocity = throwSpin && !amRanged && !myStats.Trait_TooHeftyToWield ? 200 : 50;
        myRigidbody.angularDrag = 0;
        myRigidbody.drag = amZeroG ? 2 : 0;
    }

    //Throw Weapon
    public void ThrowWeapon(Vector3 inStart, Vector3 inDestination, float inDistance, Target_Object inThrower, Transform inHandThrown)
    {
        if (notAWeapon && !myStats.HaveTrait(WeaponTraits.ThrowAllowed))
            return;

        myThrower = inThrower;

        if (amRoped)
            myRope = Item_Effect_Rope.AttachRope(myTransform, Return_GripPoint_OffHand(), inThrower.myAnimator.ReturnHandPoint(heldHand), 0.05f);

        if (amReturnThrown)
            myReturnThrown = Item_Effect_ReturnThrown.SetReturnEffect(this, inThrower, inThrower.myAnimator.ReturnHandPoint(heldHand), 60f);

        SetDrag();
        Vector3 launchDirection = (inDestination - inStart).normalized;
        
        if (!myStats.Trait_TooHeftyToWield)
        {
            if (throwSideways)
                myTransform.rotation = Quaternion.LookRotation(Vector3.Cross(launchDirection, Vector3.up), -launchDirection);
            else
                myTransform.rotation = Quaternion.LookRotation(launchDirection + (amRanged ? Vector3.up : Vector3.down), launchDirection);

            if (!throwSpin) myTransform.forward += PriteVan.randVect(-10, 10) / 10f;
            myTransform.position = inStart + launchDirection;
            if (!throwSideways)
                myTransform.position += Vector3.up * Mathf.Max(0f, -0.9f + myStats.Length_Full * 0.3f);

        }
        else
        {
            // Too-hefty weapons keep their current pose, so they aim from where they already are,
            // not from inStart.
            launchDirection = (inDestination - myTransform.position).normalized;
        }

        Debug.DrawRay(inStart, launchDirection, Color.red, 1);
        Debug.DrawRay(inStart, Vector3.up, Color.red, 1f);

        // This second offset along the launch direction applies in both branches. For wieldable
        // weapons the start point therefore ends up two units along the launch direction.
        myTransform.position += launchDirection;
        // The distance has a floor of 5, which keeps the lob divisor further down at 4 or more.
        inDistance = Mathf.Max(5f, inDistance);

        // Upward speed grows with distance, from -1.25 at the minimum distance of 5 to 10 at a
        // distance of 20.
        float upVel = amZeroG ? 0f : -5f + inDistance * 0.75f;

        myRigidbody.velocity = launchDirection * 45 + Vector3.up * upVel;

        if (amZeroG)
        {
            myRigidbody.useGravity = false;
        }
        else
        {
            if (throwSideways && throwSpin)
                myRigidbody.velocity += Vector3.up * 3.5f;
            else
                myRigidbody.velocity += Vector3.up * (30f + Mathf.Max(3f, myStats.Length_Full * 5f)) / (inDistance * 0.8f);
        }

        myRigidbody.angularVelocity = myStats.Trait_TooHeftyToWield ? 
            (PriteVan.randVect(-50, 50) * 0.1f) : 
            ((throwSpin && !amRanged) ? myTransform.right * (amZeroG ? 90f : 30f) : (PriteVan.randVect(-200, 200) * 0.1f));

        if (myData.myWeaponTraits.Contains(WeaponTraits.SpearThrow))
        {
            myTransform.up = launchDirection;
            myRigidbody.angularVelocity = Vector3.zero;
        }

        // The thrower's own limbs are ignored until DeadlyThrowEnd clears the ignore list.
        IgnoreColliders(myThrower.ReturnHitableParts(), true);

        MakeDeadly();

        //Switch item layer colliders to projectiles and refresh them
        foreach (Collider c in GetComponentsInChildren<Collider>(true))
        {
            if (c.gameObject.layer == LayerMask.NameToLayer("Item"))
                c.gameObject.layer = LayerMask.NameToLayer("Projectile");

            // Colliders are re-enabled after the layer swap so that the layer change takes effect.
            c.enabled = false;
            c.enabled = true;
        }

        myItemAddon?.ItemNowHeld();

        frame_Thrown = Game_Manager.timeInSceneScaled;
    }

    float frame_Thrown;

    /// <summary>
    /// Checks collision, triggers deadly thrown if applicable
    /// </summary>
    /// <param name="inCollision"></param>
    protected override void CollisionEnter(Collision inCollision)
    {
        base.CollisionEnter(inCollision);

        //Failsafe for breaking on surface while breakOnSurface
        if (!myRigidbody || myRigidbody.isKinematic || myRoom == null || AmDespawning)
            return;
        
        //Break on surface if told so
        if (breakOnCollision && !myOwner)
        {
            BreakOnSurface();
            return;
        }

        Collider hitObj = inCollision.collider;
        hitPart = hitObj.gameObject.tag == "CharacterPart" ? hitObj.GetComponent<PartLogger>() : null;

        //Catching a thrown weapon
        if (amDeadlyThrown && hitPart && hitPart.myType_Char && hitPart.myType_Char.myChar.CatchThrown(this) && hitPart.myType_Char.myChar.CanCollectItem(this, 0))
        {
            // The weapon goes into hand 0, unless the catcher already holds something there, in
            // which case it goes into hand 1.
            hitPart.myType_Char.myChar.CollectHeld(this, 0, hitPart.myOwner.AmHoldItem(0) ? 1 : 0);
        }
        //Hitting something with a deadly thrown weapon
        else if (amDeadlyThrown)
        {
            //Despite being enabled earlier, a toss going backward may clip on the player's hand backwards slightly after leaving it
            if (inCollision.collider.tag == "Floor" && !PriteVan.ScaledTimerFrameReached(frame_Thrown, 30))
                return;

            //First = deal damage to man we hit, free 1 target
            if (hitPart)
            {
               //Attacked his ally of the owner, who hasn't swung their weapon yet, or is wearing his piece
                if ((myThrower && (hitPart.myOwner == myThrower || (!myStats.Trait_TooHeftyToWield && !Combat_Manager.AmPlayerAttackingAlly(myThrower.myFaction, hitPart.myOwner) && !Combat_Manager.FactionIsAttackable(myThrower, hitPart.myOwner)))) 
                    || hitPart.myOwner.DecideDodgeThrown(myPrevVelocity))
                {
                    WeaponPassesThroughTarget(hitPart.myOwner);
                    return;
                }
                else
                {
                    //Deadly Object Hit effect
                    DamageType hitEffect = DamageType.Blunt;
                    if (myStats.MeleeDamageType == DamageType.Piercing || myStats.MeleeDamageType == DamageType.Slashing) 
                        hitEffect = myStats.MeleeDamageType;
                    else if (throwBluntDeadly && !bouncedSinceThrown)
                        hitEffect = DamageType.Piercing;

                    //Deadly Object Hit damage
                    float hitDamage = myStats.MeleeDamage * 2;
                    // Operator precedence groups this as (!amRanged && !throwSpin) ||
                    // bouncedSinceThrown, so a bounced throw is always cut to 40% even when
                    // spinning. Both cuts can stack: a blunt, bounced hit of base 10 goes 20 -> 8
                    // -> 3.2.
                    if (!amRanged && !throwSpin || bouncedSinceThrown)
                        hitDamage *= 0.4f;
                    if (hitEffect == DamageType.Blunt)
                        hitDamage *= 0.4f;
                    if (amReturnThrown && myData.myWeaponTraits.Contains(WeaponTraits.AutoEmbed))
                        hitDamage /= 2;

                    int ignoreLayers = 0;
                    if (throwIgnoreTac) ignoreLayers = -1;

                    if (myThrower) hitDamage += myThrower.Bonus_ReturnBonusValue(BonusType.AllDamage, hitDamage);

                    //Determine Damage
                    HitData myHitData = new HitData().SetValues(hitDamage, myStats.MeleePiercing, myStats.MeleeDamageType, DamageSource.Thrown, myRigidbody.velocity.normalized, ignoreLayers, inCollision.contacts[0].point, inCollision.contacts[0].normal, myThrower ? myThrower.myFaction : Factions.None, myThrower, myStats);

                    myHitData.amHeavy = !amReturnThrown;

                    bool wasDamaging = Combat_CharacterHit.HitPart(hitPart, myHitData);
                    bool characterHasDied = Health_Manager.ReturnCharacterDead(hitPart.myOwner);

                    // The ammo cost of 4 per damaging hit is applied here, and if the weapon
                    // breaks it is already gone, so nothing below may touch it.
                    if (wasDamaging && CheckBreakOnSurface(inCollision.contacts[0].normal, 4))
                        return;

                    else if (!wasDamaging || (characterHasDied && throwPassThrough))
                    {
                        //If failed to fully damage target and didn't break on it, continue on and ignore target
                        WeaponPassesThroughTarget(hitPart.myOwner);
                        return;
                    }

                    else
                    {
                        // This averages the travel direction with the contact normal and then
                        // halves the speed. A head-on hit at speed 20 straight into a normal of
                        // -dir comes out near zero, so the weapon drops at the target instead of
                        // bouncing away.
                        myRigidbody.velocity = (myRigidbody.velocity.normalized + inCollision.contacts[0].normal) / 2f * myRigidbody.velocity.magnitude * 0.5f;
                        if (hitPart.myType_Char && wasDamaging && myHitData.myHitResult.HitEffects.Count == 0 && myHitData.myHitResult.myFinalSeverity != Combat_CharacterHit.HitSeverity.Blocked && myHitData.myHitResult.myFinalSeverity != Combat_CharacterHit.HitSeverity.Stopped)
                        {
                            if (characterHasDied || (myData.myWeaponTraits.Contains(WeaponTraits.AutoEmbed) && (!myReturnThrown || !hitPart.myOwner.HaveTrait(TraitList.IgnoreAutoEmbed))) || 
                                (throwSpin && !bouncedSinceThrown && 
                                (hitEffect == DamageType.Piercing || hitEffect == DamageType.Slashing) && 
                                Stats_Manager.HaveTrait(hitPart.myOwner, TraitList.Mushy)))
                            {
                                // The embed is skipped for zero-G, chained and too-hefty throws.
                                // It is also skipped when the blade is longer than three times the
                                // square of the target's scale; at scale 1 that limit is a melee
                                // length of 3.
                                if (!amZeroG && !amChain && !myStats.Trait_TooHeftyToWield && myStats.Length_Melee <= hitPart.myOwner.MyScale * hitPart.myOwner.MyScale * 3)
                                {
                                    if (EmbedInObject(inCollision.contacts[0].point, myPrevVelocity.normalized, inCollision.contacts[0].normal, hitPart.myTransform, true))
                                    {
                                        if (myCollider.tag != "Untagged")
                                            hitPart.myType_Char.myChar.RegisterItemStuckInMe(this);
                                    }

                                    if (myReturnThrown)
                                        myReturnThrown.EmbedInCharacter(hitPart.myType_Char.myChar);
                                }
                            }
                        }

                        DeadlyThrowEnd();
                    }
                }
            }
            else
            {
                TargetLink link = hitObj.gameObject.layer == LayerMask.NameToLayer("Obstacle") ||
                        hitObj.gameObject.layer == LayerMask.NameToLayer("TerrainObstacle") ? hitObj.gameObject.GetComponent<TargetLink>() : null;
                
                if (link)
                {
                    bool wasDamaging = link.Contact(new HitData().SetValues(myStats.MeleeDamage * 2.5f, myStats.MeleePiercing, myStats.MeleeDamageType, DamageSource.Thrown, myRigidbody.velocity.normalized, 0, inCollision.contacts[0].point, inCollision.contacts[0].normal, myThrower.myFaction, myThrower, myStats));

                    if (!wasDamaging)
                    {
                        // A breakable obstacle that took no damage from the hit is ignored, and
                        // the weapon's old velocity is restored so the throw carries on through
                        // it.
                        myRigidbody.velocity = myPrevVelocity;

                        IgnoreColliders(new Collider[] { link.GetComponent<Collider>() }, true);

                        return;
                    }
                }

                //Clang sound effects
                if (!amRanged)
                {
                    if (!bouncedSinceThrown && !link)
                        if (itemClangLayer.Contains(hitObj.gameObject.layer) && hitObj.tag != "NoImpactWall")
                            if (!amChain)
                                if (!myStats.Trait_TooHeftyToWield)
                                    if (myStats.MeleeDamageType == DamageType.Slashing || myStats.MeleeDamageType == DamageType.Piercing || throwBluntDeadly)
                                        if (!inCollision.rigidbody)
                                        {
                                            var tempUp = myTransform.up;
                                            // The weapon embeds in a wall only when it hits nearly
                                            // head-on, with the velocity-normal dot below -0.7,
                                            // and the blade's up axis also faces into the wall.
                                            if (Vector3.Dot(myPrevVelocity.normalized, inCollision.contacts[0].normal) < -0.7f && Vector3.Dot(tempUp, inCollision.contacts[0].normal) < -0.2f)
                                                EmbedInObject(inCollision.contacts[0].point, myPrevVelocity.normalized, hitObj.transform, false);
                                        }
                }

                // The first solid impact marks the throw as bounced. The throw ends once speed
                // drops below 75% of the launch speed; because the check uses squared magnitude,
                // that is about 87% of the linear speed.
                CheckDeadlyThrowEnd();
            }
        }

        //Do contact effects if not done earlier
        if (!hitPart && hitObj.tag != "NoImpactWall")
        {
            // A relative speed above 20 (a squared value of 400) produces a full surface hit
            // effect. Slower contacts only play drop or block sounds, and these are throttled to
            // one every 20 frames.
            if (inCollision.relativeVelocity.sqrMagnitude > 400f)
            {
                myStats.HitSurface(inCollision.contacts[0].point, inCollision.contacts[0].normal + myRigidbody.velocity, myThrower, myRoom, true, myThrower != null, true);
            }
            else if (!myOwner && itemClangLayer.Contains(hitObj.gameObject.layer) && Time.frameCount > lastDropSoundFrame + 20)
            {
                if (inCollision.relativeVelocity.sqrMagnitude < 200f)
                    Weapon_Stats.PlaySound(myStats, WeaponSounds.Drop, Mathf.Min(1f, inCollision.relativeVelocity.sqrMagnitude / 300f));

                else
                    Weapon_Stats.PlaySound(myStats, WeaponSounds.Block, Mathf.Min(1f, inCollision.relativeVelocity.sqrMagnitude / 400f));
                
                lastDropSoundFrame = Time.frameCount;
            }
        }
        //Return effect when during a deadly throw, but not immediately
        if (myReturnThrown)
        {
            myReturnThrown.RecallMe();

            //Restore rotation to spin
            SetDrag();
            // A return-thrown weapon recalls on any contact and gets its spin back about its right
            // axis, using the same rates as ThrowWeapon.
            myRigidbody.angularVelocity = myTransform.right * (amZeroG ? 90f : 30f);
        }
    }

    float lastDropSoundFrame;
    public static HashSet<int> itemClangLayer = new HashSet<int>();
    public static void SetLayerMask()
    {
        itemClangLayer = new HashSet<int>
        {
            LayerMask.NameToLayer("Terrain"),
            LayerMask.NameToLayer("TerrainInvis"),
            LayerMask.NameToLayer("TerrainObstacle"),
            LayerMask.NameToLayer("Obstacle"),
            LayerMask.NameToLayer("Fence"),
        };
    }

    #endregion

    #region Ignore Collision

    /// <summary>
    /// Turns off every collider on the weapon for menu display
    /// </summary>
    public void DisableCollidersForMenu()
    {
        foreach (Collider c in GetComponentsInChildren<Collider>())
            c.enabled = false;
    }

    /// <summary>
    /// Stop a group of limbs and children from interacting with weapon
    /// </summary>
    public void IgnoreColliders(List<PartLogger> inParts, bool ignoreCollision)
    {
        for (int i = 0; i < inParts.Count; i++)
        {
            IgnoreCollider(inParts[i].GetComponent<Collider>(), ignoreCollision);
        }
    }

    public void IgnoreColliders(Collider[] inColliders, bool ignoreCollision)
    {
        for (int i = 0; i < inColliders.Length; i++)
        {
            IgnoreCollider(inColliders[i], ignoreCollision);
        }
    }

    public void IgnoreCollider(Collider inCollider, bool ignoreCollision)
    {
        // The child collider array is cached on first use, so colliders added later are not
        // included.
        myColliders = myColliders ?? myTransform.GetComponentsInChildren<Collider>(true);

        if (ignoreCollision)
            ignoredColliders.Add(inCollider);

        else
            ignoredColliders.Remove(inCollider);

        for (int i = 0; i < myColliders.Length; i++)
        {
            if (myColliders[i] && myColliders[i].enabled && myColliders[i] != inCollider)
            {
                try
                {
                    // The call is wrapped in a try block so that one bad collider pair does not
                    // abort the whole loop.
                    Physics.IgnoreCollision(myColliders[i], inCollider, ignoreCollision);
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Removes applied collision ignoring from previous entity hit
    /// </summary>
    void WipeIgnoreCollisions()
    {
        // Each IgnoreCollider(false) call removes entry 0, so this loop empties the list.
        while (ignoredColliders.Count > 0)
            IgnoreCollider(ignoredColliders[0], false);
    }

    void WeaponPassesThroughTarget(Target_Object inTarget)
    {
        myRigidbody.velocity = myPrevVelocity;
        myRigidbody.angularVelocity = myPrevTorque;
        myTransform.rotation = myPrevRotation;
        IgnoreColliders(inTarget.ReturnHitableParts(), true);
    }
    #endregion

    #region Stat Logic
    /// <summary>
    /// Alters item behaviour based off owner skills
    /// </summary>
    /// <param name="inChar"></param>
    public void CalculateUserValues(Combatant_Base inChar)
    {
        amReturnThrown = Stats_Manager.HaveSkill(inChar, SkillsList.ShurikenArc) && myData.myWeaponTraits.Contains(WeaponTraits.ReturnThrown);
        amRoped = Stats_Manager.HaveSkill(inChar, SkillsList.ShurikenArc) && myData.myWeaponTraits.Contains(WeaponTraits.Roped);
        throwSpin = Stats_Manager.HaveSkill(inChar, SkillsList.PreciseThrow);
        throwIgnoreTac= Stats_Manager.HaveSkill(inChar, SkillsList.DeadlyThrow);
        throwBluntDeadly = Stats_Manager.HaveSkill(inChar, SkillsList.LethalBluntThrow);
        // Pass-through needs Lawnmower, plus either a slashing weapon or the Throwmaster trait.
        throwPassThrough = Stats_Manager.HaveSkill(inChar, SkillsList.Lawnmower) && (myStats.MeleeDamageType == DamageType.Slashing || inChar.HaveSpecialTrait(SkillsList.Throwmaster));
        throwSideways = throwPassThrough || myData.myWeaponTraits.Contains(WeaponTraits.SidewaysThrow);
        // Zero-G requires a sideways, return-thrown weapon that has the zero-gravity trait.
        amZeroG = throwSideways && amReturnThrown && myData.myWeaponTraits.Contains(WeaponTraits.ZeroGravityThrow);

        // The parameter takes one skill in priority order: thrown first, then ranged, then held,
        // then unarmed.
        SetAdvancedAnimationParameter(AdvancedAnimatorParams.CoreSkill, amThrown ? 
            inChar.coreSkill_Acrobatic : amRanged ? inChar.coreSkill_Ranged : amHeld ? inChar.coreSkill_Melee : inChar.coreSkill_Unarmed);
    }

    public void PlaySound(Audio_Manager.ReloadSounds inSound, float inVol = 1f)
    {
        Audio_Manager.PlaySound(inSound, myTransform.position, inVol);
    }

    public static Shader ReturnWeaponShader()
    {
        if(WeaponShader == null){
            WeaponShader = Shader.Find("Madness/Items - Weapon");
        }
        return WeaponShader;
    }

    public bool ReturnAmMeleeOrThrown()
    {
        return !amRanged || amThrown;
    }

    public virtual float ReturnRecoilRecovery()
    {
        return 50;
    }
    #endregion

    #region Public Access
    public override Transform ReturnPickupObject()
    {
        return Return_GripPoint();
    }

    /// <summary>
    /// This function MUST be overriden to add extra username UI icons. Returns false if the UI name should be hidden
    /// </summary>
    public override bool Select_AssignNameAndIcons(Combatant_Base inUser)
    {
        if (base.Select_AssignNameAndIcons(inUser))
        {
            if (occupyBothHands || !inUser.myData.ReturnCanWieldOneHanded(myData))
                if (!AmGrenadeSlot())
                    myNamePopup.AddIcon(Popup.Popup_Name.IconTypes.Twohanded, false);

            if (myStats.WeaponCategory == WeaponCategories.Shield)
                myNamePopup.AddIcon(Popup.Popup_Name.IconTypes.Shield, false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// For inteacting with other objects, what layers should count as a link for this object
    /// </summary>
    public override bool ReturnMatchSelectionLayers(int inLayer)
    {
        return inLayer == ReturnItemLayer();
    }

    /// <summary>
    /// Function called when the user swings the weapon
    /// </summary>
    public virtual void SwingMe()
    {
        PlayAdvancedAnimation(AdvancedAnimatorStates.Attack);
    }

    public virtual Vector3 ReturnShootDir(Vector3 aimPoint, Vector3 shootFrom)
    {
        return aimPoint - shootFrom;
    }

    /// <summary>
    /// Return if the weapon still has ammo loaded into it
    /// </summary>
    /// <returns></returns>
    public virtual bool AmLoaded()
    {
        return true;
    }

    /// <summary>
    /// Returns if weapon has any ammo
    /// </summary>
    /// <returns></returns>
    public virtual bool HaveAmmo()
    {
        return true;
    }

    /// <summary>
    /// Returns weapon has any ammo, either in magazines, or as melee ammo
    /// </summary>
    /// <returns></returns>
    public virtual bool HaveAmmo(Combatant_Base inChar)
    {
        return true;
    }

    /// <summary>
    /// Return if the weapon has max ammo
    /// </summary>
    /// <returns></returns>
    public virtual bool AmmoFull()
    {
        return true;
    }

    /// <summary>
    /// To be called when removed from a pickup to make it a valid menu object
    /// </summary>
    /// <returns></returns>
    public virtual void GiveMags(float inMags)
    { }

    #endregion

    #region UI
    protected delegate void ResetDetailUI_delegate();
    protected ResetDetailUI_delegate myResetAmmoUI = new ResetDetailUI_delegate(UpdateDetailUI_NONE);

    protected delegate void ResetWeaponUI_delegate(Item_Held inWeapon);
    protected ResetWeaponUI_delegate myResetWeaponUI = new ResetWeaponUI_delegate(UpdateWeaponUI_NONE);
    protected ResetDetailUI_delegate myResetMagsUI;

    public void ResetWeaponUI()
    {
        myResetWeaponUI(this);
    }

    //Turn off UI functions
    private static void UpdateWeaponUI_NONE(Item_Held inWeapon) { }
    private static void UpdateDetailUI_NONE() { }

    /// <summary>
    /// Called to attach functions to the warchest UI
    /// </summary>
    public void WeaponBar_ConnectMe(UI_WeaponBar inBar)
    {
        //Update listeners
        myResetWeaponUI = new ResetWeaponUI_delegate(inBar.AttachWeapon);
        myResetAmmoUI = new ResetDetailUI_delegate(inBar.UpdateAmmo);
        myResetMagsUI = new ResetDetailUI_delegate(inBar.UpdateMags);
    }

    public void WeaponBar_DisconnectMe()
    {
        //Clear UI usage
        myResetWeaponUI = new ResetWeaponUI_delegate(UpdateWeaponUI_NONE);
        myResetAmmoUI = new ResetDetailUI_delegate(UpdateDetailUI_NONE);
        myResetMagsUI = new ResetDetailUI_delegate(UpdateDetailUI_NONE);
    }

    /// <summary>
    /// Return UI values for weapon ammunition. Called by the warchest UI
    /// </summary>
    protected void UpdateAmmoUI()
    {
        ResetAdvancedAnimatorValues_Ammo();
        myResetAmmoUI();
    }

    /// <summary>
    /// Return the percent full the weapon's ammo supply is 
    /// </summary>
    public virtual float GetAmmoPercentFull()
    {
        // The max is floored at 1, so a max of 0 does not divide by zero.
        return (float)myMeleeAmmo / (float)Mathf.Max(1, myMeleeAmmoMax);
    }

    public override void SetAsMenuObject(Item_Data inData)
    {
        base.SetAsMenuObject(inData);

        if (myItemAddon != null) myItemAddon.SetMenuAddon();

        myAnimator.SetMoveFunction(myAnimator.MoveMe_Unpauseable, false);
    }
    #endregion
}

/*
 * Wraps a weapon's item data and exposes its melee and ranged stats, sounds and attack points
 * through one interface. The owner can be a held item, a Weapon_Simulated, or bare data. Each
 * constructor runs LinkToData, which resets the melee damage type (this also picks hit sounds) and
 * sets the hand-to-hand ideal range. A LinkToRanged overload then attaches ranged data, marks the
 * stats ranged and switches the ideal range to bullet distance. Delegates such as HaveAmmo,
 * Return_Shoot and FireSniperRound are bound to the owner's methods, so callers can query points
 * and fire without knowing the owner type. PostInit chooses equip, stow, drop, block and swing
 * sounds.
 */
using UnityEngine;

public class Weapon_Stats
{
    /// <summary>
    /// Stays null until a LinkToRanged overload runs; every ranged stat getter below dereferences
    /// it.
    /// </summary>
    Item_Data_RangedWeapon myData_Ranged;
    Item_Data_Held myData;

    Item_Held linkedWeapon;
    Item_Ranged linkedRanged;
    Weapon_Simulated linkedSimulated;
    Transform linkedTransform;

    bool amRanged;
    DamageType meleeDamageType;

    public Target_Object Owner
    {
        // Uses Unity truthiness to prefer the held item's owner and otherwise reads the simulated
        // weapon's owner.
        get { return linkedWeapon ? linkedWeapon.myOwner : linkedSimulated.myOwner; }
    }
    public StatCard_Item StatCard
    {
        get { return myData.myCard; }
    }

    // Item Data
    public Item_Data_Held Data
    {
        get { return myData; }
    }
    public Item_Data_Ammo AmmoData
    {
        get { return myData_Ranged.myAmmoData; }
    }

    public WeaponCategories WeaponCategory
    {
        get { return myData.myWeaponCat; }
    }

    // Linked Weapon
    public Item_Held LinkedHeld
    {
        get { return linkedWeapon; }
        // Each link setter also replaces linkedTransform, so whichever link was set last decides
        // where Transform points.
        set { linkedWeapon = value; linkedTransform = value.myTransform; }
    }

    // Linked Ranged
    public Item_Ranged LinkedRanged
    {
        get { return linkedRanged; }
        set { linkedRanged = value; linkedTransform = value.myTransform; }
    }

    // Linked Simulated
    public Weapon_Simulated LinkedSimulated
    {
        get { return linkedSimulated; }
        set { linkedSimulated = value; linkedTransform = value.transform; }
    }

    public Transform Transform
    {
        get { return linkedTransform; }
    }

    public bool AmRanged
    {
        get { return amRanged; }
    }
    public bool AmUnarmed
    {
        get { return WeaponCategory == WeaponCategories.Unarmed; }
    }
    public bool AmMelee
    {
        get { return WeaponCategory == WeaponCategories.Melee; }
    }
    public bool AmThrown
    {
        get { return WeaponCategory == WeaponCategories.Thrown; }
    }

    public float Accuracy
    {
        // Each ranged getter calls MyUsedStats_Ranged on every access rather than caching the
        // value.
        get { return myData_Ranged.MyUsedStats_Ranged().myAccuracy; }
    }
    public float Recovery
    {
        get { return myData_Ranged.MyUsedStats_Ranged().myRecovery; }
    }
    public float Recoil
    {
        get { return myData_Ranged.MyUsedStats_Ranged().myRecoil; }
    }
    public float Range
    {
        get { return myData_Ranged.MyUsedStats_Ranged().myRange; }
    }
    public float Damage
    {
        get { return myData_Ranged.MyUsedStats_Ranged().myDmg; }
    }
    public float ArmorPiercing
    {
        get { return myData_Ranged.MyUsedStats_Ranged().myArmorPiercing; }
    }
    public float Reload
    {
        get { return myData_Ranged.MyUsedStats_Ranged().myReload; }
    }
    public float RateOfFire
    {
        get { return myData_Ranged.MyUsedStats_Ranged().myROF; }
    }
    public bool AmAutomatic
    {
        get { return myData_Ranged.amAutomatic; }
    }
    public int Shots
    {
        // FireRound spawns this many bullets, and FanSpreadAngle divides by this value minus one.
        get { return myData_Ranged.myAmmoData.myShots; }
    }
    public float ShotSpread
    {
        get { return myData_Ranged.myAmmoData.myShotSpread; }
    }
    public float Heatseek
    {
        get { return myData_Ranged.myAmmoData.myHeatseek; }
    }
    public float Speed
    {
        get { return myData_Ranged.myAmmoData.mySpeed; }
    }
    public DamageType DamageType
    {
        get { return myData_Ranged.myAmmoData.myDamageType; }
    }

    public float Size
    {
        get { return myData.mySize; }
    }
    public float SizeAfterMods
    {
        get { return myData.mySize_Modded; }
    }
    public float Length_Full { get; set; }
    public float Length_Melee { get; set; }
    public float Length_Stowed { get; set; }

    public float MeleeDamage
    {
        get { return myData.MyUsedStats_Melee().myDmg; }
    }
    public float MeleePiercing
    {
        get { return myData.MyUsedStats_Melee().myArmorPiercing; }
    }
    public float MeleeDefense
    {
        get { return myData.MyUsedStats_Melee().myDefense; }
    }
    public int MeleeAmmo
    {
        get { return myData.MyUsedStats_Melee().myAmmoMelee; }
    }
    public float SweepWidth
    {
        get { return myData.mySweepWidth; }
    }
    public DamageType MeleeDamageType
    {
        get { return meleeDamageType; }
        // Setting the damage type immediately reselects the hit and light-hit sounds to match.
        set { meleeDamageType = value; AssignSounds_Hit(); }
    }

    public void ResetMeleeDamageType()
    {
        // Goes through the property setter, so it also runs AssignSounds_Hit, which reads myData
        // and mySize_Modded.
        MeleeDamageType = myData.MyUsedStats_Melee().myDmgType;
    }

    Effect_TrailManager myTrailEffect;
    public Effect_TrailManager TrailEffect
    {
        get { return myTrailEffect; }
        set { myTrailEffect = value; }
    }

    public bool HaveTrait(WeaponTraits inTrait)
    {
        return myData.myWeaponTraits.Contains(inTrait);
    }
    /// <summary>
    /// These trait flags are plain stored values and are not derived from HaveTrait.
    /// </summary>
    public bool Trait_AmHuge { get; set; }
    public bool Trait_TooHeftyToWield { get; set; }
    public bool Trait_OverheadCarry { get; set; }
    public bool Trait_AutoExecute { get; set; }
    public bool Trait_NoImpactBounce { get; set; }
    public bool Trait_SweepRagdolls { get; set; }

    protected float myRealFrame_Created;

    public delegate bool AmCheck();
    /// <summary>
    /// Bound to the owner's HaveAmmo; a later LinkToRanged rebinds it.
    /// </summary>
    public AmCheck HaveAmmo;

    public delegate Transform ReturnPoint();
    public ReturnPoint Return_MeleeGrip;
    public ReturnPoint Return_MeleeEnd;

    public ReturnPoint Return_Shoot;
    public ReturnPoint Return_Casing;

    public delegate void FireRoundAtDelegate(bool inAutoHit, Target_Object inHeatseek, Vector3 inTarget);
    public FireRoundAtDelegate FireSniperRound;

    delegate void SwingEvent();
    /// <summary>
    /// Holds the owner's SwingMe, which SwingMe(bool) invokes after playing the swing sound.
    /// </summary>
    SwingEvent mySwingEvent;

    public Weapon_Stats(Item_Held inHeld)
    {
        LinkedHeld = inHeld;
        // Repeats the assignment the LinkedHeld setter just made.
        linkedTransform = inHeld.myTransform;
        LinkToData(inHeld.myData);
        Return_MeleeGrip = inHeld.Return_GripPoint;
        Return_MeleeEnd = inHeld.Return_MeleePoint;
        HaveAmmo = inHeld.HaveAmmo;
        mySwingEvent = inHeld.SwingMe;
    }
    public Weapon_Stats(Weapon_Simulated inSim)
    {
        LinkedSimulated = inSim;
        linkedTransform = inSim.myTransform;
        LinkToData(inSim.myData);
        Return_MeleeGrip = inSim.Return_MeleeStart;
        Return_MeleeEnd = inSim.Return_MeleeEnd;
        HaveAmmo = inSim.HaveAmmo;
        // Only the simulated path binds FireSniperRound in its constructor; the Item_Ranged
        // overload of LinkToRanged binds it separately.
        FireSniperRound = inSim.FireRoundToward;
        mySwingEvent = inSim.SwingMe;
    }
    public Weapon_Stats(Item_Data_Held inData)
    {
        LinkToData(inData);
    }
    void LinkToData(Item_Data_Held inData)
    {
        // myData must be set before ResetMeleeDamageType, because the sound lookup it triggers
        // reads the size.
        myData = inData;
        ResetMeleeDamageType();
        // The creation time lets PlaySound stay silent for an initial period.
        myRealFrame_Created = Game_Manager.timeInSceneReal;
        // Hand-to-hand is the default until a ranged link replaces it.
        Return_IdealRange = ReturnIdealRange_H2H;
    }

    public void LinkToRanged(Item_Ranged inRanged)
    {
        // Moves Transform to the ranged item's transform and rebinds the points, ammo check and
        // sniper fire to that item.
        LinkedRanged = inRanged;
        LinkToData_Ranged(inRanged.myData);
        Return_Shoot = inRanged.Return_ShootPoint;
        Return_Casing = inRanged.Return_DischargePoint;
        HaveAmmo = inRanged.HaveAmmo;
        FireSniperRound = inRanged.FireRound_Sniper;
    }
    public void LinkToRanged(Weapon_Simulated inSim)
    {
        // The LinkedRanged setter is not used here, so Transform stays on the simulated weapon.
        LinkToData_Ranged(inSim.myDataRanged);
        Return_Shoot = inSim.Return_Shoot;
        Return_Casing = inSim.Return_Casing;
        HaveAmmo = inSim.HaveAmmo;
    }
    public void LinkToRanged(Item_Data_RangedWeapon inData_Ranged)
    {
        LinkToData_Ranged(inData_Ranged);
    }
    void LinkToData_Ranged(Item_Data_RangedWeapon inData_Ranged)
    {
        myData_Ranged = inData_Ranged;
        amRanged = true;
        Return_IdealRange = ReturnIdealRange_Ranged;
    }

    public void PostInit()
    {
        AssignSounds();
    }

    public static Weapon_Stats ConvertStatCardToWeaponStats(StatCard_WeaponStats_Additional inCard)
    {
        // Thrown stat cards go through the thrown generator and all others through the ranged one.
        // Both results are stored as Item_Data_RangedWeapon.
        Item_Data_RangedWeapon _data = inCard.ReturnIsType(typeof(StatCard_Thrown)) ?
            Catalog_Weapons.GenerateWeapon_Thrown(inCard as StatCard_Thrown) : Catalog_Weapons.GenerateWeapon_Ranged(inCard as StatCard_Ranged);

        // Builds data-only stats, so there are no owner, transform or point delegates. They are
        // linked as ranged, and then their sounds are assigned.
        Weapon_Stats _stat = new Weapon_Stats(_data);
        _stat.LinkToRanged(_data);
        _stat.PostInit();
        return _stat;
    }

    public void SwingMe(bool amLight)
    {
        if (amLight)
            PlaySound(this, WeaponSounds.SwingLight, 0.5f);
        else
            PlaySound(this, WeaponSounds.Swing);
        mySwingEvent();
    }

    // Sound
    public static bool PlaySound(Weapon_Stats inStats, WeaponSounds inSound)
    {
        return PlaySound(inStats, inSound, 1);
    }

    public static bool PlaySound(Weapon_Stats inStats, WeaponSounds inSound, float inVol)
    {
        return PlaySound(inStats, inSound, inStats.Transform.position, inVol);
    }
    public static bool PlaySound(Weapon_Stats inStats, WeaponSounds inSound, Vector3 inLocation, float inVol = 1f)
    {
        // Returns false until PriteVan.RealTimerFrameReached reports 30 past the creation time.
        if (!PriteVan.RealTimerFrameReached(inStats.myRealFrame_Created, 30))
        {
            return false;
        }

        string _str = ReturnSound(inStats, inSound);
        Audio_Manager.PlaySound(_str, inLocation, inVol);
        // The path is handed to Audio_Manager even when null; the return value reports only
        // whether it was non-null.
        return _str != null;
    }
    public static string ReturnSound(Weapon_Stats inStats, WeaponSounds inSound)
    {
        switch (inSound)
        {
            case WeaponSounds.Equip:
                return inStats.mySound_Equip;
            case WeaponSounds.Stow:
                return inStats.mySound_Stow;
            case WeaponSounds.Drop:
                return inStats.mySound_Drop;
            case WeaponSounds.Block:
                return inStats.mySound_Block;
            case WeaponSounds.Hit:
                return inStats.mySound_Hit;
            case WeaponSounds.HitLight:
                return inStats.mySound_Hit_Light;
            case WeaponSounds.Swing:
                return inStats.mySound_Swing;
            case WeaponSounds.SwingLight:
                return inStats.mySound_Swing_Light;
        }
        // Sound kinds not listed above give an empty string rather than null.
        return "";
    }

    protected string mySound_Equip, mySound_Stow, mySound_Drop, mySound_Block, mySound_Hit, mySound_Hit_Light, mySound_Swing, mySound_Swing_Light;
    public void AssignSounds()
    {
        if (myData == null)
            return;

        if (AmRanged)
        {
            // Ranged weapons below size 3 get the small-gun draw, stow and fall sounds; all others
            // get the medium/heavy set.
            if (Size < 3)
            {
                mySound_Equip = Audio_Manager.ReturnSound_Draw(Audio_Manager.ItemSounds.Draw_Gun_Small);
                mySound_Stow = Audio_Manager.ReturnSound_Stow(Audio_Manager.ItemSounds.Stow_Gun_Small);
                mySound_Drop = Audio_Manager.ReturnSound_Fall(Audio_Manager.ItemSounds.Fall_Gun_Light);
            }
            else
            {
                mySound_Equip = Audio_Manager.ReturnSound_Draw(Audio_Manager.ItemSounds.Draw_Gun_Med);
                mySound_Stow = Audio_Manager.ReturnSound_Stow(Audio_Manager.ItemSounds.Stow_Gun_Med);
                mySound_Drop = Audio_Manager.ReturnSound_Fall(Audio_Manager.ItemSounds.Fall_Gun_Heavy);
            }
        }
        else if (MeleeDamageType == DamageType.Slashing || MeleeDamageType == DamageType.Piercing)
        {
            // Slashing and piercing melee below size 2 count as knives; larger ones count as
            // blades.
            if (myData.mySize < 2)
            {
                mySound_Equip = Audio_Manager.ReturnSound_Draw(Audio_Manager.ItemSounds.Draw_Knife);
                mySound_Stow = Audio_Manager.ReturnSound_Stow(Audio_Manager.ItemSounds.Stow_Knife);
                mySound_Drop = Audio_Manager.ReturnSound_Fall(Audio_Manager.ItemSounds.Fall_Knife);
            }
            else
            {
                mySound_Equip = Audio_Manager.ReturnSound_Draw(Audio_Manager.ItemSounds.Draw_Blade);
                mySound_Stow = Audio_Manager.ReturnSound_Stow(Audio_Manager.ItemSounds.Stow_Blade);
                mySound_Drop = Audio_Manager.ReturnSound_Fall(Audio_Manager.ItemSounds.Fall_Blade);
            }
        }
        else
        {
            mySound_Equip = Audio_Manager.ReturnSound_Draw(Audio_Manager.ItemSounds.Draw_Blunt);
            mySound_Stow = Audio_Manager.ReturnSound_Stow(Audio_Manager.ItemSounds.Stow_Blunt);
            mySound_Drop = Audio_Manager.ReturnSound_Fall(Audio_Manager.ItemSounds.Fall_Blunt);
        }


        if (WeaponCategory == WeaponCategories.Shield)
        {
            mySound_Block = Audio_Manager.ReturnSound(Audio_Manager.HitSounds.Block_Shield);
        }
        else
        {
            Audio_Manager.HitSounds[] _audiosh = MeleeDamageType == DamageType.Slashing || MeleeDamageType == DamageType.Piercing ? Audio_Manager.block_Slash : Audio_Manager.block_Blunt;
            // The block table index is floor(mySize_Modded) - 1, clamped to the table's range. For
            // example, 3.7 gives index 2, and 0.5 gives -1, which clamps to 0.
            mySound_Block = Audio_Manager.ReturnSound(_audiosh[Mathf.Clamp(Mathf.FloorToInt(myData.mySize_Modded) - 1, 0, _audiosh.Length - 1)]);
        }

        Audio_Manager.HitSounds[] _audios = MeleeDamageType == DamageType.Slashing || MeleeDamageType == DamageType.Piercing ? Audio_Manager.swing_Slash : Audio_Manager.swing_Blunt;
        // The heavy swing index has a floor of 1, and the light one uses size - 2 capped one below
        // the end, so light usually sits one step lighter. For example, with size 2.4 and 5
        // entries, heavy is 1 and light is 0; with size 10, heavy is 4 and light is 3.
        mySound_Swing = Audio_Manager.ReturnSound(_audios[Mathf.Clamp(Mathf.FloorToInt(myData.mySize_Modded) - 1, 1, _audios.Length - 1)]);
        mySound_Swing_Light = Audio_Manager.ReturnSound(_audios[Mathf.Clamp(Mathf.FloorToInt(myData.mySize_Modded) - 2, 0, _audios.Length - 2)]);

        // A sound pack on the weapon card replaces individual sounds, passing the chosen sound as
        // the fallback. Stow is not overridden here.
        if (StatCard && (StatCard as StatCard_Weapon).UsageSounds)
        {
            StatCard_SoundPack _pack = (StatCard as StatCard_Weapon).UsageSounds.OrOverride();
            mySound_Drop = _pack.ReturnSound(WeaponSounds.Drop, mySound_Drop);
            mySound_Swing = _pack.ReturnSound(WeaponSounds.Swing, mySound_Swing);
            mySound_Swing_Light = _pack.ReturnSound(WeaponSounds.SwingLight, mySound_Swing_Light);
            mySound_Equip = _pack.ReturnSound(WeaponSounds.Equip, mySound_Equip);
            mySound_Block = _pack.ReturnSound(WeaponSounds.Block, mySound_Block);
        }
    }

    void AssignSounds_Hit()
    {
        // Unlike swings and blocks, piercing has its own hit table, separate from slashing.
        Audio_Manager.HitSounds[] _audios = MeleeDamageType == DamageType.Slashing ? Audio_Manager.hit_Slash : MeleeDamageType == DamageType.Piercing ? Audio_Manager.hit_Pierce : Audio_Manager.hit_Blunt;
        // Uses the same index clamping as the swing sounds.
        mySound_Hit = Audio_Manager.ReturnSound(_audios[Mathf.Clamp(Mathf.FloorToInt(myData.mySize_Modded) - 1, 1, _audios.Length - 1)]);
        mySound_Hit_Light = Audio_Manager.ReturnSound(_audios[Mathf.Clamp(Mathf.FloorToInt(myData.mySize_Modded) - 2, 0, _audios.Length - 2)]);

        if (StatCard && (StatCard as StatCard_Weapon).UsageSounds)
        {
            StatCard_SoundPack _pack = (StatCard as StatCard_Weapon).UsageSounds.OrOverride();
            mySound_Hit = _pack.ReturnSound(WeaponSounds.Hit, mySound_Hit);
            mySound_Hit_Light = _pack.ReturnSound(WeaponSounds.HitLight, mySound_Hit_Light);
        }
    }

    // Miscellaneous things
    public void HitSurface(Vector3 inPoint, Vector3 inNormal, Target_Object inSource, Room_Main inRoom, bool inPlaySound, bool wakeupBang, bool heavySwing)
    {
        if (inPlaySound)
        {
            Weapon_Stats.PlaySound(this, WeaponSounds.Block);
            if (wakeupBang)
            {
                // The wake-up bang's size is twice the weapon's modded size.
                WakeupBang.CreateBang(inPoint, inPoint, SizeAfterMods*2, inSource, inRoom, 0.3f, false);
            }
        }

        // Casts the stat card to StatCard_Weapon when one is present.
        if (StatCard && (StatCard as StatCard_Weapon).WallHit != null)
        {
            GameObject _deb = GameObject.Instantiate((StatCard as StatCard_Weapon).WallHit, inPoint, Quaternion.LookRotation(inNormal), inRoom.allDebris);
        }
    }

    public float ReturnHitRange(float ownerArmReach)
    {
        // For example, with arm reach 1 and Length_Melee 1.2: 0.25 + 1.25 + 0.96 = 2.46.
        return 0.25f + ownerArmReach * 1.25f + Length_Melee*0.8f;
    }

    public delegate float IdealRange(float ownerArmReach);
    public IdealRange Return_IdealRange;
    float ReturnIdealRange_H2H(float ownerArmReach)
    {
        // Always at least 0.25 + 0.4 × Length_Melee shorter than ReturnHitRange, so the preferred
        // distance stays inside hit range. For example, reach 1 and length 1.2 give 1.73.
        return 0 + ownerArmReach * 1.25f + Length_Melee*0.4f;
    }
    float ReturnIdealRange_Ranged(float ownerArmReach)
    {
        // Ranged weapons prefer the bullet travel distance derived from their range stat.
        return Bullet_Main.ConvertGunRangeToDistance(this);
    }

    public float ReturnAccuracyMod()
    {
        // For example, Accuracy 90 gives (10 × 0.3)^1.25 = 3^1.25 ≈ 3.95, and Accuracy 100 gives
        // 0.
        return Mathf.Pow((100 - Accuracy)*0.3f, 1.25f);
    }
    public Vector3 FanSpreadAngle(Vector3 inForward, float f)
    {
        Vector3 _vect_Left, _vect_Right;
        // The cross product with world up gives a horizontal sideways axis, so the fan spreads
        // left to right only.
        _vect_Left = Vector3.Cross(inForward, Vector3.up);
        _vect_Right = -_vect_Left;
        // Vector3.Lerp clamps t to the range 0 to 1, so the fan edges reach fully sideways at a
        // ShotSpread of 180.
        _vect_Left = Vector3.Lerp(inForward, _vect_Left, ShotSpread / 180);
        _vect_Right = Vector3.Lerp(inForward, _vect_Right, ShotSpread / 180);
        // Spreads pellets evenly from left edge to right edge. For example, with 5 shots, pellet 2
        // uses t = 0.5, the midpoint. FireRound adds the result to the forward direction and
        // renormalizes it.
        return Vector3.Lerp(_vect_Left, _vect_Right, f / (Shots-1));
    }
    public Vector3 ReturnAccuracyOffset(Vector3 inForward, float inaccuracy, int i)
    {
        // A fixed fan takes priority over random scatter whenever the ammo has spread and more
        // than one shot, which also keeps Shots - 1 from being zero.
        if (ShotSpread > 0 && Shots > 1)
        {
            return FanSpreadAngle(inForward, i);
        }
        if (inaccuracy > 0)
            return PriteVan.randVect().normalized * inaccuracy / 1000;
        else
            return Vector3.zero;
    }
}

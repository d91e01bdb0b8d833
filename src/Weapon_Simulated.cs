/*
 * Runs a scene-placed weapon built from a StatCard_Weapon. Init generates its item data, wraps
 * this component in a Weapon_Stats and measures melee length between the two melee points.
 * Init_Ranged then attaches ranged data and turns rate of fire into a per-shot cooldown. Each
 * FireRound call adds that cooldown to myCooldown, which Update drains and later snaps to zero.
 * Firing drops a casing, creates one bullet per shot through Bullet_Main using Weapon_Stats for
 * spread, may launch a flare, and limits the fire sound with a static interval. The firing path
 * reads myDataRanged, which only Init_Ranged assigns.
 */
using UnityEngine;

public class Weapon_Simulated : MonoBehaviour
{
    public StatCard_Weapon Weapon;
    public bool AmBlockable;

    [Header("Melee Point (Start/End), OR Shoot/Discharge Points.")]
    public Transform[] MeleePoints = new Transform[2], RangedPoints = new Transform [2];

    [HideInInspector]
    public static float fireSoundCooldown = 5;

    [HideInInspector]
    public Target_Object myOwner;
    [HideInInspector]
    public Weapon_Stats myStats;
    [HideInInspector]
    public Item_Data_Held myData;
    [HideInInspector]
    public Item_Data_RangedWeapon myDataRanged;
    [HideInInspector]
    public Transform myTransform;
    [HideInInspector]
    public float myCooldown;
    /// <summary>
    /// Stays zero until Init_Ranged sets it from the rate of fire.
    /// </summary>
    float framesPerShot;
    [HideInInspector]
    public float lastFiredFrame, myLastFireSoundFrame;

    /// <summary>
    /// Each handle is passed by ref to Audio_Manager.PlaySound_ReplacePrevious, giving each weapon
    /// one handle for shot sounds and one for impact sounds.
    /// </summary>
    FMOD.Studio.EventInstance sfx_Shot, sfx_Impact;

    public Transform Return_MeleeStart()
    {
        return MeleePoints[0];
    }
    public Transform Return_MeleeEnd()
    {
        return MeleePoints[1];
    }
    public Transform Return_Shoot()
    {
        return RangedPoints[0];
    }
    public Transform Return_Casing()
    {
        return RangedPoints[1];
    }

    public void Init(Target_Object inOwner)
    {
        myOwner = inOwner;
        myTransform = transform;
        myData = Catalog_Weapons.GenerateWeapon(Weapon);
        // The Weapon_Stats constructor reads myTransform and myData from this component, so both
        // must be assigned on the lines above first.
        myStats = new Weapon_Stats(this);
        // Both lengths take the world-space distance between the two melee points, so transform
        // scale counts. For example, points 1.2 apart give 1.2, which Weapon_Stats feeds into its
        // hit and ideal ranges.
        myStats.Length_Full = myStats.Length_Melee = Vector3.Distance(MeleePoints[0].position, MeleePoints[1].position);
    }
    public void Init_Ranged()
    {
        // This returns unless the data's runtime type is Item_Data_RangedWeapon or derives from it,
        // leaving myDataRanged null and framesPerShot at zero.
        if (!typeof(Item_Data_RangedWeapon).IsAssignableFrom(myData.GetType()))
            return;
        // This must be assigned before LinkToRanged(this), because that overload reads
        // myDataRanged.
        myDataRanged = myData as Item_Data_RangedWeapon;
        myStats.LinkToRanged(this);

        // RateOfFire reads the ranged data linked just above, so this line must come after
        // LinkToRanged.
        framesPerShot = Catalog_Weapons.ROFtoFrames(myStats.RateOfFire);
    }

    void Update()
    {
        // The counter drops by scaled time each frame and can overshoot below zero.
        if (myCooldown > 0)
            myCooldown -= Game_Manager.timeScaled;
        // A negative remainder is kept until more than framesPerShot + 1 frames have passed since
        // the last shot. For example, with framesPerShot 6 and a shot at frame 100, the reset
        // happens from frame 108 (108 - 100 = 8 > 7). Before then, the remainder offsets the next
        // shot's added cooldown.
        if (myCooldown < 0 && Time.frameCount - lastFiredFrame > framesPerShot + 1)
            myCooldown = 0;
    }

    public void SwingMe()
    {

    }

    /// <summary>
    /// Always reports ammo; Weapon_Stats binds its HaveAmmo delegate to this method.
    /// </summary>
    public bool HaveAmmo()
    {
        return true;
    }

    public void DischargeCasing()
    {
        // Uses Unity object truthiness, so it returns when the ammo has no casing prefab.
        if (!myDataRanged.myAmmoData.myCasing)
            return;

        Debris_Main _Deb = Item_Ranged.SpawnCasingAsDebris(myDataRanged.myAmmoData.myCasing, myOwner.myRoom, Return_Casing().position, Return_Shoot().rotation);
        // Overrides the muzzle rotation used at spawn so the casing's up axis follows the weapon's
        // forward.
        _Deb.myTransform.up = myTransform.forward;
        // Applies an impulse of 10 along the casing point's forward, a random spin, and the
        // owner's velocity as a force so the casing keeps up with a moving shooter.
        _Deb.myRigidbody.AddForce(Return_Casing().transform.forward * 10, ForceMode.Impulse);
        _Deb.myRigidbody.AddTorque(PriteVan.randVect(3));
        _Deb.myRigidbody.AddForce(myOwner.myRigidbody.velocity);
        _Deb.myTransform.localScale = Vector3.one * myData.myScale;
        CasingDropSound.CheckForAddCasingDropSound(_Deb.gameObject, myOwner.myRoom, myDataRanged.myAmmoData.myCasingSoundPath);
    }

    public void FireRound(bool inAutoHit, Target_Object inHeatseek)
    {
        FireRound(inAutoHit, inHeatseek, Return_Shoot().forward, Return_Shoot().position);
    }
    /// <summary>
    /// Aims from the shoot point toward a world position instead of along the muzzle's forward.
    /// </summary>
    public void FireRoundToward(bool inAutoHit, Target_Object inHeatseek, Vector3 inTarget)
    {
        FireRound(inAutoHit, inHeatseek, (inTarget - Return_Shoot().position).normalized, Return_Shoot().position);
    }
    public void FireRound(bool inAutoHit, Target_Object inHeatseek, Vector3 inForward, Vector3 inPosition)
    {
        // The cooldown is charged before any bullet spawns; Update later drains it.
        myCooldown += framesPerShot;
        lastFiredFrame = Time.frameCount;
        // Allows the sound only once fireSoundCooldown has passed since the last one. For example,
        // with a cooldown of 5 and a last sound at 10, it plays again from 15.
        bool shootAudioTime = myLastFireSoundFrame <= Game_Manager.timeInSceneReal - fireSoundCooldown;
        DischargeCasing();
        // Accuracy scatter is enabled only for multi-shot ammo, so single-shot rounds fly exactly
        // along the given direction.
        FireRound(inAutoHit, inHeatseek, inForward, inPosition, myOwner.MyRecoil, myOwner.myRoom, shootAudioTime, myStats.Shots > 1);

        if (myStats.AmmoData.myFlare != null)
            ShootFlare();
    }

    public void FireRound(bool inAutoHit, Target_Object inHeatseek, Vector3 inForward, Vector3 inPosition, float inRecoil, Room_Main inRoom, bool playFireSound, bool useAccuracy)
    {
        Vector3 _forward;
        float accuracy = 0;
        if (useAccuracy)
        {
            accuracy = myStats.ReturnAccuracyMod();
            // Normalization happens only in this branch; otherwise the caller's direction is
            // passed to the bullet as given.
            inForward.Normalize();
        }
        for (int _F = 0; _F < myStats.Shots; ++_F)
        {
            // Each pellet gets its own offset from its index, either a fan position or a random
            // jitter.
            _forward = myStats.ReturnAccuracyOffset(inForward, accuracy, _F);
            // A zero offset keeps the base direction; otherwise the offset is added and
            // renormalized. A heatseek target with a zero heatseek stat falls back to 50. Only
            // pellet 0 carries the fire-sound flag, and PlaySound_Impact is handed over as the
            // impact callback.
            Bullet_Main.CreateBullet(
                myStats,
                myOwner,
                DamageSource.Ranged,
                myStats.AmmoData.myBullet,
                inPosition,
                inPosition,
                _forward == Vector3.zero ? inForward : (inForward + _forward).normalized,
                inRecoil,
                inRoom,
                inAutoHit,
                inHeatseek,
                inHeatseek && myStats.Heatseek == 0 ? 50 : myStats.Heatseek,
                Bullet_Main.ConvertGunRangeToDistance(myStats),
                _F == 0 & playFireSound,
                false,
                PlaySound_Impact);
        }
        // Plays once per call after all pellets, at full volume.
        if (playFireSound)
            PlaySound_Fire(1);
    }

    public void ShootFlare()
    {
        // Shifts the spawn point by 2.5% of the owner's velocity and parents the flare under the
        // room's debris container.
        ShootFlare(myOwner.myRigidbody.velocity*0.025f, myOwner.myRoom.allDebris);
    }
    public void ShootFlare(Vector3 inPosAlter, Transform inParent)
    {
        if (myStats.AmmoData.myFlare == null)
            return;

        // AmmoData above and myDataRanged.myAmmoData here resolve to the same ammo object, because
        // LinkToRanged stored myDataRanged in myStats.
        GameObject _fire = Instantiate(myDataRanged.myAmmoData.myFlare, Return_Shoot().position+inPosAlter, Quaternion.LookRotation(myTransform.forward));
        _fire.transform.parent = inParent;
        // Adds a random roll of PriteVan.randNum(1, 360) degrees around the flare's forward axis.
        _fire.transform.Rotate(Vector3.forward, PriteVan.randNum(1, 360));
    }

    void PlaySound_Fire(float inVol)
    {
        Audio_Manager.PlaySound_ReplacePrevious(ref sfx_Shot, myDataRanged.myShootSoundPath, myTransform.position, inVol);
        // Records the time that the throttle check in FireRound compares against.
        myLastFireSoundFrame = Game_Manager.timeInSceneReal;
    }

    void PlaySound_Impact(float inVol, Vector3 inPos)
    {
        // Called back by bullets with their own hit position and volume.
        Audio_Manager.PlaySound_ReplacePrevious(ref sfx_Impact, myStats.AmmoData.myImpactSoundPath, inPos, inVol);
    }
}

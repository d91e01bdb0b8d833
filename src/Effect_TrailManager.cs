using UnityEngine;

public class Effect_TrailManager : MonoBehaviour 
{
    /// <summary>
    /// A null material changes nothing. Otherwise the weapon's existing manager and trail are
    /// reused, with owner and condemned state reset, so repeat calls never stack components.
    /// </summary>
    public static void CreateNewTrail(Target_Object inOwner, Weapon_Stats inWeapon, Material inTrailMaterial)
    {
        if (inTrailMaterial == null)
            return;

        if (!inWeapon.TrailEffect)
            inWeapon.TrailEffect = inWeapon.Transform.gameObject.AddComponent<Effect_TrailManager>();

        inWeapon.TrailEffect.linkedOwner = inOwner;
        inWeapon.TrailEffect.amCondemned = false;

        if (!inWeapon.TrailEffect.myTrail)
            inWeapon.TrailEffect.myTrail = inWeapon.Transform.gameObject.AddComponent<XftWeapon.XWeaponTrail>();

        inWeapon.TrailEffect.myTrail.myManager = inWeapon.TrailEffect;
        inWeapon.TrailEffect.myTrail.PointStart = inWeapon.Return_MeleeGrip();
        inWeapon.TrailEffect.myTrail.PointEnd = inWeapon.Return_MeleeEnd();

        inWeapon.TrailEffect.myTrail.MyMaterial = inTrailMaterial;
        inWeapon.TrailEffect.myTrail.Granularity = 120;
        inWeapon.TrailEffect.myTrail.Fps = 100;
        inWeapon.TrailEffect.myTrail.MaxFrame = 8;
        inWeapon.TrailEffect.myTrail.Activate();
    }

    Target_Object linkedOwner;
    XftWeapon.XWeaponTrail myTrail;

    public bool amCondemned = false;

    Vector3 lastPosition;

	/// <summary>
	/// Paused frames skip everything, owner checks included.
	/// </summary>
	void LateUpdate () 
    {
        if (Game_Manager.ReturnPaused())
            return;

         // Release the hounds! No more attacking for us!
        if (amCondemned)
        {
            // While condemned, if the blade tip moved less than 0.3 times timeScaled since last
            // frame, the fade shortens to 0.5/6, about 0.083.
            if (lastPosition != transform.position && PriteVan.CheckInRange(myTrail.PointEnd.position, lastPosition, 0.3f*Game_Manager.timeScaled))
            {
                myTrail.StopSmoothly(0.5f/6);
            }
            lastPosition = myTrail.PointEnd.position;
        }

        // Owner gone: the trail and this manager are destroyed.
        if (!linkedOwner)
        {
            DestroyMe();
            return;
        }

        // Abandon the hunt!
        if (!amCondemned && !linkedOwner.inMeleeSwing)
        {
            // Go into a hold if we're SWINGIN ABOUT
            if (linkedOwner.myState == StateList.Melee)
                CondemnTrail();
            else
                ObsoleteTrail();
        }
    }

    /// <summary>
    /// This trail only needs another second or so, nobody WAITS ANY LONGER
    /// </summary>
    public static bool ObsoleteTrail(Weapon_Stats inWeapon)
    {
        // Returns false and does nothing when the weapon has no trail.
        if (!inWeapon.TrailEffect)
            return false;

        inWeapon.TrailEffect.ObsoleteTrail();
        return true;
    }

    /// <summary>
    /// The end is upon this jizzenmonger! This victim doesn't scream, nobody's ever 
    /// gonna hear them anyways! THE BLOODLETTING BEGINS!
    /// </summary>
    public static void CondemnTrail(Weapon_Stats inWeapon)
    {
        if (!inWeapon.TrailEffect)
            return;
        inWeapon.TrailEffect.CondemnTrail();
    }

    /// <summary>
    /// THE VIOLENCE IS OVER AND EVERYBODY DIES
    /// </summary>
    public static void EndTrail(Weapon_Stats inWeapon)
    {
        if (!inWeapon.TrailEffect)
            return;
        inWeapon.TrailEffect.DestroyMe();
    }

    public void ObsoleteTrail()
    {
        // Seeding lastPosition from the blade tip gives the next condemned frame a real
        // comparison. The fade is 2/6, about 0.33.
        amCondemned = true;
        lastPosition = myTrail.PointEnd.position;
        myTrail.StopSmoothly(2f/6);
    }

    /// <summary>
    /// If our trail isn't condemned, make it so
    /// </summary>
    public void CondemnTrail()
    {
        // Uses ObsoleteTrail for the flag and lastPosition, then calls StopSmoothly again with 1/8
        // instead of 2/6.
        ObsoleteTrail();
        myTrail.StopSmoothly(1f/8);
    }

    public void DestroyMe()
    {
        // Disabling stops the trail this frame, since Destroy only takes effect at frame end.
        // Afterwards the weapon's TrailEffect reads as missing.
        myTrail.enabled = false;
        Destroy(myTrail);
        Destroy(this);
    }
}

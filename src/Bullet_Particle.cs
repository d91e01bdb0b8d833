/*
 * Turns particle collisions from a ranged weapon's particle system into damage hits.
 * ApplyBulletParticle attaches the component at runtime and stops the system, and Play and Stop
 * then drive emission. Start reads the modded stats and ammo from the parent Item_Ranged and
 * builds one template HitData. Each collision clones that template and adds the hit direction,
 * normal, location and attacker. It then routes the hit by collider tag to
 * Combat_CharacterHit.HitPart, spawning an explosion when the ammo has one and a DoT when the hit
 * lands.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bullet_Particle : MonoBehaviour
{

    public ParticleSystem myPS;

    private Item_Ranged myRanged;

    private HitData myHitData;
    private Item_Data_Ammo myAmmo;

    private bool amModGun;

    static public Bullet_Particle ApplyBulletParticle(ParticleSystem inPS)
    {
        Bullet_Particle temp = inPS.gameObject.AddComponent<Bullet_Particle>();
        temp.myPS = inPS;

        // Marks this as added at runtime; Awake already ran inside AddComponent, so the system
        // is stopped here straight away instead of letting it autoplay.
        temp.amModGun = true;
        temp.myPS.Stop(true);

        ParticleSystem.MainModule tempMain = temp.myPS.main;
        // Only a system that already has a stop action is switched to Disable, and one set to None
        // keeps None; MainModule is a struct view that writes through to the system, so assigning
        // via the copy takes effect.
        if(tempMain.stopAction != ParticleSystemStopAction.None)
        {
            ParticleSystem.MainModule tempMain2 = temp.myPS.main;
            tempMain2.stopAction = ParticleSystemStopAction.Disable;
        }
        return temp;
    }

    private void Awake()
    {
        if (amModGun)
        {
            myPS.Stop(true);
        }
    }

    public void Play()
    {
        // Play and Stop do nothing when no system is assigned.
        if(myPS == null)
        {
            return;
        }
        // The GameObject is activated first because the Disable stop action deactivates it when
        // the system finishes, and an inactive system would not emit.
        myPS.gameObject.SetActive(true);
        myPS.Play(true);

    }

    public void Stop()
    {
        if (myPS == null)
        {
            return;
        }
        myPS.Stop(true);
    }



    // Start is called before the first frame update
    void Start()
    {
        // Start needs an Item_Ranged on this object or a parent with its data set; the template
        // built below leaves direction, location and normal at zero, range mod at -1, faction None
        // and source null, and GenerateData fills the per-hit fields later.
        myRanged = GetComponentInParent<Item_Ranged>();

        Ranged_Stats tempStats = myRanged.myData.myRangedStats_Modded;

        myAmmo = myRanged.myData.myAmmoData;

        myHitData = new HitData().SetValues(tempStats.myDmg, tempStats.myArmorPiercing,myAmmo.myDamageType, DamageSource.Ranged, Vector3.zero, -1, Vector3.zero, Vector3.zero, Factions.None, null, myRanged.myStats);
         
    }



    /// <summary>
    /// A reused buffer that GetCollisionEvents refills on every call, so no new list is allocated
    /// per collision.
    /// </summary>
    List<ParticleCollisionEvent> CollisionEvents = new List<ParticleCollisionEvent>();
    void OnParticleCollision(GameObject other)
    {
        // if the parent didn't work, don't do anything
        if (!myRanged) {return;}

        //Go Through the Collision Events
        ParticlePhysicsExtensions.GetCollisionEvents(myPS, other, CollisionEvents);
        // Each event is one particle contact with this collider, so a burst can produce several
        // hits on one object in a single call.
        for (int i = 0; i < CollisionEvents.Count; i++)
        {
            if(CollisionEvents[i].colliderComponent.tag == "Character")
            {
                Hit_Dude(CollisionEvents[i]);
            }
            else if(CollisionEvents[i].colliderComponent.tag == "CharacterPart")
            {
                Hit_Part(CollisionEvents[i], CollisionEvents[i].colliderComponent.GetComponent<PartLogger>());
            }


            // The explosion is spawned for every event, whatever the tag, so hitting plain
            // surfaces still detonates.
            if(myAmmo.myCard_Explosion != null)
            {
                Bullet_Main.CreateAOE(CollisionEvents[i].intersection, CollisionEvents[i].normal, myAmmo.myCard_Explosion, myRanged.myRoom, myRanged.myOwner);
            }

        }
    }


    // Hit a Surface of some sort
    void Hit_Surface(ParticleCollisionEvent inCollision)
    {

    }

    void Hit_Dude(ParticleCollisionEvent inCollision)
    {
        // The damaged part is picked at random from the target's hitable parts, not from where the
        // particle struck.
        PartLogger tempPart = PriteVan.RandomElement<PartLogger>(inCollision.colliderComponent.GetComponent<Target_Object>().ReturnHitableParts());
        Hit_Part(inCollision, tempPart);
    }

    void Hit_Part(ParticleCollisionEvent inCollision, PartLogger inPart)
    {

        HitData tempData = GenerateData(inCollision);

        // The DoT is applied to the part's owner only when HitPart reports true.
        if(Combat_CharacterHit.HitPart(inPart, tempData))
        {
            if (myAmmo.myCard_DoT != null)
            {
                DoT_Manager.AssignDoT(inPart.myOwner, myAmmo.myCard_DoT);
            }
        }

    }

    HitData GenerateData(ParticleCollisionEvent inCollision)
    {
        // Cloning keeps the shared template unchanged, so per-hit direction and location never
        // leak into later hits.
        HitData tempData = myHitData.Clone();
        tempData.myDir = inCollision.velocity.normalized;
        tempData.myNormal = inCollision.normal;
        tempData.myHitLocation = inCollision.intersection;
        tempData.mySource = myRanged.myOwner;

        return tempData;
    }
}

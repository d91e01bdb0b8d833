/*
 * Drives a drone automaton. Init swaps in a Controller_Drone, picks a squad, and enables gravity
 * only for drones that do not fly. Each update, the first gun turns toward the kill target's aim
 * point, or back to its starting rotation when there is no target. Movement turns the previous
 * velocity toward the wanted direction and then adds a downward adjustment. DroneSplode drops an
 * optional weapon, despawns the drone and spawns its death effects.
 */
using System.Collections.Generic;
using UnityEngine;

public class Automaton_Drone : Automaton_Base
{
    [Header("\t-----DRONE-----")]
    [Space(20)]
    public List<GameObject> DeathSplode;
    public bool Flies = true;
    public FMODUnity.StudioEventEmitter_Belvelia HummAudio;

    public StatCard_Weapon DropOnDeath;

    [HideInInspector]
    public bool hasGun;

    private Quaternion gunStartRot;

    public AnimController_Base LinkedCreator;

    protected override void AwakeAction()
    {
        base.AwakeAction();
    }

    public override void Init(Room_Main inRoom)
    {
        base.Init(inRoom);

        type_Drone = this;

        myController = Controller_Automaton.NewController<Controller_Drone>();
        myController.SetConnection(this);

		// When a creator with an owner is linked, the drone joins that owner's squad; otherwise it
		// takes the room's squad for its faction.
		MySquad = (LinkedCreator && LinkedCreator.myOwner) ? LinkedCreator.myOwner.MySquad : myRoom.ReturnSquadInRoomByTeam(myFaction, false);
        
        myRigidbody.useGravity = !Flies;

        // Only the first gun is aimed and fired. hasGun also tells the controller whether to shoot
        // or to melee.
        hasGun = Weapons_Gun.Length != 0;

        if(hasGun)
        {
            gunStartRot = Weapons_Gun[0].transform.rotation;
        }
    }

    protected override void UpdateFunction()
    {
        base.UpdateFunction();

        if(hasGun)
        {
            Weapons_Gun[0].myTransform.rotation = Quaternion.Slerp(Weapons_Gun[0].myTransform.rotation, myController.myKillTarget ? Quaternion.LookRotation(myController.myKillTarget.ReturnAimPoint_Default().position - Weapons_Gun[0].myTransform.position) : gunStartRot, 0.035f * Game_Manager.timeScaled);
        }
    }

    protected override void MoveMe(Vector3 inDir)
    {
        if(!Flies)
        {
            // Grounded drones skip steering while their vertical speed is beyond 3 in either
            // direction, for example during a hop.
            if (myRigidbody.velocity.y < -3f || myRigidbody.velocity.y > 3f) return;
        }

        float gravity = -myRigidbody.velocity.y;

        base.MoveMe(inDir);

        // Non-fliers add their pre-move vertical velocity back after the base move, so vy = -1
        // adds (0, -1, 0). Fliers always get 2 downward.
        myRigidbody.velocity += Vector3.down * (Flies ? 2f : gravity);
    }

    protected override Vector3 ApplyMovementVelocity(Vector3 inDir, float inDirMod)
    {
        return Vector3.RotateTowards(previousVelocity, inDir, inDirMod * Game_Manager.timeScaled, 1);
    }

    public void MoveHop()
    {
        if(myRigidbody.velocity.y < -3f || myRigidbody.velocity.y > 3f) return;

        // The upward impulse is the horizontal speed squared, capped at 20, so a horizontal speed
        // of 3 gives 9.
        myRigidbody.AddForce(Vector3.up * Mathf.Min(20f, PriteVan.ReturnVectorNoY(myRigidbody.velocity).sqrMagnitude), ForceMode.VelocityChange);
    }
    
    public override void TookAHit(float inDmg, Target_Object inAttacker, DamageType inType, DamageSource inSource, bool hitWeakSpot)
    {
        base.TookAHit(inDmg, inAttacker, inType, inSource, hitWeakSpot);

        if(myState == StateList.Base)
        {
            if(!myAnimator.myAnim.GetCurrentAnimatorStateInfo((int)AnimLayers.PainLayer).IsTag("Pain"))
            {
                myAnimator.SetLayerAnimationFade("Pain", (int)AnimLayers.PainLayer, 0.05f);
            }
        }  

        if(inSource == DamageSource.Melee || inSource == DamageSource.Unarmed)
        {
            (myController as Controller_Drone).frame_NoMeleeUntil = Game_Manager.timeInSceneScaled + 85;

            if(Anim_EventHandler.ReturnCurrentOrNextStateTagIs(this, "Melee", (int)AnimLayers.BaseLayer))
            {
                myAnimator.SetLayerAnimation("Base", (int)AnimLayers.BaseLayer);
                H2HEvent("end");
                ApplyMovementVelocity((inAttacker.Position - Position).normalized, 5);
            }
        }
    }

    public virtual void DroneSplode()
    {
        if(DropOnDeath)
        {
            Item_Held newItem = Item_Held.CreateHeld(Catalog_Weapons.GenerateWeapon(DropOnDeath), ReturnAimPoint_Default().position, Rotation, myRoom);
            newItem.myRigidbody.velocity = Vector3.up * 25;
        }

        DeSpawn();

        for(int i = 0; i < DeathSplode.Count; i++)
        {
            Instantiate(DeathSplode[i], myAnimator.ReturnDeathEffectPoint().position, Quaternion.LookRotation(Vector3.up), myRoom.allDebris);
        }
    }
}

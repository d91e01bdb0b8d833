/*
 * Brings a thrown item back to its thrower's hand after a delay, as a component added to the item
 * itself. SetReturnEffect adds and starts it, and Init makes the item unpickupable and sets the
 * return time. Update then either waits on a character the item is stuck in and yanks it, or
 * steers the item toward the hand, tightening or loosening an attached rope. Reaching the hand
 * calls EndMe(true), which hands the item back to the thrower; an early end calls EndMe(false)
 * instead.
 */
using UnityEngine;

public class Item_Effect_ReturnThrown : MonoBehaviour {

	public static Item_Effect_ReturnThrown SetReturnEffect(Item_Main inItem, Target_Object inOwner, Transform inHand, float timeTilRecall, int inSlot = 0, bool makeIntangible = false)
	{
		Item_Effect_ReturnThrown createdObj = inItem.gameObject.AddComponent<Item_Effect_ReturnThrown>();
		// A previous return effect on the item is ended without pickup, which also queues a
		// swap-to-valid-weapon one-shot for that effect's thrower.
		if (inItem.myReturnThrown != null) {
			inItem.myReturnThrown.EndMe(false);
		}
		createdObj.Init(inItem, inOwner, inHand, timeTilRecall, inSlot);

		if(makeIntangible) {
			inItem.SetTangible(false);
		}
		return createdObj;
	}

	Transform fromHand;
	int toSlot;

	public Item_Main myItem;
	public Target_Object myThrower;
	float myFrame_BeginReturn;
	float timeBeforeRecall = 60f;

	Rigidbody myRB;
	Transform myTransform;

	protected void Init(Item_Main inItem, Target_Object inThrower, Transform inHand, float timeTilRecall, int inSlot)
	{
		myRB = GetComponent<Rigidbody>();
		myTransform = transform;
		myItem = inItem;
		myThrower = inThrower;
		fromHand = inHand;
		timeBeforeRecall = timeTilRecall;
		toSlot = inSlot;
		// Zero-G held items return four times more slowly (0.025 against 0.1).
		returnEasing = (!myItem.amHeld || !myItem.amHeld.amZeroG) ? 0.1f : 0.025f;

        // The return time is an absolute scaled-scene time: if the scene time is 100 and the delay
        // is 60, the return starts at 160.
        myFrame_BeginReturn = Game_Manager.timeInSceneScaled + timeBeforeRecall;

		myItem.ItemDrop();
		myItem.gameObject.layer = LayerMask.NameToLayer("Item");
    myItem.MakeUnpickupable();
	}

	void Start() {
		
	}

	Vector3 returnPoint;
	float distanceTraveling;
	Vector3 targetForward;
	Quaternion thisRot;
	float returnEasing = 0.1f;

	Combatant_Base myEmbedChar;

	void Update() {
		if(!myThrower || !myItem) {
			EndMe(false);
			return;
		}

		if(PriteVan.ScaledTimerFrameReached(myFrame_BeginReturn)) {
			if(myEmbedChar) {
				// An embedded item waits a second delay of timeBeforeRecall before it yanks: with
				// a return time of 160 and a delay of 60, the yank happens at 220.
				if(PriteVan.ScaledTimerFrameReached(myFrame_BeginReturn + timeBeforeRecall))
				{
					EmbedYank();
				}
			} else {
				// A kinematic item is given back to its room and has collision turned on so the
				// rigidbody can move it.
				if(myItem.myRigidbody.isKinematic) {
					myItem.myRoom.GiveToRoom(myItem);
                    myItem.EnableCollision(true);
				}
				myItem.myRigidbody.useGravity = false;

				returnPoint = fromHand.position;
				// The step grows with the time elapsed since the return began, and it is capped at
				// the remaining distance so the item never passes the hand. For example, 20
				// elapsed, easing 0.1 and a time scale of 1 give a step of 2.
				distanceTraveling = Mathf.Min(Vector3.Distance(returnPoint, myTransform.position), PriteVan.ScaledTimeSinceFrame(myFrame_BeginReturn)*returnEasing*Game_Manager.timeScaled);

				myRB.MovePosition(myTransform.position + ((returnPoint - myTransform.position)).normalized * distanceTraveling);
				myRB.velocity = Vector3.Lerp(myRB.velocity, Vector3.zero, 0.1f * Game_Manager.timeScaled);

				if(myItem.amHeld && myItem.amHeld.myRope) {
                    // For rope weapons the item is turned to point along the rope, at up to 20
                    // degrees per unit of distance moved.
                    targetForward = -Vector3.Cross(myTransform.position - returnPoint, Vector3.right);
                    thisRot = Quaternion.LookRotation(targetForward, myTransform.position - returnPoint);
					myRB.MoveRotation(Quaternion.RotateTowards(myTransform.rotation, thisRot, distanceTraveling*20f));
					myRB.angularVelocity = Vector3.Lerp(myRB.angularVelocity, Vector3.zero, 0.3f * Game_Manager.timeScaled);
				}
			}
		}

		if(myItem.amHeld && myItem.amHeld.myRope) {
			// The rope starts tightening 30 time units before the return begins. Until then it
			// slackens faster the higher the item is above the thrower, reaching full rate at 10
			// units up, with slack capped at 2.
			if(PriteVan.ScaledTimerFrameReached(myFrame_BeginReturn - 30f)) {
				myItem.amHeld.myRope.TightenRope(0.2f * Game_Manager.timeScaled);
			} else {
				myItem.amHeld.myRope.LoosenRope(0.15f * Game_Manager.timeScaled * Mathf.Clamp01((myItem.myTransform.position.y - myThrower.myTransform.position.y)/10f), 2f);
			}
		}

		// Once the item is within 0.3 of the hand, the return counts as done and the thrower picks
		// it up.
		if(PriteVan.CheckInRange(myTransform.position, fromHand.position, 0.3f)) {
			EndMe(true);
			return;
		}
	}

	public void RecallMe() {
		myThrower.myAnimator.SetLayerAnimationFade("BlockDeflect", 1, 0f);

		// A recall moves the return time earlier to now but never later.
		if(!PriteVan.ScaledTimerFrameReached(myFrame_BeginReturn)) {
			myFrame_BeginReturn = Game_Manager.timeInSceneScaled;
		}
	    if(myItem.amHeld)
	    {
	      myItem.amHeld.MakeDeadly();
	    }
	}

	public void EmbedInCharacter(Combatant_Base inChar) {
		// Only rope-held items can stay embedded; any other item ends the effect at once without
		// pickup.
		if(!myItem.amHeld || !myItem.amHeld.myRope) {
			EndMe(false);
			return;
		}
		myEmbedChar = inChar;
	}

	void EmbedYank() {
		myThrower.myAnimator.SetLayerAnimationFade("BlockDeflect", 1, 0f);
        // No pull happens while the target is in a repository, in a cutscene or frozen, but the
        // embed is still released.
        if(myEmbedChar.currentRepository == null && myEmbedChar.myCutscene == null && !myEmbedChar.AmFrozen()) {
            // A target more than 1.3 times the thrower's scale, one that never ragdolls in combat,
            // or one with the Heavy trait pulls the thrower toward it; any other target is
            // ragdolled toward the thrower.
            if(myEmbedChar.MyScale > myThrower.MyScale * 1.3f ||
            myEmbedChar.noRagdollInCombat ||
            Stats_Manager.HaveTrait(myEmbedChar, TraitList.Heavy)
            ) {
                myThrower.ApplySuddenVelocityToCharacter((myEmbedChar.myTransform.position - myThrower.myTransform.position + Vector3.up * 2) * 4);
            } else {
                myEmbedChar.ApplyRagdoll();
                myEmbedChar.myAnimator.ApplyRagdollVelocity((myThrower.myTransform.position - myEmbedChar.myTransform.position + Vector3.up * 4) * 2.4f);
            }
        }

		myEmbedChar = null;
		// Backdating the return time by 15 starts the return at once with a step size that is
		// already above zero.
		myFrame_BeginReturn = Game_Manager.timeInSceneScaled - 15;
	}

	public void CancelEmbedAndRecall() {
		myEmbedChar = null;
		RecallMe();
	}



	public void EndMe(bool pickMeUp) {
		if(myItem && myItem.amHeld && myItem.amHeld.myRope) {
			myItem.amHeld.myRope.EndMe();
		}
		// Destroy on a component takes effect at the end of the frame, so the cleanup below still
		// runs.
		this.enabled = false;
		Destroy(this);

		if(myItem) {
			myItem.EnableCollision(true);
		}
		if(myItem && myItem.myOwner == null) {
			myItem.MakePickupable();
		}

		if(myThrower) {
			// A return that did not reach the hand asks the thrower's AI to switch to a valid
			// weapon; a finished return puts the item into the original slot, as long as the
			// thrower is a living combatant.
			if(!pickMeUp) {
				Controller_NPC.AttemptAddOneShot(myThrower.myController, new AI_OneShots.OneShots(AI_OneShots.OS_Swap_ToValid));
			} else if(!myThrower.AmDead() && myThrower.myType_Combatant) {
				myThrower.myType_Combatant.PickupItem(myItem, 1, toSlot);
				if(myItem.amHeld) {
					Weapon_Stats.PlaySound(myItem.amHeld.myStats, WeaponSounds.Equip);
				}
			}
		}
		if(myThrower) {
			myThrower.myAnimator.SetLayerAnimationFade("BlockDeflect", 1, 0f);
			myThrower.myAnimator.SetLayerWeight(1, 100f);
		}

		// An item that no one picked up is dropped into the world.
		if(myItem && !myItem.myOwner) {
			myItem.ItemDrop();
		}
	}
}

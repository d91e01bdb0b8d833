/*
 * Physics debris such as casings, magazines and gibs. The InitDebris overloads fill in defaults
 * and register each piece with its room and a decay handler; Start does this for pieces placed
 * without a room. Collisions add random tumbling to erratic pieces, switch collision detection to
 * Discrete after the first hit, and put resting pieces to sleep, optionally decaying them.
 */
using UnityEngine;


public class Debris_Main : Mobile_Object
{
	// Debris
	public enum DebrisType
	{
		Casing,
		Gib,
		Magazine,
		Destruction,
		Item
	}

	public delegate void DecayDelegate (GameObject inCasing, Room_Main inRoom);

	public Debris_Main.DebrisType myType;
	public bool DecayOnRest = false;
	protected bool firstBounce = true;
	protected bool bounceErratic = false;
	public float frame_Born = -1;


	public Debris_Main InitDebris (Room_Main inRoom)
	{
		return InitDebris(inRoom, myType);
	}

	public Debris_Main InitDebris (Room_Main inRoom, DebrisType inType)
	{
		return InitDebris(inRoom, inType, false);
	}

	public Debris_Main InitDebris (Room_Main inRoom, DebrisType inType, bool inDecayOnRest)
	{
		DecayDelegate inDecayFunction = (myType == DebrisType.Casing || myType == DebrisType.Magazine ? (DecayDelegate)Decay_Manager.Condemn_Casings : Decay_Manager.Condemn_Debris);
		// Through this overload, only the Casing type bounces erratically.
		return InitDebris(inRoom, inType, inDecayOnRest, (inType == DebrisType.Casing), inDecayFunction);
	}

	public Debris_Main InitDebris (Room_Main inRoom, DebrisType inType, bool inDecayOnRest, bool inBounceErratic, DecayDelegate inDecayFunction)
	{
		Init_MobileObject();
		
		if (inRoom) inRoom.GiveToRoom(this);
		myType = inType;
		DecayOnRest = inDecayOnRest;
		bounceErratic = inBounceErratic;
		inDecayFunction(gameObject, inRoom);

		frame_Born = Time.frameCount;
		
		return (this);
	}

	void Start ()
	{
		StartInit();
	}

	protected virtual void StartInit ()
	{
		// Pieces already given a room by InitDebris skip this, so they are not initialized twice.
		if (!myRoom)
		{
			FindRoom();
			InitDebris(myRoom, myType);
		}
	}

	void Update ()
	{
		RunUpdate();
	}

	public void RunUpdate ()
	{
		// SAFETY NET
		if (myRigidbody && myRigidbody.velocity.y < -50)
		{
			// A piece falling faster than 50 units per second loses its physics, is handed to
			// decay and drops this script.
			Destroy(myRigidbody);
			DecayMeNow();
			Destroy(this);
		}
	}

	public void DecayMeNow ()
	{
		if (myType == DebrisType.Casing || myType == DebrisType.Magazine)
		{
			Decay_Manager.DestroyMe_Casings(gameObject);
		}
		else
			Decay_Manager.DecayMe_Debris(gameObject);
	}

	void OnCollisionEnter ()
	{
		if (bounceErratic)
		{
			if (PriteVan.RandomChance(0.5f))
			{
				if (myRigidbody)
				{
					// Runs on half of all impacts. The torque direction is random, and the impulse
					// reuses the same vector with its vertical part removed.
					Vector3 newTorqueVect = PriteVan.randVect(myRigidbody.velocity.magnitude * 100) / 100;
					myRigidbody.AddTorque(newTorqueVect.normalized, ForceMode.VelocityChange);
					newTorqueVect.y = 0;
					myRigidbody.AddForce(newTorqueVect, ForceMode.Impulse);
				}
			}
		}

		RunCollision();
	}

	void OnCollisionStay ()
	{
		if (myRigidbody)
		{
			// Rest needs squared speed under a fifth of the sleep threshold and squared spin under
			// 0.2. Clearing DecayOnRest makes the decay fire only once.
			if (myRigidbody.velocity.sqrMagnitude <= Physics.sleepThreshold * 0.2f)
			{
				if (myRigidbody.angularVelocity.sqrMagnitude <= 0.2f)
				{
					myRigidbody.Sleep();
					if (DecayOnRest)
					{
						DecayOnRest = false;
						DecayMeNow();
					}
				}
			}
		}
	}

	public void RunCollision ()
	{
		// Set back to Discrete
		if (firstBounce && myRigidbody)
		{
			firstBounce = false;
			myRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		}
	}
}

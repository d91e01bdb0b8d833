/*
 * Keeps a held item's CharacterJoint chain in a stable pose by recording each joint's local rest
 * pose after init and moving joints back toward it. The root joint's parent sets how the chain
 * behaves: under the item while dropped or mid-swing, and under the room's allItems (or the item
 * when there is no room) while held. SwingMe stamps myFrame_Swing and attaches the chain;
 * Update_Default straightens it until the 15 swing timer is reached, when EndSwing resets and
 * detaches it.
 */
using UnityEngine;

public class Item_Held_Chain : Item_Held {
	[Space( 10f )]
	[Header( "	CHAIN STUFF" )]
	public CharacterJoint[] myJoints;
	private JointData[] allJoints;
	/// <summary>
	/// Start of the current swing in scene-scaled time; -1 means no swing is running.
	/// </summary>
	private float myFrame_Swing = -1f;

	private SoftJointLimitSpring thisSpringLimit;
	private SoftJointLimit thisLimit;

	protected override void PreInit( Item_Data inData ) {
		base.PreInit( inData );
		amChain = this;
		myColliders = GetComponentsInChildren<Collider>();
	}

	protected override void PostInit() {
		base.PostInit();
		// Whatever local pose each joint has here becomes its rest pose; myJoints needs at least
		// one entry because allJoints[0] is the root.
		allJoints = new JointData[ myJoints.Length ];
		for ( int i = 0 ; i < myJoints.Length ; i++ ) {
			allJoints[i] = new JointData( myJoints[i] );
		}
		SetChainConnection( myTransform.parent );
	}

	public override void Update_Default() {
		base.Update_Default();

		//	Check if we're swinging
		if ( PriteVan.ScaledTimerFrameReached( myFrame_Swing, 15f ) ) {
			EndSwing();
		}
		else if ( myFrame_Swing != -1f ) {
			StraightenChain();
		}
	}

	public override void DeSpawn() {
		// The root joint may be parented to the room, so it is pulled back under the item to be
		// despawned with it.
		allJoints[0].myTransform.SetParent( myTransform );
		base.DeSpawn();
	}

	public override void ItemDrop( Room_Main myRoom ) {
		base.ItemDrop( myRoom );
		SetChainConnection( myTransform );
	}

	public override void ItemPickup( Combatant_Base inChar , int inHand , bool amStowed ) {
		base.ItemPickup( inChar, inHand, amStowed );
		ResetChain();
		SetChainConnection( myRoom ? myRoom.allItems.transform : myTransform );
	}

	private void SetChainConnection( Transform inTransform ) {
		//	Ignore if we're a menu object
		if ( AmMenuObject ) return;

		allJoints[0].myTransform.SetParent( inTransform );
	}

	private void OnDisable() {
	}

	private void OnEnable() {
		myJoints[0].gameObject.SetActive( false );
		myJoints[0].gameObject.SetActive( true );
	}

	public override void SwingMe() {
		base.SwingMe();

		//	Start swinging
		myFrame_Swing = Game_Manager.timeInSceneScaled;
		SetChainConnection( myTransform );
		StraightenChain();
	}

	public void StraightenChain() {
		//	Move every joint to its resting point
		for ( int i = 0 ; i < allJoints.Length ; i++ ) {
			// Blends 0.3 × timeScaled of the remaining rotation per call; at timeScaled 1 each
			// call closes 30% of the gap.
			allJoints[i].myTransform.localRotation = Quaternion.Slerp( allJoints[i].myTransform.localRotation, allJoints[i].myRot, 0.3f * Game_Manager.timeScaled );
		}

		ResetChain();
	}

	public void ResetChain() {
		//	Move every joint to their resting point relative to the mesh
		for ( int i = 0 ; i < allJoints.Length ; i++ ) {
			allJoints[i].myTransform.localPosition = allJoints[i].myPos;
		}
	}

	public void EndSwing() {
		myFrame_Swing = -1f;
		ResetChain();
		//	Drop the chain
		SetChainConnection( myRoom ? myRoom.allItems.transform : myTransform );
	}

	private class JointData {
		public CharacterJoint myJoint;
		public Transform myTransform;
		public Quaternion myRot;
		public Vector3 myPos;
		public float jointLimit;
		public float jointSpring;

		public JointData( CharacterJoint inJoint ) {
			myJoint = inJoint;
			myTransform = inJoint.transform;
			myRot = myTransform.localRotation;
			myPos = myTransform.localPosition;
			jointLimit = inJoint.swing1Limit.limit;
			jointSpring = inJoint.swingLimitSpring.spring;
		}
	}
}

/*
 * A short-lived prop that is spawned on a snap point and removes itself when its owner goes away.
 * For a Target_Object owner, it also goes away when that owner's state changes.
 */
using UnityEngine;

public class Item_Disposable : Mobile_Object {

	public Animator myAnimator;
	Target_Object myOwner;
	Char_Background.BackgroundCharacterEvents myOwner_BG;
	StateList ownerState;

	public static Item_Disposable CreateDisposableObject(Item_Disposable inPrefab, Target_Object inOwner, Transform inSnapPoint) {
		Item_Disposable createdObj = Instantiate(inPrefab);
		createdObj.myOwner = inOwner;
		// The owner's state at creation is stored so Update can tell when it changes.
		createdObj.ownerState = inOwner.myState;
		createdObj.Init(inSnapPoint);
		return createdObj;
	}

	public static Item_Disposable CreateDisposableObject(Item_Disposable inPrefab, Char_Background.BackgroundCharacterEvents inOwner, Transform inSnapPoint) {
		Item_Disposable createdObj = Instantiate(inPrefab);
		// No state is stored for a background owner, so only that owner's presence keeps this
		// object alive.
		createdObj.myOwner_BG = inOwner;
		createdObj.Init(inSnapPoint);
		return createdObj;
	}
	void Init(Transform inSnapPoint) {
		Init_MobileObject();

		myTransform.position = inSnapPoint.position;
		// The object faces opposite the snap point's right axis, and it is parented to the snap
		// point's parent rather than to the snap point itself.
		myTransform.rotation = Quaternion.LookRotation(-inSnapPoint.right, inSnapPoint.up);
		myTransform.SetParent(inSnapPoint.parent);
	}


	public void UseMe() {
		if(myAnimator) {
			myAnimator.Play("Use", 0);
		}
	}

	void Update() {
		if((!myOwner && !myOwner_BG) || 
			(myOwner && ownerState != myOwner.myState)) {
			DeSpawn();
		}
	}

	public override void DeSpawn() {
		try {
			Destroy(gameObject);
		} catch { }
	}
}

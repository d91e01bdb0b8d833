/*
 * Waits SecondsBeforeStartSmash while its room is on camera and no cutscene plays, then picks a
 * minecart and triggers a charge. Animation events then call WarnCart, SmashCart and
 * ChargeComplete. A set targetCart blocks new picks until ChargeComplete clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Toggleable_Unique_GestaltChase : Mobile_Object
{
	public Animator myAnimator;

	public List<Toggleable_Unique_Minecart> mineCarts = new List<Toggleable_Unique_Minecart>();

	public int DistanceBehindCarts = 20;

	public int MinCartSegments = 2;

	public float SecondsBetweenSmashes = 1f;

	public float SecondsBeforeStartSmash = 10f;

	private float myFrame_LastSmashEnd = -1f;

	private Toggleable_Unique_Minecart targetCart;

	private List<Toggleable_Unique_Minecart> validCarts;

	private float cartCheck;

	private void Awake()
	{
		Init_MobileObject();
		FindRoom();
	}

	private void Update()
	{
		if ((bool)targetCart || (bool)Cutscene.Cutscene_Instance.currentCutscene || myRoom != Cam_Main.currentRoom)
		{
			return;
		}
		if (myFrame_LastSmashEnd == -1f)
		{
			// Seconds are converted to scaled frames at 60 per second.
			myFrame_LastSmashEnd = Game_Manager.timeInSceneScaled + SecondsBeforeStartSmash * 60f;
		}
		if (!PriteVan.ScaledTimerFrameReached(myFrame_LastSmashEnd))
		{
			return;
		}
		cartCheck = 0f;
		for (int i = 0; i < mineCarts.Count; i++)
		{
			cartCheck += (float)mineCarts[i].CartsLeft;
		}
		// Example: two trains with 2 carts each sum to 4, which is above a MinCartSegments of 2,
		// so charging continues until only 2 carts remain.
		if (!(cartCheck <= (float)MinCartSegments))
		{
			// Needs at least two entries in mineCarts. A train down to its last cart stays
			// eligible only if it is mineCarts[1] or if mineCarts[1] still has carts.
			validCarts = mineCarts.FindAll((Toggleable_Unique_Minecart o) => (o.ReturnHaveCarts() && (o.CartsLeft > 1 || o == mineCarts[1] || mineCarts[1].ReturnHaveCarts())) && o.myAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != Animator.StringToHash("Destroyed"));
			if (validCarts.Count != 0)
			{
				targetCart = PriteVan.RandomElement(validCarts);
				// Places the gestalt DistanceBehindCarts units back along x from the target cart's
				// current center, at its own height and the cart's z.
				myTransform.position = new Vector3(targetCart.ReturnCenterPoint().position.x - (float)DistanceBehindCarts, myTransform.position.y, targetCart.myTransform.position.z);
				myAnimator.SetTrigger("StartCharge");
			}
		}
	}

	public void WarnCart(bool inActive)
	{
		targetCart.CartWarn(inActive);
	}

	public void SmashCart()
	{
		targetCart.DestroyCart();
		myFrame_LastSmashEnd = Game_Manager.timeInSceneScaled + SecondsBetweenSmashes * 60f;
	}

	public void ChargeComplete()
	{
		targetCart = null;
	}
}

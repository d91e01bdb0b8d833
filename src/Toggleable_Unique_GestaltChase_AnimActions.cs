/*
 * Relays animation events to myGestalt; AnimAction_WarnCart turns 0 into true and any other value
 * into false.
 */
using UnityEngine;

public class Toggleable_Unique_GestaltChase_AnimActions : MonoBehaviour
{
	public Toggleable_Unique_GestaltChase myGestalt;

	public void AnimAction_SmashCart()
	{
		myGestalt.SmashCart();
	}

	public void AnimAction_WarnCart(int inWarn)
	{
		myGestalt.WarnCart(inWarn == 0);
	}

	public void AnimAction_GestaltDone()
	{
		myGestalt.ChargeComplete();
	}
}

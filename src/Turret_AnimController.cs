/*
 * Aims a turret on two axes without animation clips: each LateUpdateAnimation turns the swivel
 * horizontally and the pivot vertically toward the combatant's aim_Final, limited to a per-call
 * degree step, and the eye copies the pivot. The step is six times larger while the controller is
 * in combat alert than otherwise. Outside the Base state the swivel returns to its parent's
 * forward while the pivot keeps tracking. The point overrides map every anchor to swivel, pivot or
 * eye, and the layer animation calls do nothing.
 */
using UnityEngine;

public class Turret_AnimController : AnimController_Base
{
	public Transform myPivot;
	public Transform mySwivel;
	public Transform myEye;
	public override void InitAnimController(Combatant_Base inChar)
	{
		base.InitAnimController(inChar);
		// Swivel and eye receive hits; pivot and swivel supply core rigidbodies, so both need a
		// Rigidbody or the array holds null.
		hitableParts = new Transform[] {mySwivel, myEye};
		CoreParts = new Rigidbody[] {myPivot.GetComponent<Rigidbody> (), mySwivel.GetComponent<Rigidbody> ()};
	}

	public override void UpdateAnimation(float inTimeScaletoUse)
	{

	}

	float awareSpeedScale = 1f;
	public override void LateUpdateAnimation(float inTimeScaletoUse)
	{
		base.LateUpdateAnimation(inTimeScaletoUse);
		// 3 in combat alert, 0.5 otherwise.
		awareSpeedScale = myCombatant.myController.myAlertStatus == AI_Wakeup.AlertStatus.Combat ? 3 : 0.5f;
		if(myOwner.myState != StateList.Base)
		{
			// Down plus forward with y zeroed leaves plain forward, so the swivel rests facing its
			// parent's forward.
			lookDir = Vector3.down + Vector3.forward;
			lookDir.y = 0f;
			lookDir = mySwivel.parent.TransformDirection(lookDir);
			// Step in degrees is MaxSpeed × 0.1 × time scale × alert scale: MaxSpeed 20 at time
			// scale 1 in combat gives 6, and the pivot's 0.25 factor gives 15.
			mySwivel.rotation = Quaternion.RotateTowards(mySwivel.rotation, Quaternion.LookRotation(lookDir, mySwivel.parent.up), myCombatant.MaxSpeed * 0.1f * inTimeScaletoUse * awareSpeedScale);

			lookDir = myPivot.parent.InverseTransformDirection(myCombatant.aim_Final - myPivot.position);
			// Zeroing local x keeps the pivot to pitch only; the absolute z keeps the direction in
			// front, so a target behind does not flip it.
			lookDir.x = 0f;
			lookDir.z = Mathf.Abs(lookDir.z);
			lookDir = myPivot.parent.TransformDirection(lookDir);
			Debug.DrawRay(myPivot.position + Vector3.up * 0.1f, myPivot.forward * 2f, Color.green);
			Debug.DrawRay(myPivot.position + Vector3.up * 0.15f, lookDir.normalized * 2f, Color.yellow);
			myPivot.rotation = Quaternion.RotateTowards(myPivot.rotation, Quaternion.LookRotation(lookDir, myPivot.parent.up), myCombatant.MaxSpeed * 0.25f * inTimeScaletoUse * awareSpeedScale);
			myEye.rotation = myPivot.rotation;
		}
		else
		{
			// The two terms add up to aim_Final minus the pivot position, so the swivel yaws
			// toward the aim as seen from the pivot.
			lookDir = mySwivel.parent.InverseTransformDirection(myCombatant.aim_Final - mySwivel.position + (mySwivel.position - myPivot.position));
			lookDir.y = 0f;
			lookDir = mySwivel.parent.TransformDirection(lookDir);
			mySwivel.rotation = Quaternion.RotateTowards(mySwivel.rotation, Quaternion.LookRotation(lookDir, mySwivel.parent.up), myCombatant.MaxSpeed * 0.1f * inTimeScaletoUse * awareSpeedScale);

			lookDir = myPivot.parent.InverseTransformDirection(myCombatant.aim_Final - myPivot.position);
			lookDir.x = 0f;
			lookDir.z = Mathf.Abs(lookDir.z);
			lookDir = myPivot.parent.TransformDirection(lookDir);
			Debug.DrawRay(myPivot.position + Vector3.up * 0.1f, myPivot.forward * 2f, Color.green);
			Debug.DrawRay(myPivot.position + Vector3.up * 0.15f, lookDir.normalized * 2f, Color.yellow);
			myPivot.rotation = Quaternion.RotateTowards(myPivot.rotation, Quaternion.LookRotation(lookDir, myPivot.parent.up), myCombatant.MaxSpeed * 0.25f * inTimeScaletoUse * awareSpeedScale);
			myEye.rotation = myPivot.rotation;
		}
	}

	public override Transform ReturnFocalPoint()
	{
		return mySwivel;
	}

    public override Transform ReturnCentralPoint()
    {
        return myPivot;
    }

    public override Transform ReturnTopPoint()
	{
		return myEye;
	}

	public override Transform ReturnParentPoint()
	{
		return mySwivel;
	}

	public override Transform ReturnAimAtPoint()
	{
		return myPivot;
	}

	public override Transform ReturnChatterPoint()
	{
		return mySwivel;
	}

	public override Transform ReturnPivotPoint()
	{
		return myPivot;
	}

	public override Transform ReturnThrowablePoint()
	{
		return mySwivel;
	}

    public override void SetLayerAnimation(string inAnim, int inLayer)
    {
        
    }
    public override void SetLayerAnimationFade(string inAnim, int inLayer, float inCrossFade)
    {
     
    }
}

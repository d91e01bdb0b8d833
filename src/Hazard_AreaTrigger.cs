/*
 * Forwards trigger and collision entries to its Hazard_Area, which begins the warning when
 * CheckTriggerArea accepts the collider; the collider is passed on so sticky warnings can follow
 * it.
 */
using UnityEngine;

public class Hazard_AreaTrigger : MonoBehaviour
{
	public Hazard_Area myHazardArea;

	public void Init(Hazard_Area inHazard)
	{
		myHazardArea = inHazard;
	}

	void OnTriggerEnter(Collider inCollider)
	{
		if (myHazardArea.CheckTriggerArea(inCollider, myHazardArea.PlayerFactionActivateOnly))
			myHazardArea.BeginWarning(inCollider);
	}

	void OnCollisionEnter(Collision inCollision)
	{
		if (myHazardArea.CheckTriggerArea(inCollision.collider, myHazardArea.PlayerFactionActivateOnly))
			myHazardArea.BeginWarning(inCollision.collider);
	}
}

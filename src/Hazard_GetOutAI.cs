using UnityEngine;

/// <summary>
/// A trigger area that AI characters walk out of: a non-player character standing in it with no
/// path of its own is sent to a point just past the area's edge, away from its centre.
/// </summary>
public class Hazard_GetOutAI : MonoBehaviour
{
	public float ExitMargin = 1f;
	private Collider myArea;

	void Awake()
	{
		myArea = GetComponent<Collider>();
	}

	void OnTriggerStay(Collider inCollider)
	{
		if (!myArea || inCollider.tag != "Character")
			return;
		Combatant_Base dude = inCollider.GetComponent<Combatant_Base>();
		if (!dude || dude.amPlayer || dude.AmDead() || dude.myWaypoints.Count > 0)
			return;
		Vector3 away = PriteVan.ReturnVectorNoY(dude.Position - myArea.bounds.center).normalized;
		if (away == Vector3.zero)
			away = -dude.myTransform.forward;
		Pathfind_Main.CreatePathMission(dude, myArea.bounds.center + away * (myArea.bounds.extents.magnitude + ExitMargin), Pathfind_Main.PathPurpose.None, Pathfind_Main.PathLock.None);
	}
}

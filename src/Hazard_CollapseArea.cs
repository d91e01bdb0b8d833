/*
 * Spawns Hazard_Area copies at random floor points inside SpawnArea, in clusters of up to
 * ClusterSize spaced SpawnFrequency frames apart, while its room is the camera's current room.
 * Entry into the optional trigger area switches automation on and removes the trigger collider;
 * with no trigger area, spawning starts at Start. Spawned hazards report back through HazardDone.
 * A new cluster waits FramesBetweenClusters after the live count reaches ClusterSize or drops to
 * zero. A positive SpawnTotal caps the overall count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hazard_CollapseArea : Hazard_Toggleable
{
	public bool PlayerFactionActivateOnly = true;
	public bool ReArmOnDisable;
	public List<Hazard_Area> HazardsToSpawn = new List<Hazard_Area>();
	public List<Hazard_Warning.WarningBehaviorTypes> WarningBehaviors = new List<Hazard_Warning.WarningBehaviorTypes>();
	public float SpawnFrequency = 60;
	public int ClusterSize = 3;
	public float FramesBetweenClusters = 120;
	public int SpawnTotal = -1;
	public Collider myTriggerArea;
	public BoxCollider SpawnArea;
	public float MinDistanceBetweenHazards = 5;
	public List<Hazard_Area> CreatedHazards = new List<Hazard_Area>();
	private float myFrame_LastCluster, spawned;
	private bool amSpawning;

	[Space(10)]
	public int WarningFrames = 120;



	void Start()
	{
		HazardsToSpawn.RemoveAll(hazard => !hazard);
		// Only the renderer is removed, so the box still supplies the spawn bounds.
		Destroy(SpawnArea.GetComponent<Renderer>());

		if (myTriggerArea)
			myTriggerArea.gameObject.AddComponent<Hazard_CollapseTrigger>().Init(this);
		else
			BeginCluster();
	}

	void OnDisable()
	{
		if (ReArmOnDisable)
			spawned = 0;
	}

	void Update()
	{
		if (amSpawning || !AutomatorEnabled || myRoom != Cam_Main.currentRoom)
			return;
		if (CreatedHazards.Count >= ClusterSize)
			return;
		if (PriteVan.ScaledTimerFrameNotReached(myFrame_LastCluster, FramesBetweenClusters))
			return;

		BeginCluster();
	}
	[ContextMenu("Start Me")]
	public void BeginCluster()
	{
		AutomatorEnabled = true;
		gameObject.SetActive(true);
		StartCoroutine(BeginCluster_Coroutine());
	}
	IEnumerator BeginCluster_Coroutine()
	{
		amSpawning = true;
		// When the total is unlimited, each cluster spawns ClusterSize; otherwise the remainder
		// caps it. For example, ClusterSize 3, SpawnTotal 5 and 3 already spawned gives 2.
		// Checking amSpawning lets ResetCluster stop the loop.
		for (int i = 0; amSpawning && i < (SpawnTotal <= -1 ? ClusterSize : Mathf.Min(ClusterSize, SpawnTotal - spawned)); i++)
		{
			GenerateHazard();
			yield return new WaitForSeconds(SpawnFrequency / 60);
		}
		amSpawning = false;

		if (spawned >= SpawnTotal && SpawnTotal > 0)
		{
			if (!ReArmOnDisable)
				SetAutomation(PriteVan.BoolOps.False);
			gameObject.SetActive(false);
		}
		yield return true;
	}
	public void ResetCluster()
	{
		amSpawning = false;
		gameObject.SetActive(false);
		spawned = 0;
	}
	public void GenerateHazard()
	{
		// The index is spawned modulo the list size, so prefabs are used in turn. With three
		// prefabs, spawned values 0, 1, 2 and 3 pick indexes 0, 1, 2 and 0.
		int randInd = Mathf.FloorToInt(((spawned / HazardsToSpawn.Count) - Mathf.FloorToInt(spawned / HazardsToSpawn.Count)) * HazardsToSpawn.Count);
		Hazard_Area newHazard = Instantiate(HazardsToSpawn[randInd], myTransform.parent).GetComponent<Hazard_Area>();

		Vector3 randPoint = Vector3.zero;
		// Makes up to 20 tries. A try keeps its point only when no created hazard lies within
		// MinDistanceBetweenHazards and a downward ray from 2 units above hits a Floor-tagged
		// collider; the resulting non-zero point ends the loop.
		for (float j = 0; randPoint == Vector3.zero && j < 20; j++)
		{
			randPoint = SpawnArea.transform.position;
			randPoint.x += PriteVan.randNum(-SpawnArea.bounds.extents.x, SpawnArea.bounds.extents.x);
			randPoint.z += PriteVan.randNum(-SpawnArea.bounds.extents.z, SpawnArea.bounds.extents.z);

			if (CreatedHazards.Find(o => PriteVan.CheckInRange(o.myTransform.position, randPoint, MinDistanceBetweenHazards)) == null)
			{
				RaycastHit rh;
				if (Physics.Raycast(randPoint + Vector3.up * 2, Vector3.down, out rh, 4 + SpawnArea.bounds.extents.y, Cam_Main.bulletPathLayer) && rh.collider.tag == "Floor")
				{
					randPoint = rh.point;
					continue;
				}
			}

			randPoint = Vector3.zero;
		}
		// When every try fails, the new instance is destroyed and is not counted in spawned.
		if (randPoint == Vector3.zero)
		{
			Destroy(newHazard.gameObject);
			return;
		}

		Debug.DrawRay(randPoint, Vector3.up * 3, new Color(1.0f, 0.2f, 0.8f), 5);
		newHazard.myTransform.position = randPoint;
		newHazard.WarningFrames = WarningFrames;
		newHazard.BeginWarning();
		if (WarningBehaviors.Count > 0)
			newHazard.myWarning.AssignBehavior(PriteVan.RandomElement(WarningBehaviors));

		spawned++;
		CreatedHazards.Add(newHazard);
		if (CreatedHazards.Count >= ClusterSize)
			myFrame_LastCluster = Game_Manager.timeInSceneScaled;
		newHazard.LinkToCollapseArea(this);
	}
	public void HazardDone(Hazard_Area inHazard)
	{
		CreatedHazards.Remove(inHazard);
		if (CreatedHazards.Count == 0)
			myFrame_LastCluster = Game_Manager.timeInSceneScaled;
	}
	public override void SetAutomation(PriteVan.BoolOps inBool)
	{
		base.SetAutomation(inBool);
		if (AutomatorEnabled && myTriggerArea)
			Destroy(myTriggerArea);
	}
}

public class Hazard_CollapseTrigger : MonoBehaviour
{
	public Hazard_CollapseArea myHazardArea;

	public void Init(Hazard_CollapseArea inHazard)
	{
		myHazardArea = inHazard;
	}

	void OnTriggerEnter(Collider inCollider)
	{
		if (myHazardArea.CheckTriggerArea(inCollider, myHazardArea.PlayerFactionActivateOnly))
			myHazardArea.SetAutomation(PriteVan.BoolOps.True);
	}

	void OnCollisionEnter(Collision inCollision)
	{
		if (myHazardArea.CheckTriggerArea(inCollision.collider, myHazardArea.PlayerFactionActivateOnly))
			myHazardArea.SetAutomation(PriteVan.BoolOps.True);
	}
}

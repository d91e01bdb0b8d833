/*
 * Jitters the object around its starting local pose. Each time it reaches its current random
 * offset or tilt, it picks a new one, then moves toward it at a capped step every frame.
 */
using UnityEngine;

public class Deet_Rattle : MonoBehaviour
{
	private Transform myTransform;
	private Vector3 startPos;
	private Vector3 newPos;
	private Quaternion startRot;
	private Quaternion newRot;
	public float RattleSpeed = 1;
	public float RattleAmount;
	public float RotateAmount;
	// Use this for initialization
	void Start()
	{
		myTransform = transform;
		startPos = newPos = myTransform.localPosition;
		startRot = newRot = myTransform.localRotation;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (myTransform.localPosition == newPos)
		{
			// The offset is scaled down by 100, so RattleAmount is in hundredths of a unit around
			// the start position.
			newPos = startPos + PriteVan.randVect(RattleAmount) / 100;
		}
		if (myTransform.localRotation == newRot)
		{
			// The tilt is only 0.025 × RotateAmount of the way from the start rotation toward a
			// random direction.
			newRot = Quaternion.Slerp(startRot, Quaternion.LookRotation(PriteVan.randVect(RotateAmount)), 0.025f * RotateAmount);
		}
		myTransform.localPosition = Vector3.MoveTowards(myTransform.localPosition, newPos, 0.1f * RattleSpeed * Game_Manager.timeScaled);
		myTransform.localRotation = Quaternion.RotateTowards(myTransform.localRotation, newRot, 10 * RattleSpeed * Game_Manager.timeScaled);
	}
}

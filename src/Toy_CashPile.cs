/*
 * Shows the first core character's cash as a pile of blocks. Each 10000 of visible cash is one
 * finished block, placed round-robin over SpawnPoints. A new row starts SpawnCeiling's local
 * height higher each time every point is used. The remainder scrubs myAnimator_Cash to show the
 * partial block. The pile is recalculated only when the cash changes while unpaused and in the
 * current room.
 */
using System.Collections.Generic;
using UnityEngine;

public class Toy_CashPile : Static_Object
{
	public Animator myAnimator_Cash;

	public GameObject AnimBlockHolder;

	public GameObject BlockPrefab;

	public Transform SpawnCeiling;

	public Camera_Area LinkedCamera;

	private List<GameObject> FinishedBlocks = new List<GameObject>();

	public List<Transform> SpawnPoints = new List<Transform>();

	/// <summary>
	/// Starting at -1 forces the first Update to build the pile.
	/// </summary>
	private int currentCash = -1;

	private int visibleCash;

	private static int CashPerBlock = 10000;

	public float diminishingReturns = 0.9f;

	private void Start()
	{
		// Speed 0 leaves the animator driven only by the normalized time passed to Play.
		myAnimator_Cash.speed = 0f;
		FindRoom();
		for (int i = 0; i < SpawnPoints.Count; i++)
		{
			SpawnPoints[i].gameObject.SetActive(value: false);
		}
		SpawnCeiling.gameObject.SetActive(value: false);
	}

	private int CheckCash()
	{
		return Game_Manager.currentCareer.chars_Core[0].myCash;
	}

	private void Update()
	{
		if (Game_Manager.ReturnPaused() || myRoom != Cam_Main.currentRoom || currentCash == CheckCash())
		{
			return;
		}
		currentCash = CheckCash();
		visibleCash = currentCash;
		int num = SpawnPoints.Count * CashPerBlock;
		// Cash above full capacity is compressed. With 4 points capacity is 40000, so 50000 cash
		// shows as 40000 plus floor(10000^0.9), which is 43981: four blocks and a 0.3981 partial.
		if (currentCash > num)
		{
			visibleCash = num + Mathf.FloorToInt(Mathf.Pow(currentCash - num, diminishingReturns));
		}
		int num2 = Mathf.FloorToInt((float)visibleCash / (float)CashPerBlock);
		while (FinishedBlocks.Count > num2)
		{
			Object.Destroy(FinishedBlocks[FinishedBlocks.Count - 1]);
			FinishedBlocks.RemoveAt(FinishedBlocks.Count - 1);
		}
		while (FinishedBlocks.Count < num2)
		{
			GameObject gameObject = Object.Instantiate(BlockPrefab);
			gameObject.SetActive(value: true);
			gameObject.transform.SetParent(BlockPrefab.transform.parent);
			int index = ReturnPointToUse();
			gameObject.transform.position = SpawnPoints[index].position + Vector3.up * ReturnRowHeight();
			gameObject.transform.rotation = SpawnPoints[index].rotation;
			FinishedBlocks.Add(gameObject);
		}
		// Example: 25000 cash gives 2 blocks and a partial of 0.5.
		float normalizedTime = (float)(visibleCash - CashPerBlock * num2) / (float)CashPerBlock;
		myAnimator_Cash.gameObject.SetActive(visibleCash > 0);
		myAnimator_Cash.Play(0, 0, normalizedTime);
		AnimBlockHolder.transform.position = SpawnPoints[ReturnPointToUse()].position + Vector3.up * ReturnRowHeight();
		LinkedCamera.CameraPoint.rotation = Quaternion.LookRotation(SpawnPoints[0].position + Vector3.up * ReturnRowHeight() - LinkedCamera.CameraPoint.position);
	}

	private int ReturnPointToUse()
	{
		float num = (float)FinishedBlocks.Count / (float)SpawnPoints.Count;
		// Fractional part of blocks per point times the point count, i.e. the block count modulo
		// the point count: 6 blocks over 4 points gives point 2.
		return Mathf.FloorToInt((num - Mathf.FloorToInt(num)) * (float)SpawnPoints.Count);
	}

	private float ReturnRowHeight()
	{
		int num = Mathf.FloorToInt((float)FinishedBlocks.Count / (float)SpawnPoints.Count);
		return SpawnCeiling.localPosition.y * (float)num;
	}
}

/*
 * Finds its room and caches its Light on Awake. Per-frame work runs only while a game camera
 * exists and this object's room is the current one.
 */
using UnityEngine;

public class Light_SelfRegulated : Static_Object
{
	private Light myLight;

	void Awake()
	{
		FindRoom();
		myLight = GetComponent<Light>();
	}

	void Update()
	{
		if (!Cam_Main.gameCam || myRoom != Cam_Main.currentRoom) return;

		Vector3 toCamera = Cam_Main.gameCam.myTransform.position - Position;
	}
}

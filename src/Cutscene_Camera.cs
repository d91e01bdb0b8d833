/*
 * Caches its transform and camera, falling back to the attached Camera, and forwards snap requests
 * to Cam_Main.
 */
using System;
using UnityEngine;

public class Cutscene_Camera : MonoBehaviour
{
	public Boolean IgnoreCutscenOnOffObjects;
	public Camera myCam;
	[HideInInspector] public Transform myTransform;

	void Awake ()
	{
		myTransform = transform;
		if (!myCam) myCam = GetComponent<Camera> ();
	}
	public void SnapCamera ()
	{
		Cam_Main.ForceSnap ();
	}
}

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
		// The ?? test ignores Unity's destroyed-object check, so a destroyed but non-null myCam is
		// kept.
		myCam = myCam ?? GetComponent<Camera> ();
	}
	public void SnapCamera ()
	{
		Cam_Main.ForceSnap ();
	}
}

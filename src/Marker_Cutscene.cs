/*
 * Holds a cutscene's settings as inspector fields. These include the card to attach, the zone that
 * starts it, and its view cameras and marks. Play rules follow, such as priority, skipping,
 * required actors, start delay and camera weight.
 */
using System.Collections.Generic;
using Cutscene;
using UnityEngine;

/// <summary>
/// A cutscene placeholder; Converter_Cutscene replaces it with a Cutscene_Instance built from the named CutsceneCard.
/// </summary>
public class Marker_Cutscene : Marker
{
	public string AttachCutsceneCard = "";
	public Zone_Event StartZone;
	public List<Camera> ViewCams = new List<Camera>();
	public List<GameObject> Marks = new List<GameObject>();

	[Header("Cutscene")]
	public string WorldChange = "";
	public int CutscenePriority;
	/// <summary>
	/// Unskippable, AllActorsRequired and ClearMoveOrdersOnComplete start true; every other flag
	/// here starts false.
	/// </summary>
	public bool Unskippable = true;
	public bool DialogAsNarration;
	public bool AllActorsRequired = true;
	public bool PlayerOnlyActivation;
	public bool RunActionsOnCancel;
	public bool SkipInCombat;
	public bool AmReplayable;
	public DisableControlsList DisableControls;
	public float StartDelay = 1.5f;
	public float CameraWeight = 1.0f;
	/// <summary>
	/// Both components default to 30.
	/// </summary>
	public Vector2 CameraChangeFrames = new Vector2(30, 30);
	public StartConditions StartCondition;
	public bool ClearMoveOrdersOnComplete = true;
	public List<string> ActorSerials = new List<string>();
	public bool AllowOutsideActors;
	public List<string> ForceNewPlayerSquad = new List<string>();
}

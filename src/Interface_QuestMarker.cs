/*
 * Shows an on-screen UI marker for a world object. When the object is in the camera's room, the
 * marker sits over the object; when the object is elsewhere and displayInAnyRoom is set, it sits
 * over the door that joins the viewer's side to the object's side. The CreateIndicator overloads
 * pick an image, clone it beside the UI's default marker image, add this component and call Init.
 * Init binds the marker to the object and seeds its pulse ticks. Each LateUpdate works out
 * visibility and a target world position, turns that into parent-rect coordinates, and eases
 * toward it by moveLerp. Awake and OnDestroy keep a static list of live markers, so
 * ResetQuestMarkers can make every marker snap on its next visible frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Interface_QuestMarker : World_Object
{
	/// <summary>
	/// Registry of every live marker, used only so ResetQuestMarkers can reach them all.
	/// </summary>
	private static List<Interface_QuestMarker> allMarkers = new List<Interface_QuestMarker>();
	[Header("WARNING: Use Mission_QuestMarker to apply")]
	[Header("a marker to an object! This is the script")]
	[Header("used by the Marker itself.")]
	public bool ReadAbove_UNUSED;
	/// <summary>
	/// Once this object is destroyed, the next LateUpdate destroys the marker too.
	/// </summary>
	private World_Object myLinkedObject;

	private Image myImage;

	private RectTransform myParentRect;

	private bool displayInAnyRoom;

	private bool onlyOffScreen;

	/// <summary>
	/// Cached door lookups, refreshed only on certain frames rather than every frame.
	/// </summary>
	private Entrance_Base viewTarget_ClosestDoor;

	private Entrance_Base linkedObject_ClosestDoor;

	/// <summary>
	/// Pulse ticks matched against PulseTimer.tick to decide when each cached door is refreshed.
	/// </summary>
	private int myPulseTick;

	private int myPulseTick_Opposite;

	/// <summary>
	/// True after a frame in the camera's room, so leaving that room forces both doors to be looked
	/// up at once.
	/// </summary>
	private bool wasSameRoom;

	private bool pointToTarget = true;

	/// <summary>
	/// Lerp factor for position and rotation; Lerp and Slerp clamp it to 1, so 5 and 1 both snap
	/// straight to the target.
	/// </summary>
	private float moveLerp = 5f;

	public enum Types
	{
		Default,
		Kill,
		Help
	}

	public static void ResetQuestMarkers()
	{
		foreach (Interface_QuestMarker marker in allMarkers)
		{
			if ((bool)marker)
			{
				marker.moveLerp = 5f;
			}
		}
	}

	private void Awake()
	{
		allMarkers.Add(this);
	}

	private void OnDestroy()
	{
		allMarkers.Remove(this);
	}

	public static Interface_QuestMarker CreateIndicator(World_Object inLinkedObject, bool displayInAnyRoom)
	{
		return CreateIndicator(inLinkedObject, displayInAnyRoom, Types.Default);
	}

	public static Interface_QuestMarker CreateIndicator(World_Object inLinkedObject, bool displayInAnyRoom, Types inType)
	{
		World_Object linkedObject = inLinkedObject;
		bool showInAnyRoom = displayInAnyRoom;
		// Default markers rotate toward their target and show even on screen; Kill and Help stay
		// unrotated and show only while the object is off camera.
		bool pointToTarget = inType == Types.Default;
		bool onlyOffScreen = inType != Types.Default;
		Image markerImage;
		switch (inType)
		{
		// Also covers Types.Default.
		default:
			markerImage = UI_Game.currentUI_Game.QuestMarker;
			break;
		case Types.Help:
			markerImage = UI_Game.currentUI_Game.QuestMarker_Help;
			break;
		case Types.Kill:
			markerImage = UI_Game.currentUI_Game.QuestMarker_Kill;
			break;
		}
		return CreateIndicator(linkedObject, showInAnyRoom, pointToTarget, onlyOffScreen, markerImage.gameObject);
	}

	public static Interface_QuestMarker CreateIndicator(World_Object inLinkedObject, bool displayInAnyRoom, bool pointToTarget, bool onlyOffScreen, GameObject inMarkerPrefab)
	{
		// A null or destroyed object yields null and no marker.
		if (!inLinkedObject)
		{
			return null;
		}
		// Every type is parented under the default marker's parent, so all markers share one rect
		// for the screen-point scaling in LateUpdate.
		Interface_QuestMarker interface_QuestMarker = Object.Instantiate(inMarkerPrefab, UI_Game.currentUI_Game.QuestMarker.transform.parent).AddComponent<Interface_QuestMarker>();
		// Prefab images may be inactive in the UI, so the clone is switched on.
		interface_QuestMarker.gameObject.SetActive(value: true);
		interface_QuestMarker.Init(inLinkedObject);
		interface_QuestMarker.pointToTarget = pointToTarget;
		interface_QuestMarker.displayInAnyRoom = displayInAnyRoom;
		interface_QuestMarker.onlyOffScreen = onlyOffScreen;
		return interface_QuestMarker;
	}

	private void Init(World_Object inLinkedObject)
	{
		myLinkedObject = inLinkedObject;
		base.name = "QuestMarker: " + myLinkedObject.ReturnName();
		myLinkedObject.AssignQuestMarker(this);
		Init_WorldObject();
		myImage = GetComponentInChildren<Image>();
		myParentRect = myTransform.parent.GetComponent<RectTransform>();
		myPulseTick = PulseTimer.ReturnRandomPulseTimerTick();
		myPulseTick_Opposite = PulseTimer.ReturnRandomPulseTimerTick_Opposite(myPulseTick);
		// Starting at 1 makes the first visible frame snap into place instead of sliding in from
		// the clone's spawn position.
		moveLerp = 1f;
	}

	private void LateUpdate()
	{
		if (!myLinkedObject)
		{
			EndMe();
			return;
		}
		// Hidden during a cutscene step that uses the view camera. When the object has its own
		// icon, or the marker is off-screen only, it is also hidden while the camera sees the
		// object.
		myImage.enabled = myLinkedObject && myLinkedObject.isActiveAndEnabled && (bool)Cam_Main.currentRoom && (bool)Cam_Main.FocalCharacter_Global && (bool)myLinkedObject.myRoom && (!Cutscene.Cutscene_Instance.currentCutscene || !Cutscene.Cutscene_Instance.currentCutscene.ReturnCurrentStep().ViewCamera) && ((myLinkedObject.HaveIcon() || onlyOffScreen) ? (!Cam_Main.ReturnCameraSees(myLinkedObject.myTransform.position)) : true);
		Vector3 targetPosition = Vector3.zero;
		if (myImage.enabled)
		{
			if (Cam_Main.currentRoom == myLinkedObject.myRoom)
			{
				targetPosition = myLinkedObject.myTransform.position;
				wasSameRoom = true;
			}
			else if (!displayInAnyRoom)
			{
				myImage.enabled = false;
			}
			else
			{
				// The object's door is refreshed on a snap frame, on the first frame after leaving
				// the room, or on its own pulse tick; the viewer's door is refreshed below on the
				// other tick.
				if (wasSameRoom || moveLerp >= 1f || PulseTimer.tick == myPulseTick_Opposite)
				{
					linkedObject_ClosestDoor = myLinkedObject.ReturnCurrentOrClosestEntrance_ToMe();
				}
				if (wasSameRoom || moveLerp >= 1f || PulseTimer.tick == myPulseTick)
				{
					viewTarget_ClosestDoor = Cam_Main.FocalCharacter_Global.ReturnCurrentOrClosestEntrance_FromMe();
				}
				// A position is known only when the viewer's door lists the object's door as a
				// connection; otherwise the marker hides for this frame.
				if ((bool)viewTarget_ClosestDoor && (bool)linkedObject_ClosestDoor && viewTarget_ClosestDoor.myEntranceKeys.Contains(linkedObject_ClosestDoor))
				{
					targetPosition = viewTarget_ClosestDoor.myEntranceConnections[linkedObject_ClosestDoor].myPosition;
				}
				else
				{
					myImage.enabled = false;
				}
				wasSameRoom = false;
			}
		}
		if (!myImage.enabled)
		{
			return;
		}
		// The screen point is multiplied by the parent rect size, e.g. x 0.5 on a rect 1920 wide
		// gives 960.
		Vector3 screenPoint = Cam_Main.ReturnScreenPointOfObject(targetPosition, true, true);
		screenPoint.x *= myParentRect.rect.width;
		screenPoint.y *= myParentRect.rect.height;
		myTransform.localPosition = Vector3.Lerp(myTransform.localPosition, screenPoint, moveLerp);
		if (pointToTarget)
		{
			// LookRotation with forward as the view axis turns the marker's up axis along its
			// offset from the parent origin.
			myTransform.localRotation = Quaternion.Slerp(myTransform.localRotation, Quaternion.LookRotation(Vector3.forward, myTransform.localPosition), moveLerp);
		}
		// After a visible frame, the marker covers a quarter of the remaining distance each frame
		// until a reset.
		moveLerp = 0.25f;
	}

	public void EndMe()
	{
		Object.Destroy(base.gameObject);
	}
}

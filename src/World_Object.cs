/*
 * Base component for scene objects. It caches the transform, collider, position, room and closest
 * path node, and handles serial-number registration with Event_Manager, quest icons and markers,
 * color flashes and selection highlighting. Init_WorldObject caches components and registers the
 * serial number, and Start runs it only if nothing has already. DeSpawn unregisters the serial
 * number and icon, sets AmDespawning, then deactivates and destroys the object. Selection keeps
 * each selecting player's UI in SelectingPlayersUIs. The highlight is applied in Select_Assign and
 * stripped only when the last selector leaves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class World_Object : MonoBehaviour
{
	/// <summary>
	/// Stays -1 until EnableMe stores the scaled scene time.
	/// </summary>
	[HideInInspector] public float myFrame_Enabled = -1;
	[HideInInspector] public Transform myTransform;
	[HideInInspector] public Collider myCollider;
	[HideInInspector] public Vector3 myPosition;
	[HideInInspector] public Room_Main myRoom;
	[HideInInspector] public Path_Node myClosestNode;
	[HideInInspector] public Target_Selector mySelectionRing;
	[HideInInspector] public ObjectiveIndicator myIcon;
	protected Interface_QuestMarker myQuestMarker;
	[HideInInspector] public Effects_ObjectVisuals.FlashColorByTimer myFlashColor;

	/// <summary>
	/// Set by Select_Assign and cleared by Deselect_Unassign; while true, FlashColor does nothing.
	/// </summary>
	bool amHighlighted;
	[HideInInspector] public Material selectionMaterial;
	Controller_Player.SelectionTypes selectionType;
	/// <summary>
	/// Empty, "X" and "0" count as no serial number and are never registered with Event_Manager.
	/// </summary>
	public string SerialNumber = "";
	/// <summary>
	/// Renderers that had selectionMaterial appended and child objects created for the highlight;
	/// Deselect_Unassign undoes both and clears these lists.
	/// </summary>
	[HideInInspector] public List<Renderer> selectionRenderers = new List<Renderer>();
	[HideInInspector] public List<GameObject> selectionObjects = new List<GameObject>();

	void Start ()
	{
		// myTransform is only set by Init_WorldObject, so this skips a second initialisation when
		// a subclass has already run it.
		if (!myTransform)
			Init_WorldObject ();
	}
	protected void Init_WorldObject ()
	{
		myTransform = transform;
		myCollider = GetComponent<Collider> ();
		myPosition = myTransform.position;
		RegisterMySerialNumber ();
	}
	protected void FindRoom ()
	{
		myRoom = GetComponentInParent<Room_Main> ();
	}
	public virtual void DeSpawn ()
	{
		RemoveSerialNumber ();
		RemoveQuestIcon ();
		AmDespawning = true;

		// Conduct Destroy
		try
		{
			// Deactivating first hides the object and stops its updates straight away, since
			// Destroy only takes effect at the end of the frame. Any exception from either call is
			// caught and the method returns normally.
			gameObject.SetActive (false);;
			Destroy (gameObject);
		}
		catch
		{
		}
	}
	public bool AmDespawning
	{
		get; private set;
	}
	public void DeSpawnImmediate ()
	{
		DeSpawn ();
		// DeSpawn has already queued a deferred Destroy; DestroyImmediate removes the object at
		// once instead of at frame end.
		DestroyImmediate (gameObject);
	}

	/// <summary>
	/// The four SoundEvent variants differ only in volume (1, 0.75, 0.5, 0.25), and each plays at
	/// the current transform position with myRoom.
	/// </summary>
	public void SoundEvent (string inSound)
	{
		Audio_Manager.PlaySound (inSound, myTransform.position, 1, myRoom);
	}
	public void SoundEvent75 (string inSound)
	{
		Audio_Manager.PlaySound (inSound, myTransform.position, 0.75f, myRoom);
	}
	public void SoundEvent50 (string inSound)
	{
		Audio_Manager.PlaySound (inSound, myTransform.position, 0.5f, myRoom);
	}
	public void SoundEvent25 (string inSound)
	{
		Audio_Manager.PlaySound (inSound, myTransform.position, 0.25f, myRoom);
	}

	public Vector3 Position
	{
		get { return myTransform.position; }
	}
	public Quaternion Rotation
	{
		get { return myTransform.rotation; }
	}
	public virtual Transform ReturnDepthOfFieldTarget ()
	{
		return myTransform;
	}

	// Serial Number
	public string ReturnSerialNumber ()
	{
		return SerialNumber;
	}
	public Boolean HasSerialNumber ()
	{
		// A single-character number such as "A" reports false here even though
		// ReturnSerialNumberEmpty treats it as set and registers it.
		return SerialNumber.Length > 1;
	}
	public Boolean HasSerialNumber (string inSN)
	{
		return SerialNumber == inSN;
	}
	public void SetSerialNumber (string inSN)
	{
		// The old number is unregistered before the new one is registered, so Event_Manager sees
		// the swap as a removal then an addition.
		RemoveSerialNumber ();
		SerialNumber = inSN;
		RegisterMySerialNumber ();
	}
	public virtual void RegisterMySerialNumber ()
	{
		if (!ReturnSerialNumberEmpty ())
			Event_Manager.RegisterSerialNumber (SerialNumber, this);
	}
	public virtual void RemoveSerialNumber ()
	{
		if (!ReturnSerialNumberEmpty ())
			Event_Manager.UnregisterSerialNumber (SerialNumber, this);
		// The number is cleared either way, so after DeSpawn a later RegisterMySerialNumber does
		// nothing until SetSerialNumber supplies a new value.
		SerialNumber = "";
	}
	public Boolean ReturnSerialNumberEmpty ()
	{
		return SerialNumber == "" || SerialNumber == "X" || SerialNumber == "0";
	}

	public virtual void FlashColor (Color inColor, float inFrameCount, float inFlashTimes)
	{
		// Flashes are ignored while the object is highlighted, so they do not fight with the
		// selection materials.
		if (AmHighlighted ())
			return;

		Effects_ObjectVisuals.FlashColorByTimer.AddFlash (this, inColor, inFrameCount, inFlashTimes);
	}
	public void CancelFlash ()
	{
		if (myFlashColor)
			myFlashColor.EndFlash ();
	}
	public void CancelFlash_SetToFinalPulse ()
	{
		if (myFlashColor)
			myFlashColor.SetToFinalPulse ();
	}


	protected void EnableMe ()
	{
		myFrame_Enabled = Game_Manager.timeInSceneScaled;
	}

	public virtual string ReturnName ()
	{
		return name;
	}
	public virtual string ReturnFullName ()
	{
		return ReturnName ();
	}

	public static void ForceInitAndRoom (World_Object inObj)
	{
		inObj.Init_WorldObject ();
		inObj.FindRoom ();
	}
	public virtual Entrance_Base ReturnCurrentOrClosestEntrance_FromMe ()
	{
		// Refreshes myClosestNode first, then returns its first reachable entrance, or null when
		// there is no node or no linked entrance.
		if (AssignClosestNode () == null || myClosestNode.myLinkedEntrances_ICanReach.Count == 0)
			return null;
		
		return myClosestNode.myLinkedEntrances_ICanReach[0];
	}
	public virtual Entrance_Base ReturnCurrentOrClosestEntrance_ToMe ()
	{
		// Same as the method above, but it reads the entrances that can reach this node.
		if (AssignClosestNode () == null || myClosestNode.myLinkedEntrances_CanReachMe.Count == 0)
			return null;
		
		return myClosestNode.myLinkedEntrances_CanReachMe[0];
	}
	public void SetTangible (Boolean inAmTangible)
	{
		// Intangible means a trigger collider, which still reports overlaps but no longer blocks.
		// myCollider must exist.
		myCollider.isTrigger = !inAmTangible;
	}
	public Boolean AmTangible ()
	{
		return !myCollider.isTrigger;
	}
	// Quest UI
	public virtual void AssignQuestIcon ()
	{
		// Inactive objects get no icon, and the default quest sprite is loaded from Resources on
		// each call.
		if (!isActiveAndEnabled)
			return;
		AssignQuestIcon (myTransform, Resources.Load<Sprite> ("UI/Icons/Item_Quest"));
	}
	public virtual void AssignQuestIcon (Sprite inIcon)
	{
		AssignQuestIcon (myTransform, inIcon);
	}
	public virtual void AssignQuestIcon (Transform inStickToObject, Sprite inIcon)
	{
		if (inIcon == null || !isActiveAndEnabled)
			return;

		// Any existing icon is ended first, so repeated calls leave at most one indicator, placed
		// one unit above inStickToObject.
		RemoveQuestIcon ();
		myIcon = ObjectiveIndicator.CreateIndicator (inStickToObject, inIcon, Vector3.up * 1);
		SetIconVisible ();
	}
	public virtual void RemoveQuestIcon ()
	{
		if (myIcon)
		{
			myIcon.EndMe ();
			myIcon = null;
		}
	}
	public Boolean HaveIcon ()
	{
		return myIcon != null;
	}
	
	// UI Visibility
	public void SetIconVisible ()
	{
		// The icon is visible when the camera has no current room, or when this object is in that
		// room.
		SetIconVisible (!Cam_Main.currentRoom || myRoom == Cam_Main.currentRoom);
	}
	public void SetIconVisible (Boolean iconActive)
	{
		if (!HaveIcon ())
			return;
		myIcon.gameObject.SetActive (iconActive);
	}
	public virtual void AssignQuestMarker (Interface_QuestMarker inMarker)
	{
		// Ends any previous marker before the new one replaces it in myQuestMarker.
		CheckForAndResolveQuestMarker ();
		myQuestMarker = inMarker;
	}
	public Boolean HaveQuestMarker ()
	{
		return myQuestMarker != null;
	}
	public void CheckForAndResolveQuestMarker ()
	{
		if (HaveQuestMarker ())
			myQuestMarker.EndMe ();
	}

	// Shortcuts
	public virtual Vector3 ReturnPositionForDistCheck ()
	{
		return Position;
	}
	/// <summary>
	/// The base version ignores skipChecks.
	/// </summary>
	public virtual Path_Node AssignClosestNode (Boolean skipChecks)
	{
		return AssignClosestNode ();
	}
	public Path_Node AssignClosestNode ()
	{
		myClosestNode = ReturnClosestNode ();
		return myClosestNode;
	}
	public virtual Path_Node ReturnClosestNode ()
	{
		// Requires myRoom, and uses the live transform position rather than the cached myPosition.
		return Pathfind_Main.ReturnClosestNode (myRoom.myNodes, null, myTransform.position);
	}

	public  static void DictionarySafety (SelectionTypes inSelectionType)
	{
	}

	// Selection Information
	public virtual string ReturnSelectionTag ()
	{
		return "[Press E]";
	}
	public virtual Boolean ReturnSelectLayerSwap ()
	{
		return false;
	}
	static StatCard_Textures selectionMaterials_Default;
	public virtual Material ReturnDefaultSelectionMaterial (int inColorIndex, Combatant_Base inUser)
	{
		// Loads the shared selection texture card once for all World_Objects. inColorIndex indexes
		// its Materials directly, so it must be in range.
		if (!selectionMaterials_Default)
			selectionMaterials_Default = StatCard_Base.ReturnCardByName<StatCard_Textures> ("UI_Selection");

		return selectionMaterials_Default.Materials [inColorIndex];
	}
	public Boolean AmHighlighted ()
	{
		return amHighlighted;
	}
	public Boolean AmSelectedByUser (Combatant_Base inUser)
	{
		// Selection is tracked per player UI, so one object can be selected by several users at
		// once.
		return SelectingPlayersUIs.Contains (inUser.myHealthUI);
	}
	List<SubClass.CharUI> SelectingPlayersUIs = new List<SubClass.CharUI> ();

	public enum SelectionTypes
	{
		Use,
		Pickup,
		Cover,
		SquadOrder,
		Grapple,
		NONE = 50
	}

	public virtual void AttemptSelect ()
	{
		
	}
	/// <summary>
	/// Static scratch list shared by the selection code; GetSharedMaterials refills it for each
	/// renderer before the SelectRenderer helpers read it.
	/// </summary>
	static List<Material> theseMats = new List<Material> ();
	public virtual void Select_Assign (Controller_Player.SelectionTypes inType, Controller_Player.SelectionColors inColor, Combatant_Base inUser)
	{
		// Each call adds the user's UI, then resets the tracked renderer and object lists before
		// this pass fills them again.
		SelectingPlayersUIs.Add (inUser.myHealthUI);
		selectionRenderers.Clear ();
		selectionObjects.Clear ();

		selectionType = inType;
		if (inColor != Controller_Player.SelectionColors.NONE)
		{
			selectionMaterial = ReturnDefaultSelectionMaterial ((int)inColor, inUser);
			Renderer [] renderers = GetComponentsInChildren<Renderer> ();
			for (int i = 0; i < renderers.Length; i++)
			{
				// Multi-material renderers that are part of a static batch get no highlight.
				if (renderers[i].sharedMaterials.Length > 1 && renderers[i].isPartOfStaticBatch)
					continue;

				// A renderer qualifies when its layer passes ReturnMatchSelectionLayers, it is not
				// tagged NoHighlight, it is not a particle renderer, and its material's render
				// queue is below 3000. Unity's transparent queue starts at 3000, so transparent
				// materials are excluded.
				if (ReturnMatchSelectionLayers (renderers[i].gameObject.layer) && !(renderers[i].gameObject.tag == "NoHighlight") && !typeof (ParticleSystemRenderer).IsAssignableFrom (renderers[i].GetType ()) && renderers[i].sharedMaterial && renderers[i].sharedMaterial.renderQueue < 3000)
				{
					renderers[i].GetSharedMaterials (theseMats);
					// A single-material renderer gets selectionMaterial appended as an extra pass.
					// A multi-material renderer instead gets a duplicate child object, because
					// appending would only redraw its last submesh.
					if (theseMats.Count == 1)
						SelectRenderer_GiveMaterial (renderers[i]);
					else
						SelectRenderer_CreateObject (renderers[i]);
				}
			}
		}

		amHighlighted = true;
	}
	void SelectRenderer_GiveMaterial (Renderer r)
	{
		// theseMats already holds this renderer's material, so the result is [original,
		// selectionMaterial], which draws the mesh a second time with the highlight.
		theseMats.Add (selectionMaterial);
		r.sharedMaterials = theseMats.ToArray ();
		selectionRenderers.Add (r);
	}
	void SelectRenderer_CreateObject (Renderer r)
	{
		// The child copy sits at zero local offset with unit scale, so it overlays the source
		// renderer exactly.
		GameObject go = new GameObject (r.name + "_Select");
		Transform t = go.transform;
		t.parent = r.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		Renderer newR = go.AddComponent (r.GetType ()) as Renderer;
		newR.sharedMaterials = r.sharedMaterials;
		// Skinned renderers need the mesh and bone details copied. Any other renderer gets a new
		// MeshFilter sharing the source's mesh, so the source must have a MeshFilter.
		if (typeof (SkinnedMeshRenderer).IsAssignableFrom (newR.GetType ()))
		{
			(newR as SkinnedMeshRenderer).sharedMesh = (r as SkinnedMeshRenderer).sharedMesh;
			Item_Armor.CopySkinnedMeshRendererDetails (newR as SkinnedMeshRenderer, r as SkinnedMeshRenderer, true);
		}
		else
		{
			MeshFilter filter = go.AddComponent<MeshFilter> ();
			filter.sharedMesh = r.GetComponent<MeshFilter> ().sharedMesh;
		}
		// Every slot becomes selectionMaterial and the submesh count is kept, so three materials
		// become three copies of the highlight.
		for (int i = 0; i < theseMats.Count; i++)
			theseMats [i] = selectionMaterial;
		newR.sharedMaterials = theseMats.ToArray ();
		selectionObjects.Add (go);
	}
	public virtual void Selection_AddOnly (Combatant_Base inUser)
	{
		SelectingPlayersUIs.Add (inUser.myHealthUI);
	}
	public void DeselectObject ()
	{
		DeselectObject (null);
	}
	public void DeselectObject (Combatant_Base inUser)
	{
		if (!AmHighlighted ())
			return;

		DeselectObject_NoCheck (inUser);
	}
	public void DeselectObject_NoCheck (Combatant_Base inUser)
	{
		// With a user, only that user's UI is removed and told to deselect. With null, every
		// selecting UI is told and the list is emptied.
		if (inUser)
		{
			SelectingPlayersUIs.Remove (inUser.myHealthUI);
			inUser.myHealthUI?.DeselectUseable (this);
		}
		else
		{
			for (int i = 0; i < SelectingPlayersUIs.Count; i++)
				SelectingPlayersUIs [i].DeselectUseable (this);
			SelectingPlayersUIs.Clear ();
		}
		// The highlight stays while any other player still selects this object.
		if (SelectingPlayersUIs.Count > 0)
			return;

		Deselect_Unassign ();
	}

	protected virtual void Deselect_Unassign ()
	{
		// Strips every instance of selectionMaterial from each live tracked renderer, restoring
		// its original material list. theseMats is replaced with a new list here, and later calls
		// keep using that list as scratch.
		if (selectionMaterial)
			for (int i = 0; i < selectionRenderers.Count; i++)
				if (selectionRenderers[i])
				{
					theseMats = new List<Material> (selectionRenderers[i].sharedMaterials);
					theseMats.RemoveAll (o => o == selectionMaterial);
					selectionRenderers[i].sharedMaterials = theseMats.ToArray ();
				}
		for (int i = 0; i < selectionObjects.Count; i++)
			if (selectionObjects[i])
			{
				// Deactivated before Destroy so the highlight copy vanishes immediately rather
				// than at frame end.
				selectionObjects[i].SetActive (false);
				Destroy (selectionObjects[i]);
			}
		selectionMaterial = null;
		selectionRenderers.Clear ();
		selectionObjects.Clear ();
		amHighlighted = false;
	}
	public virtual Boolean ReturnMatchSelectionLayers (int inLayer)
	{
		// Accepts every layer by default; an override narrows which child renderers Select_Assign
		// highlights.
		return true;
	}
	public virtual string Return_UsePrompt ()
	{
		return "";
	}
	public virtual string Return_UseDescript ()
	{
		return "Interact";
	}
	public void AttemptUpgradeHighlight ()
	{
		switch (selectionType)
		{
			case Controller_Player.SelectionTypes.Interact:
				break;

			// Items in Focus
			case Controller_Player.SelectionTypes.Item:
				break;
		}
	}
	void ConvertSelectToNewMaterial ()
	{
	}
}

/*
 * Marks a stage entrance in the world. It hides itself when stage prerequisites or world-change
 * rules forbid the stage, and shows the stage name and a completed marker. It tracks which player
 * characters stand inside its trigger. Entering players are listed and their player controller is
 * pointed at this starter; destroyed entries, non-players and characters whose controller now
 * points elsewhere are dropped. The child toggle switches on when the first player is added and
 * off when the list empties, and the name label is turned toward the game camera every late
 * update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Stage_Starter : World_Object
{
	[Header("	STAGE DETAILS")]
	public StatCard_Stage Stage; // The stage we represent
	public List<string> Prerequisites_WorldChanges = new List<string>();
	public List<string> Forbidden_WorldChanges = new List<string>();
	public bool PlaceQuestMarkerIfUnbeaten = true;
	
	[Header("	UI")]
	public Text MissionName; // Representative of our stage in game
	public GameObject MissionComplete;

	[Header("	DEBUG")]
	public bool Debug_IgnorePrereqs = false;

	private Toggleable_Main myToggle; // Our Toggleable Main
	private Combatant_Base thisChar; // Character we find out first
	public List<Combatant_Base> PlayersInMe = new List<Combatant_Base>(); // Players we hold

	// Init
	void Awake () 
	{
		Init_WorldObject ();
        FindRoom();
		myToggle = GetComponentInChildren<Toggleable_Main> ();
        // Swaps in whatever OrOverride returns before anything reads the stage's name or beaten
        // state.
        if (Stage != null) { Stage = Stage.OrOverride(); }

        if (PlaceQuestMarkerIfUnbeaten && !Game_Manager.currentCareer.HaveBeatenStage(Stage))
            Interface_QuestMarker.CreateIndicator (this, true);

        MissionName.text = Stage.FullName;
		MissionComplete.SetActive(Game_Manager.currentCareer.HaveBeatenStage(Stage));
    }

	// Determine whether we're allowed to work
	void OnEnable()
	{
		
		// Disables the starter when no stage is set. Unless this is a debug build with
		// Debug_IgnorePrereqs on, it also disables when any prerequisite stage is unbeaten, any
		// required world change is missing, any forbidden world change is recorded, or the game is
		// a demo and the stage is not enabled in the demo.
		if(!Stage || (!(Debug.isDebugBuild && Debug_IgnorePrereqs)) && ( 
			!Game_Manager.currentCareer.HaveBeatenStages (Stage.PrerequisitesStages) ||
            !Career_Data.CheckWorldChangeRecord_All(Prerequisites_WorldChanges) ||
            Career_Data.CheckWorldChangeRecord_Any (Forbidden_WorldChanges) ||
			(Game_Manager.AmDemoVersion() && !Stage.EnabledInDemo) ) )
		{
			gameObject.SetActive (false);
		}
	}

	// If a player charactedr , take them captive
	void OnTriggerEnter(Collider inCollider)
	{
		if (inCollider.tag != "Character") 
		{ return; }

		// Treats every collider tagged Character as carrying a Combatant_Base; only player
		// characters are captured.
		thisChar = inCollider.GetComponent<Combatant_Base> ();
		if (thisChar.amPlayer)
		{
			AddPlayer (thisChar);
		}
	}


	void OnTriggerExit(Collider inCollider) 
	{
		if (inCollider.tag != "Character") 
		{ return; }

		thisChar = inCollider.GetComponent<Combatant_Base> ();
		// Remove from us in any case
		if (PlayersInMe.Contains (thisChar)) 
		{
			RemovePlayer (thisChar);
		}
	}

	// Make sure our captives remain captive
	void Update () 
	{
		// Only the first entry is examined each frame. A destroyed entry is removed and the frame
		// ends there, so stale entries clear one per frame.
		if(PlayersInMe.Count > 0)
		{ 
			if(!PlayersInMe[0])
			{ 
				PlayersInMe.RemoveAt(0);
				return;
			}
			// Releases a captive that is no longer a player, or whose player controller has since
			// been assigned to a different starter.
			if (!PlayersInMe[0].amPlayer || 
				(PlayersInMe[0].HaveController() &&
				PlayersInMe[0].myController.AmType_Player() &&
				PlayersInMe[0].myController.myType_Player.currentStageStarter != this ))
			{
				RemovePlayer (PlayersInMe[0]);
			}
		}
	}

	/// <summary>
	/// A listed character counts as inside. Otherwise it falls back to whether the character's
	/// position lies in this object's collider bounds, so a character the trigger has not
	/// registered can still count.
	/// </summary>
	public bool ReturnPlayerInMe(Combatant_Base inChar)
	{
		if (!PlayersInMe.Contains (inChar)) 
		{
			return myCollider.bounds.Contains (inChar.Position);
		}

		return true;
	}

	private void AddPlayer (Combatant_Base inChar)
	{
		// Switches the toggle on only for the first captive; the check below keeps a repeat entry
		// from being listed twice.
		if (PlayersInMe.Count == 0) 
		{
			myToggle.SetState(PriteVan.BoolOps.True);
		}

		if (!PlayersInMe.Contains (inChar)) 
		{
			PlayersInMe.Add (inChar); 
		}

		if (inChar.HaveController () && inChar.myController.AmType_Player ()) 
		{
			// Each player controller remembers one starter, and the latest one entered wins; the
			// previous starter's Update then releases the character.
			inChar.myController.myType_Player.currentStageStarter = this;
		}
	}

	private void RemovePlayer (Combatant_Base inChar)
	{	
		PlayersInMe.Remove (inChar);
		if (inChar.HaveController () && inChar.myController.AmType_Player ()) 
		{
			// Clears the link only if it still points here, so leaving an old starter does not
			// wipe a newer one.
			if (inChar.myController.myType_Player.currentStageStarter == this) 
			{
				inChar.myController.myType_Player.currentStageStarter = null;
			}
		}
		if (PlayersInMe.Count == 0) 
		{
			myToggle.SetState(PriteVan.BoolOps.False);
		}
	}

    // Make sure our Label faces the camera
    private void LateUpdate()
    {
        // Aims the label's forward axis from the camera through the label, using the camera's up,
        // so the text reads facing the view.
        MissionName.transform.rotation = Quaternion.LookRotation(MissionName.transform.position - Cam_Main.gameCam.transform.position, Cam_Main.gameCam.transform.up);
    }

    public override string Return_UseDescript()
    {
        // Wraps the stage name in rich-text colour and italics.
        return "Begin <color=#88FF88><i>" + Stage.FullName + "</i></color> ";
    }
}

/*
 * Holds the room's inspector settings, scene references and runtime bookkeeping. The occupant,
 * faction, serial and item sets are filled by GiveToRoom and related methods. Borders, view
 * distance and death heights are computed in Awake and ResetDistanceBox. Static scratch lists are
 * reused by the pickup and interactive queries.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class Room_Main
{
	private HashSet<Factions> teamsInRoom = new HashSet<Factions>();

	[HideInInspector]
	public List<Useable_Object> myUseableObjects = new List<Useable_Object>();

	[Space(10f)]
	public bool ForceSceneStartRoom;

	[HideInInspector]
	public List<Entrance_Base> myEntrances;

	[HideInInspector]
	public List<Effect_Room> myEffects = new List<Effect_Room>();

	[HideInInspector]
	public List<Vehicle_Base> myVehicles;

	[HideInInspector]
	public List<Interactive_Target> myBreakables;

	[HideInInspector]
	public List<Interactive_Main> myInteractives;

	[HideInInspector]
	public List<Person_Repository> myEnterableRepositories;

	[HideInInspector]
	public Deet_Siren[] mySirens;

	private DataAssigner[] myCharacterStarters;

	[HideInInspector]
	public List<Cover_Point> myCoverPoints = new List<Cover_Point>();

	/// <summary>
	/// Every character in the room, kept in step with mySerialNumbers and myOccupantsByFaction by
	/// GiveToRoom and LeaveRoom.
	/// </summary>
	public HashSet<Target_Object> myOccupants = new HashSet<Target_Object>();

	/// <summary>
	/// Serial numbers of occupants that have one; CheckSerialInMe tests against this set.
	/// </summary>
	public HashSet<string> mySerialNumbers = new HashSet<string>();

	[HideInInspector]
	public List<Cutscene.Cutscene_Instance> myCutscenes = new List<Cutscene.Cutscene_Instance>();

	[Tooltip("In Story mode, rooms default to being fully disabled after you pass through them. This leaves them on, such as locker rooms or in Power Play.")]
	public bool disableLockout;

	[Tooltip("Same as above, but place this on a locker room. It will not lock out the room you used to get here.")]
	public bool disableLockoutEntering;

	[Tooltip("Confusing name? Yep. Even if you lock out this room, it still won't disable. Used to keep Cutscene NPCs active once room gets locked out.")]
	public bool keepRoomActiveOnLeave;

	[Tooltip("Room cannot be locked down.")]
	public bool disableEnemyLeaveLock;

	[Tooltip("Lets Arena and Overworld doors lock you in when enemies present, as if in a Story room.")]
	public bool forceEnemyLeaveLock;

	[Tooltip("The room you just left gets locked out, regardless of its lockout rules.")]
	public bool forcePrevRoomLockout;

	[Tooltip("This room won't be considered for a new wave of enemies in ANY stage, including Arena Infiltration stages.")]
	public bool notInfiltrationRoom;

	public Vector3 leewayPosition = new Vector3(1f, 1f, 0f);

	public Vector3 leewayLookAt = new Vector3(1f, 1f, 0f);

	public Vector2 leewayMouse = new Vector3(1f, 1f);

	public float DepthOfFieldMult = 1f;

	[Space(10f)]
	public Camera startCamera;

	public GameObject cameraTarget;

	public float handCamAmount;

	/// <summary>
	/// One of five weapon tracking sets; DespawnAllWeapons clears all of them when no exemptions
	/// are given.
	/// </summary>
	[HideInInspector]
	public HashSet<Item_Held> listWeapons = new HashSet<Item_Held>();

	[HideInInspector]
	public HashSet<Item_Held> listHeld = new HashSet<Item_Held>();

	[HideInInspector]
	public HashSet<Item_Held> listRanged = new HashSet<Item_Held>();

	[HideInInspector]
	public HashSet<Item_Held> listThrown = new HashSet<Item_Held>();

	[HideInInspector]
	public HashSet<Item_Held> listMelee = new HashSet<Item_Held>();

	[HideInInspector]
	public HashSet<Item_Powerup> listPowerups = new HashSet<Item_Powerup>();

	[Space(10f)]
	public GameObject allCharacters;

	public GameObject allItems;

	public GameObject allObstacles;

	public GameObject allDoors;

	public GameObject allInteract;

	public GameObject allWaypoints;

	public GameObject allEvents;

	public GameObject allSounds;

	public GameObject allBackgrounds;

	/// <summary>
	/// Two markers per axis; Awake reads their positions for the room size and border arrays.
	/// </summary>
	public GameObject[] borderX = new GameObject[2];

	public GameObject[] borderZ = new GameObject[2];

	/// <summary>
	/// Toggled by MakeChildrenVisible; destroyed entries are pruned in Awake.
	/// </summary>
	[Tooltip("Objects that are only enabled when room is active, like the Backgrounds \"folder\"")]
	public List<GameObject> ActiveRoomObjects = new List<GameObject>();

	[HideInInspector]
	public List<Camera_Area> myCameraAreas = new List<Camera_Area>();

	[HideInInspector]
	public Transform allPowerups;

	[HideInInspector]
	public Transform allDebris;

	[HideInInspector]
	public Transform allArmatures;

	private List<Effect_CaveIn> CaveinEvents = new List<Effect_CaveIn>();

	private Terrain[] allTerrain;

	private Event_Area_DeadDrop[] allDeadDrops;

	/// <summary>
	/// The lowest of the room origin and every dead drop height.
	/// </summary>
	[HideInInspector]
	public float fallToDeathYPoint;

	/// <summary>
	/// The room origin height plus 2000.
	/// </summary>
	[HideInInspector]
	public float flyToDeathYPoint;

	[HideInInspector]
	public float[] borderX_Positions;

	[HideInInspector]
	public float[] borderZ_Positions;

	[HideInInspector]
	public float myRoomSize;

	[HideInInspector]
	public Vector3 ViewDistanceBox;

	[HideInInspector]
	public float ViewDistance;

	public CaveInEvent CaveInCauses;

	public bool AmBigOutdoors;

	public Material mySkybox;

	public Color myAmbientLight = new Color(0.3f, 0.3f, 0.3f);

	public float fogDensity;

	public Color myFog = new Color(0f, 0f, 0f);

	public FogMode fogMode = FogMode.ExponentialSquared;

	public Vector2 fogLinearStartEnd = new Vector2(0f, 300f);

	[HideInInspector]
	public List<Path_Node> myNodes;

	[HideInInspector]
	public Sniper_Node[] mySniperNodes;

	[HideInInspector]
	public Spawn_Point[] mySpawnPoints;

	[HideInInspector]
	public Vector3[] mySpawnLocations;

	[HideInInspector]
	public List<WaveContainer> myWaves = new List<WaveContainer>();

	[Header("           Infiltration Arena Values")]
	[Space(5f)]
	public List<PatrolPath> PatrolPaths = new List<PatrolPath>();

	public List<Spawn_Point> GuardPoints = new List<Spawn_Point>();

	[HideInInspector]
	public Checkpoint_Start myCheckpoint;

	[Header("           Multiplayer Values")]
	[Space(5f)]
	public bool NoTeammateTeleport;

	/// <summary>
	/// Templates that Awake hides; RoomBecomesFocus makes an active copy of each on every focus.
	/// </summary>
	public GameObject[] Toys_ResetOnReEnter = new GameObject[0];

	/// <summary>
	/// One slot per template, filled on focus and despawned or destroyed on exit.
	/// </summary>
	private GameObject[] Toys_Dupes;

	/// <summary>
	/// Scene time of the last focus, starting at -1 before any focus.
	/// </summary>
	private float myFrameReal_RoomBecameFocus = -1f;

	public BangRecord myLastBangRecord;

	[Range(0f, 2f)]
	public float myAmbientVolume = 1f;

	/// <summary>
	/// A key exists only while the faction has a counted occupant.
	/// </summary>
	public Dictionary<Factions, HashSet<Target_Object>> myOccupantsByFaction = new Dictionary<Factions, HashSet<Target_Object>>();

	[Space(10f)]
	[FMODUnity.EventRef]
	public string myAmbientSound;

	public HashSet<FMODUnity.StudioEventEmitter_Belvelia> allEmitters = new HashSet<FMODUnity.StudioEventEmitter_Belvelia>();

	/// <summary>
	/// Stamp of the latest node-network build; running builds compare against it.
	/// </summary>
	private float myFrame_TimeStarted = -1f;

	private List<Event_Custom> allCustomEvents = new List<Event_Custom>();

	/// <summary>
	/// Handle to the running build, so a new request can stop it.
	/// </summary>
	private System.Collections.IEnumerator coroutine_NodeNetwork;

	[HideInInspector]
	public float camDistance;

	[HideInInspector]
	public float distanceZMod;

	[HideInInspector]
	public bool amLockedOut;

	[Header("      ---------VISIBLE FOR TESTING ONLY---------")]
	[Space(10f)]
	public bool EnemiesPresent;

	/// <summary>
	/// Derived in RefreshFactionPresent, together with EnemiesPresent.
	/// </summary>
	public bool RoomDoorsLocked;

	/// <summary>
	/// The active lockdown component, or null; the BattleRoom clears this itself when it ends.
	/// </summary>
	public BattleRoom LockedDown;

	/// <summary>
	/// Static scratch lists shared by all rooms; the query methods return these same lists.
	/// </summary>
	private static List<Interactive_Main> checkInteractives = new List<Interactive_Main>();

	private static List<Item_Held> checkItems = new List<Item_Held>();

	private static List<Item_Collectible> checkCollectibles = new List<Item_Collectible>();

	private static List<Item_Collectible> checkCollectibles2 = new List<Item_Collectible>();
}

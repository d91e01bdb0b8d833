/*
 * A ScriptableObject asset grouping references: LibraryStorage lists for each asset category, a
 * default character reference with its animator setup, one default StatCard for each StatCard
 * kind, and prefab references grouped as marker swaps and proxy swaps. Header and Space attributes
 * affect only how the inspector lays these out. Any field left unassigned in the asset is null.
 */
using UnityEngine;

public class LibraryStorageCollection : ScriptableObject
{
    //ASSETS =============================================================================
    public LibraryStorage AltCharacters;
    /// <summary>
    /// Each LibraryStorage wraps a List of Object; its ReturnObjectByName returns the first entry
    /// with a matching name, resolving a GameObject to a component when the requested type is not
    /// GameObject, and null otherwise.
    /// </summary>
    public LibraryStorage AltMaterials;
    public LibraryStorage AltParts;

    /// <summary>
    /// Four more category lists that use the same name lookup.
    /// </summary>
    public LibraryStorage Blood;
    public LibraryStorage Flares;
    public LibraryStorage Casings;
    public LibraryStorage Projectiles;

    /// <summary>
    /// Effect lists, looked up by name like the others.
    /// </summary>
    public LibraryStorage DeathEffect;
    public LibraryStorage LifeEffects;

    /// <summary>
    /// Separate lists for animation clips and general effects.
    /// </summary>
    public LibraryStorage AnimClips;
    public LibraryStorage Effects;

    [Header(" == Char Ref ==")]
    public Char_AnimController DefaultCharacterRef;
    public RuntimeAnimatorController DefaultAnimController;
    public Avatar DefaultAnimAvatar;

    [Header(" == Default StatCards ==")]
    public StatCard_Character Default_Character;
    public StatCard_Armor Default_Armor;
    public StatCard_Collectible Default_Collectible;
    public StatCard_Weapon Default_Melee;
    public StatCard_Ranged Default_Ranged;
    public StatCard_Thrown Default_Thrown;
    public StatCard_Ammo Default_Ammo;
    public StatCard_WeaponAddon Default_Addon;
    public StatCard_Corpus Default_Corpus;
    public StatCard_AnimSet Default_AnimSet;
    public StatCard_Chatter Default_Chatter;
    public StatCard_VoiceSet Default_Voice;

    [Header(" == MARKER SWAPS ==")]
    public Path_Node Mrkr_PathNode;
    public Path_Node Mrkr_SniperNode;
    public Spawn_Point Mrkr_SpawPoint;
    public Item_DataAssigner Mrkr_Item;
    public Char_DataAssigner Mrkr_Spawner;
    public Boss_DataAssigner Mrkr_Boss;
    public Squad_DataAssigner Mrkr_Squad;
    public Char_Background Mrkr_BGChar;
    public Camera_Area Zone_Camera;
    public Event_Area_OffLimits Zone_OffLimits;
    public Event_Area_DeadDrop Zone_Dead;
    public Event_Area_Spawn Zone_Spawn;
    public Event_Area Zone_Event;
    public Stage_Starter Mrkr_StageStart;

    [Header(" == PROXY SWAPS ==")]
    public Room_Main Proxy_Room;
    public GameObject Proxy_Playground;
    public UI_Slideshow Proxy_Slideshow;

    [Space(5)]
    public Entrance_Base Proxy_Door_EMPTY;
    public Entrance_Base Proxy_Door_Standard;
    public Entrance_Base Proxy_Door_Enemy;
    public Entrance_Base Proxy_Door_Side;
    public Entrance_Base Proxy_Door_FourthWall;
    public Entrance_Base Proxy_Door_Swing;
    public Entrance_Base Proxy_Door_Heavy;
    public Entrance_Base Proxy_Door_G03LM;
    public Entrance_Base Proxy_Door_Elevator;
    public Entrance_Base Proxy_Door_Garage;
    public Entrance_Base Proxy_Door_Double;
    public Entrance_Base Proxy_Door_Manhole;
    public Entrance_Base Proxy_Door_FloorGrate;
    public Entrance_Base Proxy_Door_Fissure;
    public Entrance_Base Proxy_Door_FissureGlow;
    public Entrance_Base Proxy_Door_Ground;
    public Entrance_Base Proxy_Door_GroundWood;
    public Entrance_Base Proxy_Door_Vent;
    public Entrance_Base Proxy_Door_VentDrop;
    public Entrance_Base Proxy_Door_VentSide;
    public Entrance_Base Proxy_Door_VentFan;
    public Entrance_Base Proxy_Door_ZedFan;
    public Entrance_Base Proxy_Door_Rapel;
    public Entrance_Base Proxy_Door_Transition;
    public Entrance_Base Proxy_Door_Instant_x3;
    public Entrance_Base Proxy_Door_DropIn;
    public Entrance_Base Proxy_Door_DropIn_x5;
    public Entrance_Base Proxy_Door_Launched_x3;
    public Entrance_Base Proxy_Door_Ledge;
    public Entrance_Base Proxy_Door_Ledge_x3;
    public Entrance_Base Proxy_Door_Rail;

    [Space(5)]
    public Cover_Main Proxy_Cover_Barrel; 
    public Cover_Main Proxy_Cover_BarrelFire;
    public Cover_Main Proxy_Cover_Crate1;
    public Cover_Main Proxy_Cover_Crate2;
    public Cover_Main Proxy_Cover_Crate3;
    public Cover_Main Proxy_Cover_Crate4;
    public Cover_Main Proxy_Cover_Pallet;
    public Cover_Main Proxy_Cover_Desk1;
    public Cover_Main Proxy_Cover_Desk2;
    public Cover_Main Proxy_Cover_Counter;
    public Cover_Main Proxy_Cover_Table;
    public Cover_Main Proxy_Cover_Wall1;
    public Cover_Main Proxy_Cover_Wall2;
    public Cover_Main Proxy_Cover_Wall3;
    public Cover_Main Proxy_Cover_Wall4a;
    public Cover_Main Proxy_Cover_Wall4b;
    public Cover_Main Proxy_Cover_Wall4c;
    public Cover_Main Proxy_Cover_CornerR;
    public Cover_Main Proxy_Cover_CornerL;
    
    [Space(5)]
    public Addon_LockerStorage Proxy_Locker_Standard;
    public Addon_LockerStorage Proxy_Locker_Foot;
    public Addon_LockerStorage Proxy_Locker_Short;
    public Addon_LockerStorage Proxy_Locker_Wide;
    public Addon_LockerStorage Proxy_Locker_Peg;

    [Space(5)]
    public Interactive_Main Proxy_Interact_EMPTY;
    public Interactive_Main Proxy_Interact_Ammo;
    public Interactive_Main Proxy_Interact_AmmoGrenade;
    public Interactive_Main Proxy_Interact_AmmoNega;
    public Interactive_Main Proxy_Interact_BoxLift;
    public Interactive_Main Proxy_Interact_Button;
    public Interactive_Main Proxy_Interact_Buttons;
    public Interactive_Main Proxy_Interact_Console1;
    public Interactive_Main Proxy_Interact_Console2;
    public Interactive_Main Proxy_Interact_Console2Blue;
    public Interactive_Main Proxy_Interact_Console3;
    public Interactive_Main Proxy_Interact_Console3Blue;
    public Interactive_Main Proxy_Interact_Console4;
    public Interactive_Main Proxy_Interact_Console5;
    public Interactive_Main Proxy_Interact_Console5Blue;
    public Interactive_Main Proxy_Interact_ConsoleAsylum;
    public Interactive_Main Proxy_Interact_ConsoleOffice;
    public Interactive_Main Proxy_Interact_Elevator;
    public Interactive_Main Proxy_Interact_Laptop;
    public Interactive_Main Proxy_Interact_LeverBig;
    public Interactive_Main Proxy_Interact_Phone;
    public Interactive_Main Proxy_Interact_Ticket;
    public Interactive_Main Proxy_Interact_Viewfinder;
    public Interactive_Main Proxy_Interact_BombsMany;
    public Interactive_Main Proxy_Interact_KeycardBlue;
    public Interactive_Main Proxy_Interact_KeycardGold;
    public Interactive_Main Proxy_Interact_Switch;
    public Interactive_Main Proxy_Interact_Valve;
    public Interactive_Main Proxy_Interact_Monitor;
    public Interactive_Main Proxy_Interact_PaperStack;
    public Interactive_Main Proxy_Interact_Shelf;
    public Interactive_Main Proxy_Interact_Trash;
    public Interactive_Main Proxy_Interact_Cabinet;
    public Interactive_Main Proxy_Interact_MedCabinet;
    public Interactive_Main Proxy_Interact_BombSingle;

    [Space(5)]
    public Toggleable_Main Proxy_Togg_INVIS;
    public Toggleable_Main Proxy_Togg_Spikes;
    public Toggleable_Main Proxy_Togg_Slab;
    public Toggleable_Main Proxy_Togg_Cage;
    public Toggleable_Main Proxy_Togg_Glass;
    public Toggleable_Main Proxy_Togg_Bridge;
    public Toggleable_Main Proxy_Togg_Fanblade;

    [Space(5)]
    public Vehicle_Base Proxy_Seat_HoldingCell;
    public Vehicle_Base Proxy_Seat_MagChamber;
    public Vehicle_Base Proxy_Seat_SleeperBed;
    public Vehicle_Base Proxy_Seat_CloneVat;
    public Vehicle_Base Proxy_Seat_MedBed;
    public Vehicle_Base Proxy_Seat_Stretcher1;
    public Vehicle_Base Proxy_Seat_Stretcher2;
    public Vehicle_Base Proxy_Seat_Cage1;
    public Vehicle_Base Proxy_Seat_Cage2a;
    public Vehicle_Base Proxy_Seat_Cage2b;
}

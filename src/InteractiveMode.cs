/*
 * Runs Playground mode's sandbox menus: spawning squads and weapons, switching the player's
 * character, choosing music, loading stages, setting difficulty and clearing the room. Start
 * caches filtered and sorted lists of characters, Arena careers, weapons, weapon spawn points and
 * stage paths on the instance. The static Event_ methods each open one menu. In each menu, list
 * buttons store the picked payload in an instance field of currentInteractive, and action buttons
 * read that field back. Every static method goes through currentInteractive, which is null until
 * Start runs, so menus must open only after this component has started.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InteractiveMode : MonoBehaviour
{
	/// <summary>
	/// Single live instance reached by all static menu callbacks; Start sets it and OnDestroy
	/// clears it.
	/// </summary>
	private static InteractiveMode currentInteractive;

	/// <summary>
	/// Arena careers whose first core character exists and did not fail to load, sorted by that
	/// character's name; they are offered both as squad members and as characters to become.
	/// </summary>
	private List<Career_Data> foundCareers;

	/// <summary>
	/// Spawnable character cards whose referenced asset name contains "Character_Default"; only
	/// these stat cards appear in the change-character menu.
	/// </summary>
	private List<StatCard_Character> allDudes_Morph;

	private List<StatCard_Character> allDudes_Spawn;

	private List<StatCard_Weapon> allWeapons;

	/// <summary>
	/// Points a stage-spawned weapon is launched from: Spawn_Points, or Path_Nodes when the scene
	/// has no Spawn_Points.
	/// </summary>
	private List<Room_Point> spawn_weapons;

	private List<string> allStagePaths;

	/// <summary>
	/// Holds either a StatCard_Character or a career's Char_Data, so it is typed as object.
	/// </summary>
	protected object selectedUnitSpawn;

	/// <summary>
	/// Pending squad for the spawn menu, capped at 15 by Return_UnitSpawn_CanAdd; the same pick can
	/// be added more than once.
	/// </summary>
	protected List<object> allUnitSpawns = new List<object>();

	/// <summary>
	/// Static because WeaponCat_Select receives only an index and maps it back through this list;
	/// it is rebuilt each time the category menu opens.
	/// </summary>
	private static List<WeaponCategories> allCats;

	protected WeaponCategories selectedWeaponCat;

	protected StatCard_Weapon selectedWeaponSpawn;

	protected object selectedPlayCharacter;

	/// <summary>
	/// Built-in FMOD event paths listed first in the music menu, with "NONE" at the top;
	/// CreateMenu_Music appends events found in the loaded banks.
	/// </summary>
	private static List<string> AllTracks = new List<string>
	{
		"NONE",
		"event:/Music/Renlanex/AAHW",
		"event:/Music/Renlanex/Anesthetize",
		"event:/Music/Renlanex/Asylum",
		"event:/Music/Renlanex/Awful pretty",
		"event:/Music/Renlanex/Bass Thrombosis",
		"event:/Music/Renlanex/Black Clouds",
		"event:/Music/Renlanex/Child of the swamp Zombie",
		"event:/Music/Renlanex/Chorus of the Damned",
		"event:/Music/Renlanex/Dandy",
		"event:/Music/Renlanex/Darkworm",
		"event:/Music/Renlanex/Hankenstien",
		"event:/Music/Renlanex/Hidden",
		"event:/Music/Renlanex/Impermant",
		"event:/Music/Renlanex/Ominous",
		"event:/Music/Renlanex/Passed",
		"event:/Music/Renlanex/Resolution",
		"event:/Music/Renlanex/Space Madness",
		"event:/Music/Renlanex/Swamp Zombies",
		"event:/Music/Renlanex/Tense Unit",
		"event:/Music/Renlanex/The Day Before",
		"event:/Music/Renlanex/Waltzer White",
		"event:/Music/Lanterex/80sCalledBack",
		"event:/Music/Lanterex/blood Bath",
		"event:/Music/Lanterex/blood Son",
		"event:/Music/Lanterex/brimstone",
		"event:/Music/Lanterex/CheesyGymMusicExtended",
		"event:/Music/Lanterex/CheesyMallMusic",
		"event:/Music/Lanterex/Club Hellfire",
		"event:/Music/Lanterex/Club Hellfire Enter Bouncer",
		"event:/Music/Lanterex/Crawler",
		"event:/Music/Lanterex/Darkness Comes",
		"event:/Music/Lanterex/Dead Drop",
		"event:/Music/Lanterex/Deputized",
		"event:/Music/Lanterex/EndingTheme",
		"event:/Music/Lanterex/Enter The Nexus",
		"event:/Music/Lanterex/FunkyPunch",
		"event:/Music/Lanterex/Good Kill A Side",
		"event:/Music/Lanterex/Good Kill B Side",
		"event:/Music/Lanterex/HQ",
		"event:/Music/Lanterex/Induztrial Complex",
		"event:/Music/Lanterex/Just After Midnight",
		"event:/Music/Lanterex/Madmentat",
		"event:/Music/Lanterex/MadnessThemeAmbi",
		"event:/Music/Lanterex/Meltdown",
		"event:/Music/Lanterex/Meltdown Breaks",
		"event:/Music/Lanterex/Murder Room",
		"event:/Music/Lanterex/Murderbot Firmware Update",
		"event:/Music/Lanterex/Netflix and Kill",
		"event:/Music/Lanterex/No Escape",
		"event:/Music/Lanterex/Party Alarm",
		"event:/Music/Lanterex/Rock&Loaded",
		"event:/Music/Lanterex/Shatterdome Madness VIP",
		"event:/Music/Lanterex/Sunfall",
		"event:/Music/Lanterex/Taking Inventory",
		"event:/Music/Lanterex/Thunderground",
		"event:/Music/Lanterex/VictoryLoop",
		"event:/Music/Lanterex/Violator Engine",
		"event:/Music/Lanterex/Vulture Feast",
		"event:/Music/Lanterex/Weird Science",
		"event:/Music/Lanterex/Work of Fiktion"
	};

	protected string selectedTrack;

	/// <summary>
	/// Only scene paths containing this text count as playground stages; the match uses Contains,
	/// not EndsWith.
	/// </summary>
	private static readonly string ValidPlaygroundStageExtension = "_PG.unity";

	protected string selectedStage;

	protected GameDifficulty selectedDifficulty;

	/// <summary>
	/// Removes the component when the current game mode is not Playground.
	/// </summary>
	private void Awake()
	{
		if (Game_Manager.currentGameMode != GameModes.Playground)
		{
			UnityEngine.Object.Destroy(this);
		}
	}

	private void OnDestroy()
	{
		// Clears the static handle only if it still points at this instance, so tearing down an
		// older instance cannot null a newer one.
		if (this == currentInteractive)
		{
			currentInteractive = null;
		}
	}

	private void Start()
	{
		// Set before anything else, because every static menu callback reads through this handle.
		currentInteractive = this;
		// Copies every character card, then keeps only those with CharacterEnabled set.
		allDudes_Spawn = new List<StatCard_Character>(StatCard_Base.ReturnAllCardsByType<StatCard_Character>()).FindAll((StatCard_Character o) => o.CharacterEnabled);
		allDudes_Morph = allDudes_Spawn.FindAll((StatCard_Character o) => o.myRef.name.Contains("Character_Default"));
		// Weapons must be enabled, have a tier valid for the store, and not be sold in the Arcane
		// store.
		allWeapons = new List<StatCard_Weapon>(StatCard_Base.ReturnAllCardsByType<StatCard_Weapon>()).FindAll((StatCard_Weapon o) => o.ItemEnabled && o.TierValidForStore() && o.ForSale != StatCard_Item.Store.Arcane);
		// Career-load debug output is muted only while Arena careers are read, then turned back
		// on.
		Saves_Manager.Debugs_MuteLoadCareer = true;
		// Filters out careers with no core characters, a null first character or a failed format,
		// so later code can index chars_Core[0] and read its name without further checks.
		foundCareers = new List<Career_Data>(Saves_Manager.LoadAllCareers(GameModes.Arena)).FindAll((Career_Data o) => o.chars_Core.Count > 0 && o.chars_Core[0] != null && !o.chars_Core[0].formatFailed);
		Saves_Manager.Debugs_MuteLoadCareer = false;
		// Alphabetical by the first core character's name, using string.CompareTo.
		foundCareers.Sort((Career_Data a, Career_Data b) => a.chars_Core[0].myName.CompareTo(b.chars_Core[0].myName));
		StatCardExtensions.SortCards(allDudes_Spawn);
		StatCardExtensions.SortCards(allDudes_Morph);
		StatCardExtensions.SortCards(allWeapons);
		// Each Spawn_Point is cast to Room_Point so both point types fit one list.
		spawn_weapons = Event_Manager.ReturnObjectsByType<Spawn_Point>().ConvertAll((Spawn_Point o) => (Room_Point)o);
		if (spawn_weapons.Count == 0)
		{
			spawn_weapons = Event_Manager.ReturnObjectsByType<Path_Node>().ConvertAll((Path_Node o) => (Room_Point)o);
		}
		// Takes every scene path known to the mod library and keeps only those containing
		// "_PG.unity".
		allStagePaths = new List<string>(Mod_Manager.Library_ScenesWithBundleNames.Keys);
		allStagePaths.RemoveAll((string o) => !o.Contains(ValidPlaygroundStageExtension));
		// The default chamber is always inserted at index 0, so the list is never empty;
		// CreateMenu_Stages treats index 0 as the default entry.
		allStagePaths.Insert(0, "Assets/Scenes/Mode_Interactive/InteractiveChamber.unity");
	}

	/// <summary>
	/// Each Event_ method is a static entry point that only opens its matching menu.
	/// </summary>
	public static void Event_SpawnUnit()
	{
		CreateMenu_SpawnUnit();
	}

	public static void Event_SpawnWeapon()
	{
		CreateMenu_WeaponCategory();
	}

	public static void Event_PlayCharacter()
	{
		CreateMenu_PlayCharacter();
	}

	public static void Event_Music()
	{
		CreateMenu_Music();
	}

	public static void Event_ClearAll()
	{
		CreateMenu_ClearAll();
	}

	public static void Event_Stages()
	{
		CreateMenu_Stages();
	}

	public static void Event_Difficulty()
	{
		CreateMenu_Difficulty();
	}

	/// <summary>
	/// Every time the menu opens, the pending squad and the selection are reset, so earlier picks
	/// never carry over.
	/// </summary>
	public static void CreateMenu_SpawnUnit()
	{
		currentInteractive.allUnitSpawns.Clear();
		currentInteractive.selectedUnitSpawn = null;
		List<UI_MenuButtons.ButtonInfo> list = new List<UI_MenuButtons.ButtonInfo>();
		list.Add(new UI_MenuButtons.ButtonInfo("Add Unit", UnitSpawn_Add, Return_UnitSpawn_CanAdd));
		list.Add(new UI_MenuButtons.ButtonInfo("SPAWN!", UnitSpawn_Done, Return_UnitSpawn_CanSpawn));
		List<string> list2 = new List<string>();
		list2.Add("Spawn Units");
		list2.Add("Select a unit and click <color=red>Add Unit</color> to add them to a new Squad. Click <color=red>SPAWN!</color> to create the Squad.");
		UI_MenuButtons uI_MenuButtons = UI_MenuButtons.NewMenu(list2, null, list);
		StatCard_Textures statCard_Textures = StatCard_Base.ReturnCardByName<StatCard_Textures>("UI_SquadIcons");
		List<UI_MenuButtons.ListButtonInfo> list3 = new List<UI_MenuButtons.ListButtonInfo>();
		foreach (StatCard_Character allDudes_Spawn in currentInteractive.allDudes_Spawn)
		{
			// TwoShoes characters use the second squad icon and every other faction uses the
			// first; career entries below reuse the second icon.
			Sprite sprite = ((allDudes_Spawn.DefaultFaction == Factions.TwoShoes) ? statCard_Textures.Sprites1[1] : statCard_Textures.Sprites1[0]);
			// Tint runs from white toward red by level over 20: level 10 gives halfway. Color.Lerp
			// clamps, so level 20 and above is fully red.
			Color color = Color.Lerp(Color.white, Color.red, (float)allDudes_Spawn.Level / 20f);
			// TwoShoes is labelled "Player"; any other faction shows its enum name.
			string text = ((allDudes_Spawn.DefaultFaction == Factions.TwoShoes) ? "Player" : Storage_GameAssets.ReturnEnumName<Factions>((int)allDudes_Spawn.DefaultFaction));
			List<string> list4 = new List<string>();
			list4.Add(ColorIfModded(allDudes_Spawn.FullName, allDudes_Spawn) + "  <size=16><i><color=-red>" + text + "</color></i></size>");
			list4.Add("[" + text + "]");
			// The card itself is the payload that UnitSpawn_Select receives when this row is
			// picked.
			UI_MenuButtons.ListButtonInfo item = new UI_MenuButtons.ListButtonInfo(list4, null, new UI_MenuButtons.SpriteInfo(sprite, color), UnitSpawn_Select, null, allDudes_Spawn);
			list3.Add(item);
		}
		foreach (Career_Data foundCareer in currentInteractive.foundCareers)
		{
			List<string> list5 = new List<string>();
			list5.Add(foundCareer.chars_Core[0].myName + "  <size=16><i><color=-red>[ARENA]</color></i></size>");
			list5.Add("[ARENA]");
			// Career rows pass their first core Char_Data as the payload and get a green tint, so
			// UnitSpawn_Done can tell them apart by type.
			UI_MenuButtons.ListButtonInfo item2 = new UI_MenuButtons.ListButtonInfo(list5, null, new UI_MenuButtons.SpriteInfo(statCard_Textures.Sprites1[1], new Color(0.1f, 1f, 0.1f, 1f)), UnitSpawn_Select, null, foundCareer.chars_Core[0]);
			list3.Add(item2);
		}
		uI_MenuButtons.AddFeature_CloseButton();
		uI_MenuButtons.AddFeature_List(list3);
		uI_MenuButtons.Modify_Height(800);
	}

	/// <summary>
	/// Only a toggle-on updates the selection; a toggle-off leaves the previous pick in place.
	/// </summary>
	public static void UnitSpawn_Select(object inTarget, bool inToggle)
	{
		if (inToggle)
		{
			currentInteractive.selectedUnitSpawn = inTarget;
		}
	}

	/// <summary>
	/// Add is allowed only with a pick in hand and fewer than 15 queued units.
	/// </summary>
	public static bool Return_UnitSpawn_CanAdd()
	{
		if (currentInteractive.selectedUnitSpawn == null)
		{
			return false;
		}
		if (currentInteractive.allUnitSpawns.Count >= 15)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Appends the current pick and returns false. The menu gates this button with
	/// Return_UnitSpawn_CanAdd, which rejects a null pick.
	/// </summary>
	public static bool UnitSpawn_Add()
	{
		currentInteractive.allUnitSpawns.Add(currentInteractive.selectedUnitSpawn);
		return false;
	}

	public static bool Return_UnitSpawn_CanSpawn()
	{
		return currentInteractive.allUnitSpawns.Count > 0;
	}

	/// <summary>
	/// Builds one new squad with Factions.None, spawns each queued unit into it, then empties the
	/// queue and returns true.
	/// </summary>
	public static bool UnitSpawn_Done()
	{
		Char_Data newData = null;
		Squad_Main item = Squad_Main.CreateSquad(Factions.None);
		foreach (object allUnitSpawn in currentInteractive.allUnitSpawns)
		{
			// Stat cards become freshly created characters; career Char_Data goes through the
			// branch below.
			if (allUnitSpawn.GetType().IsAssignableFrom(typeof(StatCard_Character)))
			{
				newData = Char_Data.CreateCharacter(allUnitSpawn as StatCard_Character);
			}
			else if (allUnitSpawn.GetType().IsAssignableFrom(typeof(Char_Data)))
			{
				// A deep clone is converted rather than the career's stored data, so the same
				// career character can be spawned many times.
				newData = Saves_Manager.DeepClone((Char_Data)allUnitSpawn);
				Char_Data.ConvertFromStorage(newData, ((Char_Data)allUnitSpawn).myCareer, showDebug: false);
			}
			if (newData != null)
			{
				// Spawning uses entrances not marked disableSpawn. Entrances the character meets
				// the vocation requirements for are preferred, and any enabled entrance is used
				// when none match.
				List<Entrance_Base> list = new List<Entrance_Base>(Cam_Main.currentRoom.myEntrances).FindAll((Entrance_Base o) => !o.disableSpawn);
				List<Entrance_Base> list2 = list.FindAll((Entrance_Base o) => o.ReturnMeetVocationRequirements(newData));
				Entrance_Base thisEntrance = ((list2.Count > 0) ? PriteVan.RandomElement(list2) : PriteVan.RandomElement(list));
				// After the default weapons are assigned, an empty-handed unit with a real weapon
				// preference gets a random Arena wave weapon within three levels of its own. For
				// example, level 10 draws from levels 7 to 13.
				Wave_Generator.AssignAllDefaultWeapons(newData);
				if (!newData.ReturnHoldingAnyItem() && newData.myWeaponPreference != WeaponCategories.None && newData.myWeaponPreference != WeaponCategories.Unarmed)
				{
					List<StatCard_Weapon> list3 = Catalog_Weapons.ReturnWaveWeapons_ArenaOnly(newData.myLevel - 3, newData.myLevel + 3);
					if (list3.Count > 0)
					{
						newData.HoldItem(0, 0, PriteVan.RandomElement(list3).GenerateMe() as Item_Data_Held);
					}
				}
				// Each unit is spawned as an NPC, added to the squad, and put straight into combat
				// alert.
				Combatant_Base combatant_Base = Spawn_Manager.SpawnCharacterToEntrance(newData, thisEntrance, Controller_Base.ControllerType.NPC);
				item.AddMember(combatant_Base.myData);
				Controller_Base.SetAlertStatus(combatant_Base.myController, AI_Wakeup.AlertStatus.Combat);
			}
		}
		currentInteractive.allUnitSpawns.Clear();
		return true;
	}

	/// <summary>
	/// Categories are read from the WeaponCategories enum without Unarmed and None; each row's
	/// payload is its index into allCats.
	/// </summary>
	public static void CreateMenu_WeaponCategory()
	{
		List<string> list = new List<string>();
		list.Add("Spawn Weapons");
		list.Add("Select a category.");
		UI_MenuButtons uI_MenuButtons = UI_MenuButtons.NewMenu(list);
		Sprite sprite = StatCard_Base.ReturnCardByName<StatCard_Textures>("UI_ActionIcons").Sprites1[3];
		allCats = new List<WeaponCategories>(PriteVan.ReturnEnumArray<WeaponCategories>());
		allCats.RemoveAll((WeaponCategories o) => o == WeaponCategories.Unarmed || o == WeaponCategories.None);
		List<UI_MenuButtons.ListButtonInfo> list2 = new List<UI_MenuButtons.ListButtonInfo>();
		for (int i = 0; i < allCats.Count; i++)
		{
			// Tint runs from white toward yellow by index over count. With 10 categories, row 5 is
			// halfway and the last row is 90 percent yellow.
			Color color = Color.Lerp(Color.white, Color.yellow, (float)i * 1f / (float)allCats.Count);
			List<string> list3 = new List<string>();
			list3.Add(allCats[i].ToString());
			UI_MenuButtons.ListButtonInfo item = new UI_MenuButtons.ListButtonInfo(list3, null, new UI_MenuButtons.SpriteInfo(sprite, color), WeaponCat_Select, null, i);
			list2.Add(item);
		}
		uI_MenuButtons.AddFeature_CloseButton();
		uI_MenuButtons.AddFeature_List(list2);
		uI_MenuButtons.Modify_Height(800);
	}

	public static void WeaponCat_Select(object inTarget, bool inToggle)
	{
		if (inToggle)
		{
			// The index payload is mapped back to a category, then this menu closes and the weapon
			// list opens for that category.
			currentInteractive.selectedWeaponCat = allCats[(int)inTarget];
			UI_MenuButtons.CloseCurrentMenu();
			CreateMenu_SpawnWeapon();
		}
	}

	/// <summary>
	/// Clears the previous weapon pick and lists only cached weapons in the chosen category; both
	/// action buttons stay disabled until a weapon is selected.
	/// </summary>
	public static void CreateMenu_SpawnWeapon()
	{
		currentInteractive.selectedWeaponSpawn = null;
		List<UI_MenuButtons.ButtonInfo> list = new List<UI_MenuButtons.ButtonInfo>();
		list.Add(new UI_MenuButtons.ButtonInfo("Mine!", WeaponSpawn_SpawnMe, Return_WeaponSpawn_CanSpawn));
		list.Add(new UI_MenuButtons.ButtonInfo("Stage", WeaponSpawn_SpawnStage, Return_WeaponSpawn_CanSpawn));
		List<string> list2 = new List<string>();
		list2.Add("Spawn Weapons");
		list2.Add("Select a weapon, and spawn it either into your\nhands or into the stage.");
		UI_MenuButtons uI_MenuButtons = UI_MenuButtons.NewMenu(list2, null, list);
		Sprite sprite = StatCard_Base.ReturnCardByName<StatCard_Textures>("UI_ActionIcons").Sprites1[3];
		List<StatCard_Weapon> list3 = currentInteractive.allWeapons.FindAll((StatCard_Weapon o) => o.Category == currentInteractive.selectedWeaponCat);
		List<UI_MenuButtons.ListButtonInfo> list4 = new List<UI_MenuButtons.ListButtonInfo>();
		foreach (StatCard_Weapon item2 in list3)
		{
			// Tint runs white to red by tier over 20, the same scale used for character levels.
			Color color = Color.Lerp(Color.white, Color.red, (float)item2.Tier / 20f);
			List<string> list5 = new List<string>();
			list5.Add(ColorIfModded(item2.FullName, item2));
			list5.Add("[" + item2.Category + "]");
			UI_MenuButtons.ListButtonInfo item = new UI_MenuButtons.ListButtonInfo(list5, null, new UI_MenuButtons.SpriteInfo(sprite, color), WeaponSpawn_Select, null, item2);
			list4.Add(item);
		}
		uI_MenuButtons.AddFeature_CloseButton();
		uI_MenuButtons.AddFeature_List(list4);
		uI_MenuButtons.Modify_Height(800);
	}

	public static bool Return_WeaponSpawn_CanSpawn()
	{
		return currentInteractive.selectedWeaponSpawn != null;
	}

	public static void WeaponSpawn_Select(object inTarget, bool inToggle)
	{
		if (inToggle)
		{
			currentInteractive.selectedWeaponSpawn = inTarget as StatCard_Weapon;
		}
	}

	/// <summary>
	/// Gives the weapon straight to player one. Grenade-slot thrown weapons go to the thrown slot
	/// and everything else to hand slot 0,0. Returns false like Add Unit.
	/// </summary>
	public static bool WeaponSpawn_SpawnMe()
	{
		if (currentInteractive.selectedWeaponSpawn == null)
		{
			return false;
		}
		Item_Data_Held item_Data_Held = Catalog_Weapons.GenerateWeapon(currentInteractive.selectedWeaponSpawn);
		if (item_Data_Held.AmType_Thrown() && (item_Data_Held as Item_Data_RangedWeapon).amGrenadeSlot)
		{
			Char_DataAssigner.GiveThrownToCharacter(item_Data_Held as Item_Data_RangedWeapon, Controller_Base.PlayerOne);
		}
		else
		{
			Char_DataAssigner.GiveItemToCharacter(item_Data_Held, Controller_Base.PlayerOne, 0, 0);
		}
		return false;
	}

	/// <summary>
	/// Drops the weapon at a random cached spawn point in player one's room and flings it. It gets
	/// 15 to 25 units of speed along the point's forward direction, plus a random facing offset
	/// scaled by 5, plus random spin.
	/// </summary>
	public static bool WeaponSpawn_SpawnStage()
	{
		if (currentInteractive.selectedWeaponSpawn == null)
		{
			return false;
		}
		Room_Point room_Point = PriteVan.RandomElement(currentInteractive.spawn_weapons);
		Item_Held item_Held = Item_Held.CreateHeld(Catalog_Weapons.GenerateWeapon(currentInteractive.selectedWeaponSpawn), room_Point.myPosition, Quaternion.identity, Controller_Base.PlayerOne.myRoom);
		item_Held.myRigidbody.velocity += room_Point.transform.forward * PriteVan.randNum(15, 25) + PriteVan.randFacingVect() * 5f;
		item_Held.myRigidbody.angularVelocity += PriteVan.randVect(50);
		return false;
	}

	/// <summary>
	/// Clears the previous pick, then lists the "Character_Default" cards followed by Arena career
	/// characters; "Do Me Up" stays disabled until something is picked.
	/// </summary>
	public static void CreateMenu_PlayCharacter()
	{
		currentInteractive.selectedPlayCharacter = null;
		List<UI_MenuButtons.ButtonInfo> list = new List<UI_MenuButtons.ButtonInfo>();
		list.Add(new UI_MenuButtons.ButtonInfo("Do Me Up", PlayCharacter_Done, Return_PlayCharacter_CanSpawn));
		List<string> list2 = new List<string>();
		list2.Add("Change Characters");
		list2.Add("Select a Character to become.");
		UI_MenuButtons uI_MenuButtons = UI_MenuButtons.NewMenu(list2, null, list);
		StatCard_Textures statCard_Textures = StatCard_Base.ReturnCardByName<StatCard_Textures>("UI_SquadIcons");
		List<UI_MenuButtons.ListButtonInfo> list3 = new List<UI_MenuButtons.ListButtonInfo>();
		foreach (StatCard_Character allDudes_Morph in currentInteractive.allDudes_Morph)
		{
			Sprite sprite = ((allDudes_Morph.DefaultFaction == Factions.TwoShoes) ? statCard_Textures.Sprites1[1] : statCard_Textures.Sprites1[0]);
			Color color = Color.Lerp(Color.white, Color.red, (float)allDudes_Morph.Level / 20f);
			string arg = Storage_GameAssets.ReturnEnumName<Factions>((int)allDudes_Morph.DefaultFaction);
			List<string> list4 = new List<string>();
			list4.Add(ColorIfModded(allDudes_Morph.FullName, allDudes_Morph));
			list4.Add("[" + arg + "]");
			UI_MenuButtons.ListButtonInfo item = new UI_MenuButtons.ListButtonInfo(list4, null, new UI_MenuButtons.SpriteInfo(sprite, color), PlayCharacter_Select, null, allDudes_Morph);
			list3.Add(item);
		}
		foreach (Career_Data foundCareer in currentInteractive.foundCareers)
		{
			List<string> list5 = new List<string>();
			list5.Add(foundCareer.chars_Core[0].myName);
			list5.Add("[ARENA]");
			UI_MenuButtons.ListButtonInfo item2 = new UI_MenuButtons.ListButtonInfo(list5, null, new UI_MenuButtons.SpriteInfo(statCard_Textures.Sprites1[1], new Color(0.1f, 1f, 0.1f, 1f)), PlayCharacter_Select, null, foundCareer.chars_Core[0]);
			list3.Add(item2);
		}
		uI_MenuButtons.AddFeature_CloseButton();
		uI_MenuButtons.AddFeature_List(list3);
		uI_MenuButtons.Modify_Height(800);
	}

	public static void PlayCharacter_Select(object inTarget, bool inToggle)
	{
		if (inToggle)
		{
			currentInteractive.selectedPlayCharacter = inTarget;
		}
	}

	public static bool Return_PlayCharacter_CanSpawn()
	{
		return currentInteractive.selectedPlayCharacter != null;
	}

	/// <summary>
	/// Morphs player one either from a stat card or from a career's Char_Data, chosen by the
	/// runtime type of the pick. The player's resulting data is then written into the current
	/// career's first core slot.
	/// </summary>
	public static bool PlayCharacter_Done()
	{
		if (currentInteractive.selectedPlayCharacter.GetType().IsAssignableFrom(typeof(StatCard_Character)))
		{
			Controller_Base.PlayerOne.MorphCombatant((StatCard_Character)currentInteractive.selectedPlayCharacter, false);
		}
		else
		{
			Controller_Base.PlayerOne.MorphCombatant((Char_Data)currentInteractive.selectedPlayCharacter, false, false, false, true);
		}
		Game_Manager.currentCareer.chars_Core[0] = Controller_Base.PlayerOne.myData;
		return true;
	}

	/// <summary>
	/// Mod-supplied cards get coloured rich text: orange #FF9944 when AmNewCard is set, yellow
	/// otherwise. For example, "Axe" becomes "&lt;color=yellow&gt;Axe&lt;/color&gt;". Other cards
	/// return the text unchanged.
	/// </summary>
	private static string ColorIfModded(string inText, StatCard_Base inCard)
	{
		if (inCard.AmMadCard)
		{
			return "<color=" + (inCard.AmNewCard ? ("#FF9944" + ">") : "yellow>") + inText + "</color>";
		}
		return inText;
	}

	/// <summary>
	/// Lists the built-in tracks followed by bank events matching "/Music/". The two sources are
	/// not de-duplicated, so a path found in both shows up twice.
	/// </summary>
	public static void CreateMenu_Music()
	{
		currentInteractive.selectedTrack = null;
		List<UI_MenuButtons.ButtonInfo> list = new List<UI_MenuButtons.ButtonInfo>();
		list.Add(new UI_MenuButtons.ButtonInfo("Play", Music_Play, Return_Music_CanPlay));
		List<string> list2 = new List<string>();
		list2.Add("Music Select");
		list2.Add("Pick a track to play it.");
		UI_MenuButtons uI_MenuButtons = UI_MenuButtons.NewMenu(list2, null, list);
		List<UI_MenuButtons.ListButtonInfo> list3 = new List<UI_MenuButtons.ListButtonInfo>();
		List<string> list4 = new List<string>(AllTracks);
		list4.AddRange(FMOD_BankReader.ReturnMatchingEvents("/Music/"));
		foreach (string item2 in list4)
		{
			List<string> list5 = new List<string>();
			// Labels drop the "event:/Music/" prefix and turn folders into "Folder: ":
			// "event:/Music/Lanterex/Sunfall" shows as "Lanterex: Sunfall"; "NONE" is shown
			// unchanged.
			list5.Add(item2.Replace("event:/Music/", "").Replace("/", ": "));
			// The full event path is the payload; only the label is shortened.
			UI_MenuButtons.ListButtonInfo item = new UI_MenuButtons.ListButtonInfo(list5, null, new UI_MenuButtons.SpriteInfo(null, Color.clear), Music_Select, null, item2);
			list3.Add(item);
		}
		uI_MenuButtons.AddFeature_CloseButton();
		uI_MenuButtons.AddFeature_List(list3);
		uI_MenuButtons.Modify_Height(800);
	}

	public static bool Return_Music_CanPlay()
	{
		return currentInteractive.selectedTrack != null;
	}

	public static void Music_Select(object inTarget, bool inToggle)
	{
		if (inToggle)
		{
			currentInteractive.selectedTrack = inTarget as string;
		}
	}

	/// <summary>
	/// Plays the picked event as music at 1f and returns false.
	/// </summary>
	public static bool Music_Play()
	{
		if (currentInteractive.selectedTrack == null)
		{
			return false;
		}
		Music_Manager.PlayTrack(currentInteractive.selectedTrack, Music_Manager.TrackTypes.Music, 1f);
		return false;
	}

	public static void CreateMenu_Stages()
	{
		currentInteractive.selectedStage = null;
		List<UI_MenuButtons.ButtonInfo> list = new List<UI_MenuButtons.ButtonInfo>();
		// Start always inserts the default chamber, so this check passes and the Load button is
		// added.
		if (currentInteractive.allStagePaths.Count > 0)
		{
			list.Add(new UI_MenuButtons.ButtonInfo("Load", Stage_Load, () => currentInteractive.selectedStage != null));
		}
		List<string> list2 = new List<string>();
		list2.Add("Custom Stages");
		list2.Add("Pick a stage from your enabled mods.");
		UI_MenuButtons uI_MenuButtons = UI_MenuButtons.NewMenu(list2, null, list);
		StatCard_Textures statCard_Textures = StatCard_Base.ReturnCardByName<StatCard_Textures>("UI_SquadIcons");
		List<UI_MenuButtons.ListButtonInfo> list3 = new List<UI_MenuButtons.ListButtonInfo>();
		foreach (string item3 in currentInteractive.allStagePaths)
		{
			// A row is the default entry when its path string equals the first path; it is
			// labelled "Default Chamber" and is the only row with an icon.
			bool flag = item3 == currentInteractive.allStagePaths[0];
			string text = (flag ? "Default Chamber" : ModScene.ConvertPathToDisplay(item3));
			List<string> list4 = new List<string>();
			list4.Add(text);
			UI_MenuButtons.ListButtonInfo item = new UI_MenuButtons.ListButtonInfo(list4, null, flag ? new UI_MenuButtons.SpriteInfo(statCard_Textures.Sprites1[1], Color.white) : new UI_MenuButtons.SpriteInfo(null, Color.clear), Stage_Select, null, item3);
			list3.Add(item);
		}
		uI_MenuButtons.AddFeature_CloseButton();
		uI_MenuButtons.AddFeature_List(list3);
		uI_MenuButtons.Modify_Height(800);
	}

	public static void Stage_Select(object inTarget, bool inToggle)
	{
		if (inToggle)
		{
			currentInteractive.selectedStage = inTarget as string;
		}
	}

	/// <summary>
	/// Loads the picked scene with a side-wipe transition. The Load button is enabled only once a
	/// stage has been selected.
	/// </summary>
	public static bool Stage_Load()
	{
		Game_Manager.GameTransitions.LoadScene(currentInteractive.selectedStage, Transitions_Main.TransitionType.WipeSide);
		return true;
	}

	/// <summary>
	/// The list has one row per difficulty from Stage_Manager. Each icon is picked by the
	/// difficulty's enum value used as a sprite index.
	/// </summary>
	public static void CreateMenu_Difficulty()
	{
		List<UI_MenuButtons.ButtonInfo> list = new List<UI_MenuButtons.ButtonInfo>();
		// Apply has no enable check. If nothing is picked, it applies whatever selectedDifficulty
		// last held, which starts at the enum's zero value.
		list.Add(new UI_MenuButtons.ButtonInfo("Apply", Difficulty_Apply));
		List<string> list2 = new List<string>();
		list2.Add("Set Difficulty");
		list2.Add("<color=#FFB545>*CAUTION*</color> Difficulty requires a scene reload!");
		UI_MenuButtons uI_MenuButtons = UI_MenuButtons.NewMenu(list2, null, list);
		List<UI_MenuButtons.ListButtonInfo> list3 = new List<UI_MenuButtons.ListButtonInfo>();
		StatCard_Textures statCard_Textures = StatCard_Base.ReturnCardByName<StatCard_Textures>("UI_DifficultyIcons");
		foreach (GameDifficulty item2 in Stage_Manager.ReturnDifficultyArray())
		{
			List<string> list4 = new List<string>();
			list4.Add("     " + Stage_Manager.ReturnDifficultyName[item2]);
			UI_MenuButtons.ListButtonInfo item = new UI_MenuButtons.ListButtonInfo(list4, null, new UI_MenuButtons.SpriteInfo(statCard_Textures.Sprites1[(int)item2], Stage_Manager.ReturnDifficultyColor_Select(item2)), Difficulty_Select, null, item2, UI_MenuButtons.ButtonStyle.Medium);
			list3.Add(item);
		}
		uI_MenuButtons.AddFeature_CloseButton();
		uI_MenuButtons.AddFeature_List(list3);
		uI_MenuButtons.Modify_Height(400);
	}

	public static void Difficulty_Select(object inTarget, bool inToggle)
	{
		if (inToggle)
		{
			currentInteractive.selectedDifficulty = (GameDifficulty)inTarget;
		}
	}

	/// <summary>
	/// Sets the difficulty and then restarts the level, matching the menu's warning that a reload
	/// is required.
	/// </summary>
	public static bool Difficulty_Apply()
	{
		Debug.Log("Difficulty Set to " + currentInteractive.selectedDifficulty);
		Stage_Manager.SetDifficulty(currentInteractive.selectedDifficulty);
		Game_Manager.GameTransitions.RestartLevel();
		return true;
	}

	/// <summary>
	/// A confirmation menu whose "Nope" button carries no action.
	/// </summary>
	public static void CreateMenu_ClearAll()
	{
		List<UI_MenuButtons.ButtonInfo> list = new List<UI_MenuButtons.ButtonInfo>();
		list.Add(new UI_MenuButtons.ButtonInfo("Yup", ClearAll_DoIt));
		list.Add(new UI_MenuButtons.ButtonInfo("Nope"));
		List<string> list2 = new List<string>();
		list2.Add("Clear Everything");
		list2.Add("Are you sure you want to clear out all\nweapons, characters, and crap across the stage?");
		UI_MenuButtons.NewMenu(list2, null, list).AddFeature_CloseButton();
	}

	/// <summary>
	/// Clears characters and then decals, casings, splats and debris through Decay_Manager. It then
	/// removes every room occupant except player one and despawns every held item in the room not
	/// owned by player one.
	/// </summary>
	public static bool ClearAll_DoIt()
	{
		Decay_Manager.ClearAll_Character();
		Debug.Log("CLEAR ALL: Test 0");
		Decay_Manager.ClearAll_Holes();
		Decay_Manager.ClearAll_Casing();
		Decay_Manager.ClearAll_Splats();
		Decay_Manager.ClearAll_Debris();
		Debug.Log("CLEAR ALL: Test 1");
		// The loop works on a filtered copy of the occupants, so it is unaffected if removal
		// changes myOccupants.
		foreach (Target_Object item in new List<Target_Object>(Cam_Main.currentRoom.myOccupants).FindAll((Target_Object o) => o != Controller_Base.PlayerOne))
		{
			item.RemoveFromGame();
		}
		Debug.Log("CLEAR ALL: Test 2");
		foreach (Item_Held item2 in new List<Item_Held>(Cam_Main.currentRoom.GetComponentsInChildren<Item_Held>()).FindAll((Item_Held o) => o.myOwner != Controller_Base.PlayerOne))
		{
			item2.DeSpawn();
		}
		Debug.Log("CLEAR ALL: DONE");
		return true;
	}
}

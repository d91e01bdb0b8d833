using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scene pieces tests share (prefabs and cards are engine data, so tests build them): import with
// `using static SceneBuilder;`. Stage() gives a booted stage with a game camera and a focused room.
public static class SceneBuilder
{
	// Prefabs are engine assets that never wake: they sit under an inactive holder; their copies do.
	public static GameObject Asset(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(new GameObject("Assets").transform, false);
		go.transform.parent.gameObject.SetActive(false);
		return go;
	}

	public static GameObject Child(GameObject parent, string name, Vector3 at)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent.transform, false);
		g.transform.position = at;
		return g;
	}

	public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0) => Child(parent, name, new Vector3(x, y, z));

	public static T Card<T>(string name) where T : ScriptableObject
	{
		T card = ScriptableObject.CreateInstance<T>();
		card.name = name;
		return card;
	}

	// A UI prefab's references as the inspector sets them: each empty UI field gets a child with that component;
	// a reference store gets five of each kind and one nested store.
	public static T Fill<T>(T c, int depth = 1) where T : Component
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			if (f.GetValue(c) is UnityEngine.Object o && o)
				continue;
			if (t == typeof(GameObject))
				f.SetValue(c, Child(c.gameObject, f.Name));
			else if (t == typeof(UI_Ref_Storage) && depth > 0)
				f.SetValue(c, Fill(Ref(c.gameObject, f.Name), depth - 1));
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && t != typeof(Transform) && t != typeof(RectTransform))
				f.SetValue(c, Child(c.gameObject, f.Name).AddComponent(t));
		}
		if (c is UI_Ref_Storage refs)
		{
			refs.Text = new List<Text>(); refs.Images = new List<Image>(); refs.RawImages = new List<RawImage>(); refs.Buttons = new List<Button>();
			refs.Animators = new List<Animator>(); refs.Transforms = new List<RectTransform>(); refs.StatCards = new List<StatCard_Base>(); refs.AdditionalRefs = new List<UI_Ref_Storage>();
			for (int i = 0; i < 5; i++)
			{
				Text text = Child(c.gameObject, "T" + i).AddComponent<Text>();
				text.gameObject.AddComponent<LayoutElement>();
				refs.Text.Add(text);
				refs.Images.Add(Child(c.gameObject, "I" + i).AddComponent<Image>());
				refs.RawImages.Add(Child(c.gameObject, "R" + i).AddComponent<RawImage>());
				refs.Buttons.Add(Child(c.gameObject, "B" + i).AddComponent<Button>());
				refs.Animators.Add(Child(c.gameObject, "A" + i).AddComponent<Animator>());
				refs.Transforms.Add(Child(c.gameObject, "X" + i).AddComponent<Image>().rectTransform);
				refs.StatCards.Add(Card<StatCard_Textures>("Icons"));
				if (depth > 0)
					refs.AdditionalRefs.Add(Fill(Ref(c.gameObject, "Ref" + i), depth - 1));
			}
		}
		return c;
	}

	public static UI_Ref_Storage Ref(GameObject parent, string name)
	{
		GameObject g = Child(parent, name);
		g.AddComponent<Image>();
		return g.AddComponent<UI_Ref_Storage>();
	}

	public static T UI<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

	// A popup prefab as the player's Resources hold it (UI/UI_Popup_<type>, its references filled), loaded into the
	// game's popup table as the game does; the type's own entry is this prefab.
	public static GameObject PopupPrefab(UI_Popup.PopupType type = UI_Popup.PopupType.Simple)
	{
		GameObject prefab = Asset("UI_Popup_" + type);
		UI_Popup p = prefab.AddComponent<UI_Popup>();
		p.myCanvas = prefab.AddComponent<Canvas>();
		Fill(p);
		p.imageAssets = new[] { p.myFrame, p.myBG };
		EngineLoop.Assets["UI/UI_Popup_" + type] = prefab;
		UI_Popup.DefinePopups();
		UI_Popup.Default_Popups[type] = prefab;
		return prefab;
	}

	// A screen transition prefab; its animation would call RunTask_Ready, which loads the scene.
	public static void TransitionPrefab(Transitions_Main.TransitionType type = Transitions_Main.TransitionType.FadeOut)
	{
		GameObject fade = Asset("Trans_" + type);
		fade.AddComponent<Canvas>();
		fade.AddComponent<Transitions_Main>().myAnimators = new Transition_AnimatorEvent[0];
		EngineLoop.Assets["Effects/Transitions/Trans_" + type] = fade;
	}

	// A character prefab as the engine holds it: the rig's bones, pivots and hit parts Char_AnimController reads.
	public static GameObject CharacterPrefab(string name = "DudePrefab")
	{
		GameObject root = Asset(name);
		root.tag = "Character";
		root.AddComponent<Rigidbody>();
		root.AddComponent<CapsuleCollider>();
		Char_AnimController a = root.AddComponent<Char_AnimController>();
		a.myAnim = root.AddComponent<Animator>();
		Transform B(string n, Transform parent, bool body = true)
		{
			GameObject go = Child(parent.gameObject, n);
			if (body)
			{
				go.AddComponent<Rigidbody>();
				go.AddComponent<BoxCollider>();
			}
			return go.transform;
		}
		a.myRoot = B("Root", B("Armature", root.transform, false), false);
		a.myHips = B("Hips", a.myRoot);
		a.myAbdomen = B("Abdomen", a.myHips);
		a.myChest = B("Chest", a.myAbdomen);
		a.myHead = B("Head", a.myChest);
		a.coreRigidbody = a.myHips.GetComponent<Rigidbody>();
		a.myUpArm_R = B("UpArmR", a.myChest); a.myLowArm_R = B("LowArmR", a.myUpArm_R);
		a.myUpArm_L = B("UpArmL", a.myChest); a.myLowArm_L = B("LowArmL", a.myUpArm_L);
		a.myUpLeg_R = B("UpLegR", a.myHips); a.myLowLeg_R = B("LowLegR", a.myUpLeg_R);
		a.myUpLeg_L = B("UpLegL", a.myHips); a.myLowLeg_L = B("LowLegL", a.myUpLeg_L);
		a.myHands = new[] { B("HandR", a.myLowArm_R), B("HandL", a.myLowArm_L) };
		a.myFeet = new[] { B("FootR", a.myLowLeg_R), B("FootL", a.myLowLeg_L) };
		Transform c = a.myChest, h = a.myHips, r = a.myHands[0], l = a.myHands[1];
		a.myFinger1_R = B("F1R", r, false); a.myFinger2_R = B("F2R", r, false); a.myThumb_R = B("ThR", r, false);
		a.myFinger1_L = B("F1L", l, false); a.myFinger2_L = B("F2L", l, false); a.myThumb_L = B("ThL", l, false);
		a.SnapWeapon = new[] { B("SnapR", r, false), B("SnapL", l, false) };
		a.mySide = new[] { B("SideR", h, false), B("SideL", h, false) };
		a.myPivot1hR = B("P1R", c, false); a.myPivot1hL = B("P1L", c, false); a.myPivot2h = B("P2", c, false);
		a.myPocketR = B("PocketR", h, false); a.myPocketL = B("PocketL", h, false);
		a.myPivotReloadR = B("ReloadR", c, false); a.myPivotReloadL = B("ReloadL", c, false);
		a.myMeleeR = B("MeleeR", c, false); a.myMeleeL = B("MeleeL", c, false); a.myMelee2H = B("Melee2H", c, false);
		a.myShield = B("Shield", a.myLowArm_L, false); a.myStableR = B("StableR", c, false);
		a.myCarried = B("Carried", c, false); a.myBack = B("Back", c, false);
		a.myThrown = B("Thrown", r, false); a.myBigThrown = B("BigThrown", c, false);
		GameObject mesh = Child(root, "Body");
		Part_BodyPart part = mesh.AddComponent<Part_BodyPart>();
		part.myPart = ModelParts.Body;
		part.AmDefaultPart = true;
		part.mySMRs = new[] { mesh.AddComponent<SkinnedMeshRenderer>() };
		a.allBodyParts = new[] { part };
		foreach (Transform t in new[] { a.myHips, a.myAbdomen, a.myChest, a.myHead })
		{
			Char_PartLogger logger = t.gameObject.AddComponent<Char_PartLogger>();
			logger.myLinkedAnimController = a;
			logger.PartType = t == a.myHead ? ModelParts.Head : ModelParts.Body;
		}
		return root;
	}

	// A weapon prefab and its card: the item with its grips and points; a gun adds its reload, discharge and mag points.
	public static T WeaponCard<T, TItem>(string name, WeaponCategories category) where T : StatCard_Weapon where TItem : Item_Held
	{
		GameObject root = Asset(name);
		root.AddComponent<Rigidbody>();
		root.AddComponent<BoxCollider>();
		TItem item = root.AddComponent<TItem>();
		item.myGripR = Child(root, "GripR"); item.myGripL = Child(root, "GripL"); item.myMeleePoint = Child(root, "Tip");
		item.myOrientPoint1 = Child(root, "O1").transform; item.myOrientPoint2 = Child(root, "O2").transform;
		if (item is Item_Ranged gun)
		{
			gun.myReloadPoint = Child(root, "Reload"); gun.myDischargePoint = Child(root, "Discharge"); gun.myMagPoint = Child(root, "Mag");
			gun.addonBarrel = Child(root, "Barrel"); gun.addonRail = Child(root, "Rail"); gun.addonStock = Child(root, "Stock");
		}
		T card = Card<T>(name);
		card.myRef = root;
		card.Category = category;
		return card;
	}

	public static StatCard_Weapon Melee(string name, WeaponCategories category = WeaponCategories.Unarmed) => WeaponCard<StatCard_Weapon, Item_Held>(name, category);

	public static StatCard_Ranged Gun(int ammo = 6)
	{
		StatCard_Ranged card = WeaponCard<StatCard_Ranged, Item_Ranged>("Pistol", WeaponCategories.Pistol);
		card.Ammo = ammo;
		card.RateOfFire = 100;
		card.Reload = 1;
		card.AmmoType = Card<StatCard_Ammo>("Ammo");
		return card;
	}

	// An animation set whose every slot holds one blank animation card (clips are art).
	public static StatCard_AnimSet AnimSet()
	{
		StatCard_AnimSet set = Card<StatCard_AnimSet>("Anims");
		StatCard_Animation anim = Card<StatCard_Animation>("Anim");
		anim.myClips = new AnimationClip[8];
		anim.myPairs = new AnimationPairBasic[8];
		for (int i = 0; i < 8; i++)
			anim.myClips[i] = new AnimationClip { name = "clip" + i };
		for (int i = 0; i < 8; i++)
			anim.myPairs[i] = new AnimationPairBasic { Leader = anim.myClips[i], Target = anim.myClips[7 - i] };
		anim.myGroups = new[] { anim, anim, anim, anim, anim, anim, anim, anim };
		foreach (var f in typeof(StatCard_AnimSet).GetFields())
			if (f.FieldType == typeof(StatCard_Animation))
				f.SetValue(set, anim);
			else if (f.FieldType == typeof(StatCard_Animation[]) && f.GetValue(set) is StatCard_Animation[] list)
				Array.Fill(list, anim);
		return set;
	}

	// A character card with its prefab, one corpus block, blank animations and voice, and fist, kick and headbutt.
	public static StatCard_Character CharacterCard(string name, int level = 1)
	{
		StatCard_Character card = Card<StatCard_Character>(name);
		card.myRef = CharacterPrefab(name);
		card.Level = level;
		card.Type = Catalog_Characters.Types.Character;
		card.CorpusBlocks = new[] { Card<StatCard_Corpus>("Flesh") };
		card.AnimationSet = AnimSet();
		card.VoiceSet = Card<StatCard_VoiceSet>("Voice");
		card.Fist = Melee("Fist");
		card.Kick = Melee("Kick");
		card.Headbutt = Melee("Headbutt");
		card.AlternateParts = new Part_BodyPart[0];
		card.SwapMaterials = new StatCard_Character.MaterialSwaps[0];
		card.Reskins = new List<StatCard_Entity.Reskin>();
		return card;
	}

	// As a spawner does: data from the card, a squad of its faction in the room, the held weapon, then the combatant.
	public static Combatant_Character Spawn(Room_Main room, StatCard_Character card, Vector3 at, Factions team = Factions.Enemy, Controller_Base.ControllerType control = Controller_Base.ControllerType.Empty, StatCard_Weapon held = null)
	{
		Char_Data data = Char_Data.CreateCharacter(card);
		room.ReturnSquadInRoomByTeam(team, false).AddMember(data);
		if (held)
			data.itemSlots[0][0] = (Item_Data_Held)held.GenerateMe();
		return (Combatant_Character)Combatant_Base.CreateCombatant(data, room, control, at, Quaternion.identity);
	}

	public static Combatant_Character Spawn(Room_Main room, string name, Vector3 at, Factions team = Factions.Enemy, Controller_Base.ControllerType control = Controller_Base.ControllerType.Empty, StatCard_Weapon held = null)
		=> Spawn(room, CharacterCard(name), at, team, control, held);

	// A room as a scene holds it: start camera, camera target, borders, folders, its serialized lists empty; left
	// inactive for the test to fill.
	public static Room_Main Room()
	{
		GameObject go = new GameObject("Room");
		go.SetActive(false);
		Room_Main room = go.AddComponent<Room_Main>();
		room.startCamera = Child(go, "StartCam", 0, 10, -10).AddComponent<Camera>();
		room.cameraTarget = Child(go, "CamTarget");
		room.borderX = new[] { Child(go, "X0", -10), Child(go, "X1", 10) };
		room.borderZ = new[] { Child(go, "Z0", z: -10), Child(go, "Z1", z: 10) };
		foreach (string f in new[] { "allCharacters", "allDoors", "allWaypoints", "allEvents", "allItems", "allObstacles", "allInteract", "allSounds" })
			typeof(Room_Main).GetField(f).SetValue(room, Child(go, f));
		room.allDebris = Child(go, "Debris").transform;
		room.allPowerups = Child(go, "Powerups").transform;
		room.allArmatures = Child(go, "Armatures").transform;
		room.myEntrances = new List<Entrance_Base>();
		room.myVehicles = new List<Vehicle_Base>();
		room.myInteractives = new List<Interactive_Main>();
		room.myBreakables = new List<Interactive_Target>();
		room.myNodes = new List<Path_Node>();
		return room;
	}

	// A door of the room, with one spawn point a step inside it; add it before the room wakes.
	public static Entrance_Base Door(Room_Main room, string serial, Vector3 at, Vector3 spawn)
	{
		GameObject d = Child(room.allDoors, serial, at);
		Entrance_Base door = d.AddComponent<Entrance_Base>();
		door.SerialNumber = serial;
		door.SpawnPoints.Add(Child(d, "Spawn", spawn).transform);
		return door;
	}

	// The stage's game camera (the stage is no menu, so it runs).
	public static Cam_Main GameCamera()
	{
		Game_Manager.currentManager.sceneIsMenu = false;
		GameObject c = new GameObject("GameCamera");
		c.SetActive(false);
		Cam_Main cam = c.AddComponent<Cam_Main>();
		cam.myCamera = c.AddComponent<Camera>();
		cam.myUICam = Child(c, "UICamera").AddComponent<Camera>();
		cam.myUICam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Bloom>();
		cam.myUICam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.NoiseAndGrain>();
		cam.myGlobalFog = c.AddComponent<UnityStandardAssets.ImageEffects.GlobalFog>();
		cam.myDepthofFieldEffect = c.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
		c.SetActive(true);
		return cam;
	}

	// A holiday settings card with the given events live, launched as the boot scene's Dev_Settings does.
	public static HolidaySettings_SO Holiday(params HolidayEvents[] live)
	{
		HolidaySettings_SO card = Card<HolidaySettings_SO>("HolidaySettings");
		card.LiveEvents.AddRange(live);
		card.Launch();
		return card;
	}

	// The resources the game loads by path once, on its first boot in the process (GameTest registers them before that
	// boot and for every test): the fighters' physics materials and the blood texture cards.
	public static void RegisterResources()
	{
		EngineLoop.Assets["PhysMat/Liveman Go"] = new PhysicMaterial { name = "Liveman Go" };
		EngineLoop.Assets["PhysMat/Liveman Stop"] = new PhysicMaterial { name = "Liveman Stop" };
		foreach (string blood in new[] { "Gibs", "Sprays", "Splats", "Footprints", "Applecores", "Pools" })
			EngineLoop.Assets["Stats/Textures/Blood_" + blood] = Card<StatCard_Textures>("Blood_" + blood);
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			EngineLoop.Step();
	}

	// The boot scene loaded as the start program does, run a few frames, its log cleared.
	public static void BootInto(int frames = 2)
	{
		Program.LoadBootScene();
		Frames(frames);
		EngineLoop.Exceptions.Clear();
	}

	// The stage: the wakeup effect, the boot scene, normal difficulty, the holiday card, a game camera and a room. Open, the
	// room wakes and takes focus; otherwise it is left inactive for the test to furnish and Open.
	public static Room_Main Stage(bool open = true)
	{
		EngineLoop.Assets["Effects/Alert_Wakeup"] = Asset("Alert_Wakeup");
		Program.LoadBootScene();
		// The effects the process's first boot loads stay in statics; each test's scene holds new ones.
		foreach (Wounds_System.ImpactPows pow in Enum.GetValues(typeof(Wounds_System.ImpactPows)))
			Wounds_System.Default_ImpactPows[pow] = Asset("Hit_" + pow);
		GameObject stars = Asset("Effect_Knockout");
		Wounds_System.Default_LostCorpusStars = stars.AddComponent<Effect_RagdollStars>();
		Wounds_System.Default_LostCorpusStars.myParticle = stars.AddComponent<ParticleSystem>();
		Stage_Manager.SetDifficulty(GameDifficulty.Normal);
		Holiday();
		GameCamera();
		Room_Main room = Room();
		return open ? Open(room) : room;
	}

	public static Room_Main Open(Room_Main room)
	{
		room.gameObject.SetActive(true);
		room.RoomBecomesFocus("stage start");
		Frames(2);
		EngineLoop.Exceptions.Clear();
		return room;
	}

	public static void NoExceptions() => Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
}

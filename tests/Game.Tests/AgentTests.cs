using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Agents: reload, pickup and inventory, NPC AI, squads, executions and grapples, bosses and automatons (jobs 20-25).
public class AgentTests : GameTest
{
	// Prefabs are engine assets that never wake: they sit under an inactive holder, and their copies are active.
	static GameObject Asset(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(new GameObject("Assets").transform, false);
		go.transform.parent.gameObject.SetActive(false);
		return go;
	}

	// A character prefab as the engine holds it: the rig's bones, pivots and hit parts Char_AnimController reads.
	static GameObject CharacterPrefab()
	{
		GameObject root = Asset("DudePrefab");
		root.AddComponent<Rigidbody>();
		root.AddComponent<CapsuleCollider>();
		Char_AnimController a = root.AddComponent<Char_AnimController>();
		a.myAnim = root.AddComponent<Animator>();
		Transform B(string name, Transform parent, bool body = true)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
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
		a.myUpArm_R = B("UpArmR", a.myChest);
		a.myLowArm_R = B("LowArmR", a.myUpArm_R);
		a.myUpArm_L = B("UpArmL", a.myChest);
		a.myLowArm_L = B("LowArmL", a.myUpArm_L);
		a.myUpLeg_R = B("UpLegR", a.myHips);
		a.myLowLeg_R = B("LowLegR", a.myUpLeg_R);
		a.myUpLeg_L = B("UpLegL", a.myHips);
		a.myLowLeg_L = B("LowLegL", a.myUpLeg_L);
		a.myHands = new[] { B("HandR", a.myLowArm_R), B("HandL", a.myLowArm_L) };
		a.myFeet = new[] { B("FootR", a.myLowLeg_R), B("FootL", a.myLowLeg_L) };
		a.myFinger1_R = B("F1R", a.myHands[0], false);
		a.myFinger2_R = B("F2R", a.myHands[0], false);
		a.myThumb_R = B("ThR", a.myHands[0], false);
		a.myFinger1_L = B("F1L", a.myHands[1], false);
		a.myFinger2_L = B("F2L", a.myHands[1], false);
		a.myThumb_L = B("ThL", a.myHands[1], false);
		a.SnapWeapon = new[] { B("SnapR", a.myHands[0], false), B("SnapL", a.myHands[1], false) };
		a.mySide = new[] { B("SideR", a.myHips, false), B("SideL", a.myHips, false) };
		Transform c = a.myChest;
		a.myPivot1hR = B("P1R", c, false); a.myPivot1hL = B("P1L", c, false); a.myPivot2h = B("P2", c, false);
		a.myPocketR = B("PocketR", a.myHips, false); a.myPocketL = B("PocketL", a.myHips, false);
		a.myPivotReloadR = B("ReloadR", c, false); a.myPivotReloadL = B("ReloadL", c, false);
		a.myMeleeR = B("MeleeR", c, false); a.myMeleeL = B("MeleeL", c, false); a.myMelee2H = B("Melee2H", c, false);
		a.myShield = B("Shield", a.myLowArm_L, false); a.myStableR = B("StableR", c, false);
		a.myCarried = B("Carried", c, false); a.myBack = B("Back", c, false);
		a.myThrown = B("Thrown", a.myHands[0], false); a.myBigThrown = B("BigThrown", c, false);
		GameObject mesh = new GameObject("Body");
		mesh.transform.SetParent(root.transform, false);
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

	// A weapon prefab: the item with its grips and points; a gun adds its reload, discharge and mag points.
	static T WeaponCard<T, TItem>(string name, WeaponCategories category) where T : StatCard_Weapon where TItem : Item_Held
	{
		GameObject root = Asset(name);
		root.AddComponent<Rigidbody>();
		root.AddComponent<BoxCollider>();
		TItem item = root.AddComponent<TItem>();
		GameObject P(string n)
		{
			GameObject go = new GameObject(n);
			go.transform.SetParent(root.transform, false);
			return go;
		}
		item.myGripR = P("GripR"); item.myGripL = P("GripL"); item.myMeleePoint = P("Tip");
		item.myOrientPoint1 = P("O1").transform; item.myOrientPoint2 = P("O2").transform;
		if (item is Item_Ranged gun)
		{
			gun.myReloadPoint = P("Reload"); gun.myDischargePoint = P("Discharge"); gun.myMagPoint = P("Mag");
			gun.addonBarrel = P("Barrel"); gun.addonRail = P("Rail"); gun.addonStock = P("Stock");
		}
		T card = ScriptableObject.CreateInstance<T>();
		card.name = name;
		card.myRef = root;
		card.Category = category;
		return card;
	}

	static StatCard_Ranged Gun(int ammo = 6)
	{
		StatCard_Ranged card = WeaponCard<StatCard_Ranged, Item_Ranged>("Pistol", WeaponCategories.Pistol);
		card.Ammo = ammo;
		card.RateOfFire = 100;
		card.Reload = 1;
		card.AmmoType = ScriptableObject.CreateInstance<StatCard_Ammo>();
		return card;
	}

	// An animation set whose every slot holds one blank animation card (clips are art).
	static StatCard_AnimSet AnimSet()
	{
		StatCard_AnimSet set = ScriptableObject.CreateInstance<StatCard_AnimSet>();
		StatCard_Animation anim = ScriptableObject.CreateInstance<StatCard_Animation>();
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

	static StatCard_Character Card(string name)
	{
		StatCard_Character card = ScriptableObject.CreateInstance<StatCard_Character>();
		card.name = name;
		card.myRef = CharacterPrefab();
		card.Type = Catalog_Characters.Types.Character;
		card.CorpusBlocks = new[] { ScriptableObject.CreateInstance<StatCard_Corpus>() };
		card.AnimationSet = AnimSet();
		card.VoiceSet = ScriptableObject.CreateInstance<StatCard_VoiceSet>();
		card.Fist = card.Kick = card.Headbutt = WeaponCard<StatCard_Weapon, Item_Held>("Fist", WeaponCategories.Unarmed);
		card.AlternateParts = new Part_BodyPart[0];
		card.SwapMaterials = new StatCard_Character.MaterialSwaps[0];
		return card;
	}

	static Combatant_Character Spawn(string name, Vector3 at, Controller_Base.ControllerType control = Controller_Base.ControllerType.Empty, StatCard_Weapon held = null, Factions team = Factions.AAHW)
	{
		Char_Data data = Char_Data.CreateCharacter(Card(name));
		room.ReturnSquadInRoomByTeam(team, false).AddMember(data);
		if (held)
			data.itemSlots[0][0] = (Item_Data_Held)held.GenerateMe();
		return (Combatant_Character)Combatant_Base.CreateCombatant(data, room, control, at, Quaternion.identity);
	}

	// The stage: booted, the boot scene's holiday settings card launched, a game camera.
	static void Start()
	{
		EngineLoop.Assets["PhysMat/Liveman Go"] = new PhysicMaterial { name = "Liveman Go" };
		EngineLoop.Assets["PhysMat/Liveman Stop"] = new PhysicMaterial { name = "Liveman Stop" };
		EngineLoop.Assets["Effects/Alert_Wakeup"] = Asset("Alert_Wakeup");
		foreach (string blood in new[] { "Gibs", "Sprays", "Splats", "Footprints", "Applecores", "Pools" })
			EngineLoop.Assets["Stats/Textures/Blood_" + blood] = ScriptableObject.CreateInstance<StatCard_Textures>();
		Boot();
		Stage_Manager.currentDifficulty = GameDifficulty.Normal;
		ScriptableObject.CreateInstance<HolidaySettings_SO>().Launch();
		GameObject cam = new GameObject("GameCamera");
		cam.SetActive(false);
		Cam_Main main = cam.AddComponent<Cam_Main>();
		main.myCamera = cam.AddComponent<Camera>();
		GameObject ui = new GameObject("UICamera");
		ui.transform.SetParent(cam.transform, false);
		main.myUICam = ui.AddComponent<Camera>();
		ui.AddComponent<UnityStandardAssets.ImageEffects.Bloom>();
		ui.AddComponent<UnityStandardAssets.ImageEffects.NoiseAndGrain>();
		main.myGlobalFog = cam.AddComponent<UnityStandardAssets.ImageEffects.GlobalFog>();
		main.myDepthofFieldEffect = cam.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
		cam.SetActive(true);
		GameObject go = new GameObject("Room");
		go.SetActive(false);
		room = go.AddComponent<Room_Main>();
		GameObject C(string name, float x = 0, float y = 0, float z = 0)
		{
			GameObject c = new GameObject(name);
			c.transform.SetParent(go.transform, false);
			c.transform.localPosition = new Vector3(x, y, z);
			return c;
		}
		room.startCamera = C("StartCam", 0, 10, -10).AddComponent<Camera>();
		room.cameraTarget = C("CamTarget");
		room.borderX = new[] { C("X0", -10), C("X1", 10) };
		room.borderZ = new[] { C("Z0", z: -10), C("Z1", z: 10) };
		room.allCharacters = C("Characters");
		room.allDoors = C("Doors");
		room.allWaypoints = C("Waypoints");
		room.allEvents = C("Events");
		room.allItems = C("Items");
		room.myEntrances = new List<Entrance_Base>();
		room.myVehicles = new List<Vehicle_Base>();
		room.myInteractives = new List<Interactive_Main>();
		room.myBreakables = new List<Interactive_Target>();
		room.myNodes = new List<Path_Node>();
		go.SetActive(true);
		room.RoomBecomesFocus("stage start");
		Frames(2);
	}

	static Room_Main room;

	// Job 20: an emptied gun reloads through its grab stages (new mag, lock) and is full again.
	[Fact]
	public void Reload_runs_its_stages_and_fills_the_gun()
	{
		Start();
		Combatant_Character dude = Spawn("Gunman", Vector3.zero, held: Gun(6));
		Item_Ranged gun = dude.ReturnHeld_Item(0).amRanged;
		gun.SetMags(2);
		gun.SetAmmo(0);
		dude.ReloadWeapon();
		Assert.True(gun.AmReloading());
		for (int i = 0; i < 600 && gun.AmReloading(); i++)
			Frames(1);
		Assert.False(gun.AmReloading());
		Assert.Equal(6, gun.myAmmo);
		Assert.Equal(1f, gun.myExtraMags);
	}

	// Job 21: a dropped gun is picked up again: StartPickup, the pickup animation's event, the hand reaching it.
	[Fact]
	public void Dropped_gun_is_picked_up_again()
	{
		Start();
		Combatant_Character dude = Spawn("Looter", Vector3.zero, held: Gun());
		Item_Held gun = dude.ReturnHeld_Item(0);
		dude.DropHeld(0, 0);
		Frames(2);
		Assert.False(dude.AmHoldItem(0));
		Assert.Null(gun.myOwner);
		dude.hand_PickupWeapon = 0;
		dude.StartPickup(gun);
		dude.NewEvent("Pickup");
		for (int i = 0; i < 300 && !dude.AmHoldItem(0); i++)
			Frames(1);
		Assert.Same(gun, dude.ReturnHeld_Item(0));
		Assert.Same(dude, gun.myOwner);
	}

	// Job 22: an NPC woken by a foe claims it as its kill target; its ranged attack module decides to attack and
	// EngageAttack lines the shot up in the fire queue.
	[Fact]
	public void Npc_woken_by_a_foe_targets_and_engages_it()
	{
		Start();
		Stage_Manager.currentDifficulty = GameDifficulty.Madness; // no combat emotes (their ends are animation events)
		Combatant_Character npc = Spawn("Grunt", Vector3.zero, Controller_Base.ControllerType.NPC, Gun(30));
		Combatant_Character foe = Spawn("Hero", new Vector3(0, 0, 4), Controller_Base.ControllerType.NPC, team: Factions.Player);
		Frames(2);
		AI_Wakeup.ApplyWakeup(npc, foe, foe.Position, false, "attacked");
		Assert.Equal(AI_Wakeup.AlertStatus.Combat, npc.myController.myAlertStatus);
		Assert.Same(foe, npc.myController.myKillTarget);
		Assert.Contains(npc.myController, foe.myTargetClaimer.myClaimants);
		for (int i = 0; i < 600 && npc.myFrame_FireQueue[0] == -1f; i++)
			Frames(1);
		Assert.True(npc.myFrame_FireQueue[0] > -1f);
		Assert.True(npc.myController.myPriority > 0f);
	}

	// A reload is refused when the gun has no rounds anywhere: none loaded, none in limbo, no spare mags.
	[Fact]
	public void Reload_is_refused_without_spare_ammo()
	{
		Start();
		Combatant_Character dude = Spawn("Dry", Vector3.zero, held: Gun(6));
		Item_Ranged gun = dude.ReturnHeld_Item(0).amRanged;
		gun.SetMags(0);
		gun.SetAmmo(0);
		Assert.True(dude.myData.HaveSpareMag(gun.myData)); // the character's own spare mags still count
		dude.myData.MaxOutSpareAmmo(0);
		Assert.False(dude.ReloadWeapon(gun));
		Assert.False(gun.AmReloading());
	}
}

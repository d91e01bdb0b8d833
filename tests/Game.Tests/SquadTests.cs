using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SceneBuilder;
using static Orders_Manager;

// Squads: follow, orders, cover, leadership (job 23); executions and grapples (job 24); automatons (job 25).
public class SquadTests : GameTest
{
	// NPCs roll for idle emotes and the like: a fixed seed keeps each run the same.
	public SquadTests() => Random.InitState(23);

	static Combatant_Character Npc(Room_Main room, string name, Vector3 at, int level = 1, Factions team = Factions.Enemy)
		=> Spawn(room, Synched(CharacterCard(name, level)), at, team, Controller_Base.ControllerType.NPC);

	// The rig's synch node, which paired animations (executions, grapples) line the partners up on.
	static StatCard_Character Synched(StatCard_Character card)
	{
		Char_AnimController rig = card.myRef.GetComponent<Char_AnimController>();
		rig.mySynchNode = Child(rig.myRoot.gameObject, "SynchNode").transform;
		return card;
	}

	static UnitOrder Order(Combatant_Base who, OrderContext context, Vector3 at, World_Object target, bool loop = false)
		=> IssueOrder(who, false, OrderTypes.Move, context, OrderUrgency.Combat, OrderSource.Player, at, Vector3.zero, target, who.myRoom, false, loop);

	// Characters don't walk on the stand-in (rigidbodies don't move): the test puts them where their path ends.
	static void Arrive(Target_Object who)
	{
		who.transform.position = who.myWaypoints[who.myWaypoints.Count - 1].myPoint;
		for (int i = 0; i < 3 && who.myWaypoints.Count > 0; i++)
			Frames(1);
	}

	// Job 23: called to follow, a squadmate takes a persistent follow order and paths to its leader; once there it
	// holds the order without a new path.
	[Fact]
	public void Squadmate_follows_its_leader()
	{
		Room_Main room = Stage();
		Combatant_Character lead = Npc(room, "Lead", Vector3.zero, 5);
		Combatant_Character mate = Npc(room, "Mate", new Vector3(8, 0, 0));
		Assert.Same(lead.myData, lead.myData.mySquad.squadLeader);
		CallSquadmates(lead.myData.mySquad, true);
		Assert.Same(lead, mate.myController.myFollowTarget);
		UnitOrder follow = mate.myOrders[OrderUrgency.Combat][0];
		Assert.Equal(OrderContext.Follow, follow.myContext);
		// A spot short of the leader needs floor under it, which physics doesn't find here: the path ends at him.
		Assert.InRange(Vector3.Distance(mate.myWaypoints[mate.myWaypoints.Count - 1].myPoint, lead.Position), 0f, 4.1f);
		Arrive(mate);
		Frames(60);
		Assert.Empty(mate.myWaypoints);
		Assert.Same(follow, mate.myOrders[OrderUrgency.Combat][0]);
		Assert.Same(lead, mate.myController.myFollowTarget);
		Assert.Empty(lead.myOrders[OrderUrgency.Combat]);
		NoExceptions();
	}

	// Job 23: clearing one context's move orders takes those orders out and keeps the follow order before them.
	[Fact]
	public void Clearing_cutscene_moves_keeps_the_follow_order()
	{
		Room_Main room = Stage();
		Combatant_Character lead = Npc(room, "Lead", Vector3.zero, 5);
		Combatant_Character mate = Npc(room, "Mate", new Vector3(8, 0, 0));
		CallSquadmates(lead.myData.mySquad, true);
		UnitOrder follow = mate.myOrders[OrderUrgency.Combat][0];
		Order(mate, OrderContext.CutsceneMark, new Vector3(4, 0, 4), null);
		ClearMoveOrders(mate, OrderUrgency.Combat, false, OrderContext.CutsceneMark);
		Assert.Equal(new[] { follow }, mate.myOrders[OrderUrgency.Combat]);
		NoExceptions();
	}

	// Job 23: a cover order paths to the cover point; on arrival the character takes it and goes into cover (an NPC
	// with no foe leaves useless cover again at its next AI pulse).
	[Fact]
	public void Cover_order_puts_the_character_behind_cover()
	{
		Room_Main room = Stage(false);
		GameObject crate = Child(room.allObstacles, "Crate", -5);
		Cover_Main cover = crate.AddComponent<Cover_Main>();
		cover.CoverPoints = new[] { Child(crate, "Spot", -4).AddComponent<Cover_Point>() };
		Open(room);
		Cover_Point spot = cover.CoverPoints[0];
		Assert.Same(cover, spot.myCover);
		Combatant_Character mate = Npc(room, "Mate", Vector3.zero);
		Order(mate, OrderContext.Cover, spot.myPosition, spot);
		Assert.Equal(Pathfind_Main.PathPurpose.Cover, mate.myPathfindPurpose);
		Arrive(mate);
		Assert.Equal(StateList.Cover, mate.myState);
		Assert.Same(spot, mate.myCoverPoint);
		Assert.True(spot.ReturnAmOccupied());
		Assert.False(spot.ReturnAmUseable(Npc(room, "Other", Vector3.one)));
		Assert.Empty(mate.myOrders[OrderUrgency.Combat]);
		NoExceptions();
	}

	// Job 23: a hold-cover-forever NPC out of cover whose cover search finds no point makes no path back (none to go to).
	[Fact]
	public void Hold_cover_forever_with_no_cover_point_stays_put()
	{
		Room_Main room = Stage();
		Combatant_Character turtle = Npc(room, "Turtle", Vector3.zero);
		Frames(40);
		Controller_NPC C = turtle.myController.myType_NPC;
		PulseTimer.tick_slow = C.myPulseTick + PulseTimer.MaxFrames_Half;
		AI_Modules.M_HoldCoverForever(C);
		Assert.Null(C.remember_CoverPoint);
		Assert.Empty(turtle.myWaypoints);
	}

	// Orders run in queue order; a move order completes on arrival, and a looping order goes back to the end.
	[Fact]
	public void Orders_complete_in_turn_and_looping_ones_requeue()
	{
		Room_Main room = Stage();
		Combatant_Character mate = Npc(room, "Mate", Vector3.zero);
		UnitOrder a = Order(mate, OrderContext.None, new Vector3(5, 0, 0), null);
		UnitOrder b = Order(mate, OrderContext.None, new Vector3(0, 0, 5), null);
		Assert.Equal(a.orderWaypoint.myPoint, mate.myWaypoints[mate.myWaypoints.Count - 1].myPoint);
		Arrive(mate);
		Assert.Equal(new[] { b }, mate.myOrders[OrderUrgency.Combat]);
		Assert.Equal(b.orderWaypoint.myPoint, mate.myWaypoints[mate.myWaypoints.Count - 1].myPoint);
		Arrive(mate);
		Assert.Empty(mate.myOrders[OrderUrgency.Combat]);

		UnitOrder c = Order(mate, OrderContext.None, new Vector3(5, 0, 0), null, loop: true);
		UnitOrder d = Order(mate, OrderContext.None, new Vector3(0, 0, 5), null, loop: true);
		Arrive(mate);
		Assert.Equal(new[] { d, c }, mate.myOrders[OrderUrgency.Combat]);
		Assert.False(c.DestinationWasReached());
		NoExceptions();
	}

	// The highest level member leads a squad; when the leader leaves, the best of the rest takes over.
	[Fact]
	public void Squad_leadership_passes_to_the_highest_level()
	{
		Room_Main room = Stage();
		Combatant_Character grunt = Npc(room, "Grunt", Vector3.zero, 2);
		Combatant_Character chief = Npc(room, "Chief", Vector3.one, 9);
		Combatant_Character sarge = Npc(room, "Sarge", Vector3.right, 5);
		Squad_Main squad = grunt.myData.mySquad;
		Assert.Same(chief.myData, squad.squadLeader);
		squad.RemoveMember(chief.myData);
		Assert.Same(sarge.myData, squad.squadLeader);
		Assert.Null(chief.myData.mySquad);
		NoExceptions();
	}

	static StatCard_Execution Finisher(string name, Execution_Manager.Source source, int priority, params Execution_Manager.Conditions[] conditions)
	{
		StatCard_Execution card = Card<StatCard_Execution>(name);
		card.mySource = source;
		card.Priority = priority;
		card.myConditions = new List<Execution_Manager.Conditions>(conditions);
		card.Animations = new[] { new AnimationPair { Leader = new AnimationClip { name = name + "_leader" }, Target = new AnimationClip { name = name + "_target" } } };
		return card;
	}

	// Job 24: an unarmed attacker behind an unaware foe gets its best backstab; both lock into the pair, and the
	// animation's execute event finishes the hurt foe.
	[Fact]
	public void Backstab_execution_finishes_an_unaware_foe()
	{
		Room_Main room = Stage();
		StatCard_Character card = Synched(CharacterCard("Assassin"));
		StatCard_Execution best = Finisher("Throat", Execution_Manager.Source.Backstab, 9, Execution_Manager.Conditions.Back, Execution_Manager.Conditions.Unarmed);
		card.Executions_Offensive = new[] { Finisher("Jab", Execution_Manager.Source.Backstab, 3, Execution_Manager.Conditions.Back), best };
		Combatant_Character killer = Spawn(room, card, Vector3.zero, Factions.Player, Controller_Base.ControllerType.NPC);
		Combatant_Character mark = Npc(room, "Mark", Vector3.forward);
		Frames(12);
		mark.myTrauma = mark.MyHealth - 0.5f;
		Assert.True(Combat_Manager.CheckForExecution(killer, mark, false));
		Assert.Same(best, Execution_Manager.out_Execution);
		Assert.True(mark.AmInExecute);
		Assert.Equal(StateList.Stun, mark.myState);
		killer.ExecuteEvent("execute");
		Frames(2);
		Assert.True(mark.AmDead());
		NoExceptions();
	}

	// No execution from the front of a foe that is on guard: backstabs need an unaware victim seen from behind.
	[Fact]
	public void Execution_is_refused_from_the_front_of_an_alert_foe()
	{
		Room_Main room = Stage();
		StatCard_Character card = Synched(CharacterCard("Assassin"));
		card.Executions_Offensive = new[] { Finisher("Throat", Execution_Manager.Source.Backstab, 9) };
		Combatant_Character killer = Spawn(room, card, Vector3.zero, Factions.Player, Controller_Base.ControllerType.NPC);
		Combatant_Character mark = Npc(room, "Mark", Vector3.back);
		Frames(12);
		Assert.False(Combat_Manager.CheckForExecution(killer, mark, false));
		Assert.Null(Execution_Manager.out_Execution);
		Assert.False(mark.AmInExecute);
		NoExceptions();
	}

	// Job 24: a grapple that connects locks both fighters; the defender's mashing alone never frees him, the
	// attacker's first won mash plays a strike, and once the foe is at his trauma threshold it ends in an execution.
	[Fact]
	public void Grapple_ends_in_an_execution()
	{
		Room_Main room = Stage();
		Combatant_Character brute = Npc(room, "Brute", Vector3.zero, team: Factions.Player);
		Combatant_Character mark = Npc(room, "Mark", Vector3.forward);
		Grapple_Manager.AttemptGrapple(brute, true);
		Assert.Equal(StateList.Melee, brute.myState);
		// The melee event's sphere cast finds the foe in the engine; physics finds nothing here, so it is handed on.
		Assert.True(Grapple_Manager.ConnectGrapple(brute, mark, null));
		GrappleEncounter grapple = brute.grappleCurrent;
		Assert.Same(grapple, mark.grappleCurrent);
		Assert.Equal(StateList.Grapple, mark.myState);
		Assert.False(Grapple_Manager.MashGrapple(mark, Grapple_Manager.MashType.Dodge, 1));
		Assert.InRange(grapple.track_ActionProgress[mark], 5.9f, 5.99f);
		// Won mashes come from the animator's grapple state tag, which is controller data: the test takes that branch.
		grapple.MashSuccess(brute);
		Assert.Same(grapple, brute.grappleCurrent);
		mark.myTrauma = mark.MyHealth;
		grapple.MashSuccess(brute);
		Assert.Null(brute.grappleCurrent);
		Assert.True(mark.AmInExecute);
		brute.ExecuteEvent("execute");
		Assert.True(mark.AmDead());
		NoExceptions();
	}

	// An automaton (a drone, a ghoul) as a stage holds it: body, automaton rig, a stinger, voice and corpus; it wakes in
	// the room.
	static T Automaton<T>(Room_Main room, Vector3 at) where T : Automaton_Base
	{
		GameObject go = Child(room.allCharacters, typeof(T).Name, at);
		go.SetActive(false);
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>();
		AnimController_Automaton rig = go.AddComponent<AnimController_Automaton>();
		rig.myAnim = go.AddComponent<Animator>();
		rig.myRoot = rig.myHead = rig.myChest = rig.myAbdomen = Child(go, "Core").transform;
		rig.myHead.gameObject.AddComponent<SphereCollider>();
		T auto = go.AddComponent<T>();
		auto.myFaction = Factions.Enemy;
		auto.CorpusBlocks = new[] { Card<StatCard_Corpus>("Shell") };
		auto.AimAt_Head = auto.AimAt_Default = rig.myHead;
		auto.Voice = Card<StatCard_VoiceSet>("Buzz");
		Weapon_Simulated sting = Child(go, "Sting").AddComponent<Weapon_Simulated>();
		sting.Weapon = Melee("Sting");
		sting.MeleePoints = new[] { Child(sting.gameObject, "Base").transform, Child(sting.gameObject, "Tip", z: 0.5f).transform };
		auto.Weapons_H2H = new[] { sting };
		auto.Weapons_Gun = new Weapon_Simulated[0];
		go.SetActive(true);
		return auto;
	}

	// Job 25: each frame the drone's controller picks the closest foe and flies for a spot two steps short of it.
	[Fact]
	public void Drone_hunts_the_closest_foe()
	{
		Room_Main room = Stage();
		Combatant_Character far = Spawn(room, "Far", new Vector3(-9, 0, 0), Factions.Player);
		Combatant_Character near = Spawn(room, "Near", new Vector3(6, 0, 0), Factions.Player);
		Automaton_Drone drone = Automaton<Automaton_Drone>(room, Vector3.zero);
		Frames(30);
		Assert.IsType<Controller_Drone>(drone.myController);
		Assert.Same(near, drone.myController.myKillTarget);
		Assert.Equal(4f, drone.myWaypoints[drone.myWaypoints.Count - 1].myPoint.x, 1);
		Assert.True(drone.myRigidbody.velocity.x > 0);
		NoExceptions();
	}

	// Job 25: the ghoul in a ranged phase paths to a perch, turns to it and starts its attack on the player; it holds
	// the perch until the attack's end (an animator state) returns it to Base.
	[Fact]
	public void Ghoul_holds_its_perch_through_a_ranged_attack()
	{
		Room_Main room = Stage(false);
		Path_Node perch = Child(room.allWaypoints, "Perch", new Vector3(6, 0, 0)).AddComponent<Path_Node>();
		Path_Node other = Child(room.allWaypoints, "Other", new Vector3(-6, 0, 0)).AddComponent<Path_Node>();
		Open(room);
		Controller_Base.PlayerOne = Spawn(room, "Hero", new Vector3(0, 0, 8), Factions.Player);
		Automaton_Ghoul ghoul = Automaton<Automaton_Ghoul>(room, Vector3.zero);
		ghoul.PhasePoints1 = new List<Room_Point> { perch, other };
		Frames(1);
		Controller_Ghoul ai = (Controller_Ghoul)ghoul.myController;
		// The opening stun ends at the animator's Base state; the phase cycle is set at its Autofire step.
		ghoul.SetState(StateList.Base);
		ai.SetPhase(Controller_Ghoul.GhoulPhases.Autofire);
		Frames(1);
		Room_Point at = ai.GetPhasePerch();
		Arrive(ghoul);
		ghoul.transform.rotation = Quaternion.LookRotation(at.ReturnForward());
		Frames(30);
		Assert.Equal(StateList.Melee, ghoul.myState);
		Assert.True(ai.IsPhase(Controller_Ghoul.GhoulPhases.Autofire));
		Assert.Empty(ghoul.myWaypoints);
		NoExceptions();
	}

	// Job 23: hiring a recruit from the career's pool charges the leader, spawns him at a door of the leader's
	// room, adds him to the player squad and orders him to follow the leader.
	[Fact]
	public void Hired_recruit_joins_the_squad_and_follows()
	{
		Room_Main room = Stage(false);
		Door(room, "D1", new Vector3(-8, 0, 0), new Vector3(1, 0, 0));
		Open(room);
		PopupPrefab();
		Char_Data boss = Char_Data.CreateCharacter(CharacterCard("Boss"));
		Game_Manager.currentCareer = Career_Data.CreateCareer(GameModes.Arena, new[] { boss });
		Game_Manager.currentCareer.InitPlayerSquad(true);
		Combatant_Base lead = Controller_Base.PlayerOne = Combatant_Base.CreateCombatant(boss, room, Controller_Base.ControllerType.Empty, Vector3.zero, Quaternion.identity);
		boss.myCash = 5000;
		StatCard_Character card = CharacterCard("Recruit");
		card.TextChatter = Card<StatCard_Chatter>("Talk");
		Char_Data recruit = Char_Data.CreateCharacter(card);
		Career_Data.Hireling_AddRecruitToPool(recruit);
		Squad_Hireling.SelectGuy(recruit, true);
		int cost = Market_Main.ReturnHireCost(recruit, true);
		Assert.True(Squad_Hireling.HireGuys());
		Frames(2);
		Assert.Equal(5000 - cost, boss.myCash);
		Assert.Contains(recruit, Game_Manager.currentCareer.chars_Hired);
		Assert.DoesNotContain(recruit, Game_Manager.currentCareer.chars_ForSale);
		Assert.Same(Game_Manager.currentCareer.mySquad, recruit.mySquad);
		Combatant_Base hired = recruit.ReturnMyCombatant();
		Assert.Same(room, hired.myRoom);
		Assert.Same(lead, hired.myController.myFollowTarget);
		Assert.Empty(Squad_Hireling.hirelingsToAffect);
		NoExceptions();
	}

	// Job 21 (inventory menu): the storage profile's inventory window lists the storage's items as icons; a
	// clicked icon and the Take button move the item out of the storage inventory.
	[Fact]
	public void Inventory_menu_takes_an_item_from_storage()
	{
		Room_Main room = Stage();
		Combatant_Character owner = Spawn(room, "Owner", Vector3.zero, Factions.Player);
		Item_Data gun = Gun().GenerateMe();
		Inventory_Main storage = Inventory_Main.CreateInventory(new[] { gun });
		GameObject camIcon = Asset("Camera_InvIcon");
		camIcon.AddComponent<Camera>();
		EngineLoop.Assets["Cameras/Camera_InvIcon"] = camIcon;

		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
		GameObject screen = new GameObject("Profile");
		screen.SetActive(false);
		UI_Profile profile = screen.AddComponent<UI_Profile>();
		profile.myContext = UI_Profile.ProfileContext.Storage;
		profile.currentChar = owner.myData;
		profile.altInventory = storage;
		GameObject charView = Child(screen, "Character");
		charView.SetActive(false);
		profile.linkUI_Character = charView.AddComponent<UI_Character>();
		profile.linkUI_Character.myDummyClone = Spawn(room, "Dummy", Vector3.one * 50, Factions.Player);
		UI_Inventory inv = profile.linkUI_Inventory = UI<UI_Inventory>(screen, "Inventory");
		GameObject w = inv.gameObject;
		inv.valueTitle = UI<UnityEngine.UI.Text>(w, "Title");
		inv.myCapacity = UI<UnityEngine.UI.Text>(w, "Capacity");
		inv.myBuySellAmount = UI<UnityEngine.UI.Text>(w, "BuySell");
		inv.myScrollbar = UI<UnityEngine.UI.Scrollbar>(w, "Scroll");
		inv.myReplenishStore = UI<UI_Ref_Storage>(w, "Replenish");
		inv.myItemStatsWindows = new List<UI_StatsItemWindow>();
		inv.allEquipButtons = new RectTransform[2];
		for (int b = 0; b < 2; b++)
		{
			UnityEngine.UI.Button button = UI<UnityEngine.UI.Button>(w, "Equip" + b);
			foreach (string part in new[] { "Frame", "FrameGlow", "ArrowL", "ArrowR" })
				UI<UnityEngine.UI.Image>(button.gameObject, part);
			UI<UnityEngine.UI.Text>(button.gameObject, "Text");
			UI<UnityEngine.UI.Text>(button.gameObject, "Tip");
			inv.allEquipButtons[b] = button.gameObject.AddComponent<RectTransform>();
		}
		inv.allTabToggles = new UnityEngine.UI.Toggle[3];
		for (int t = 0; t < 3; t++)
		{
			UnityEngine.UI.Toggle toggle = inv.allTabToggles[t] = UI<UnityEngine.UI.Toggle>(w, "Tab" + t);
			toggle.gameObject.AddComponent<UnityEngine.UI.Text>();
			toggle.onValueChanged.AddListener(on => inv.OnClickToggle(toggle));
		}
		GameObject icons = Child(w, "Icons");
		UI_InvIcon icon = inv.defaultIcon = UI<UI_InvIcon>(icons, "Icon");
		icon.myTextObj = UI<UnityEngine.UI.Text>(icon.gameObject, "Name");
		icon.myImageObj = UI<UnityEngine.UI.RawImage>(icon.gameObject, "Image");
		icon.myButtonObj = icon.gameObject.AddComponent<UnityEngine.UI.Button>();
		icon.mySelectFrame = UI<UnityEngine.UI.Image>(icon.gameObject, "Frame");
		screen.SetActive(true);

		// As the profile's ShowWindow opens its inventory window (its other windows are not built here).
		inv.OpenMe();
		inv.Init(new Inventory_Main[] { null, storage }, profile, UI_Profile.ProfileContext.Storage);
		Frames(2);
		UI_InvIcon shown = Assert.Single(inv.myIcons);
		Assert.Same(gun, shown.myLinkedItem);
		shown.ClickIcon();
		Assert.Same(shown, inv.selectedIcon);
		inv.OnClickEquip(inv.allEquipButtons[0].GetComponent<UnityEngine.UI.Button>());
		Assert.False(storage.Contains(gun));
		Assert.Empty(inv.myIcons);
		NoExceptions();
	}
}

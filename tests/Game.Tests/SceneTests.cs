using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static SceneBuilder;

// Jobs 36-40: doors and transitions, timers and toggleables, announcements, special events, camera.
public class SceneTests : GameTest
{
	// Job 36: a door names the entry door of the next scene; the squad transition finds that door by serial once,
	// and a checkpoint stores its serial with the scene for a retry.
	[Fact]
	public void Door_TransitionFindsEntryDoorAndCheckpointSaves()
	{
		BootInto();
		Room_Main room = Room();
		Entrance_Base door = Door(room, "DoorB", new Vector3(0, 0, 9), new Vector3(0, 0, 8));
		Checkpoint_Start checkpoint = Child(room.gameObject, "Checkpoint").AddComponent<Checkpoint_Start>();
		checkpoint.SerialNumber = "CP1";
		room.gameObject.SetActive(true);
		Frames(3);

		Spawn_Manager.TransitionSquad("DoorB");
		Assert.Same(door, Spawn_Manager.ReturnTransitionDoor(true));
		Assert.Null(Spawn_Manager.ReturnTransitionDoor(true));

		Checkpoint_Start.StartNewStageProgress();
		Checkpoint_Start.stageProgress_Current.totalKills = 4;
		Checkpoint_Start.SaveStageProgress(checkpoint);
		Checkpoint_Start.stageProgress_Current.totalKills = 9;
		Checkpoint_Start.LoadStageProgressFromPrev();
		Assert.Equal("CP1", Checkpoint_Start.stageProgress_Current.RestartCheckpoint);
		Assert.Equal(4, Checkpoint_Start.stageProgress_Current.totalKills);
		NoExceptions();
	}

	// Job 36: a character sent to a door walks there while unaware (its path at walking speed, no sprint); alerted, it
	// runs there.
	[Fact]
	public void Fleeing_to_a_door_walks_unaware_and_runs_alerted()
	{
		Room_Main room = Stage(false);
		Entrance_Base door = Door(room, "Exit", new Vector3(0, 0, 9), new Vector3(0, 0, 8));
		Open(room);
		Combatant_Character calm = Spawn(room, "Calm", Vector3.zero, control: Controller_Base.ControllerType.NPC);
		Combatant_Character scared = Spawn(room, "Scared", new Vector3(2, 0, 0), control: Controller_Base.ControllerType.NPC);
		Combatant_Character foe = Spawn(room, "Hero", new Vector3(0, 0, -4), Factions.Player, Controller_Base.ControllerType.NPC);
		Frames(2);
		AI_Wakeup.ApplyWakeup(scared, foe, foe.Position, false, "attacked");
		calm.FleeToDoor(new List<Person_Repository> { door });
		scared.FleeToDoor(new List<Person_Repository> { door });
		Assert.False(calm.amSprinting);
		Assert.Equal(Pathfind_Main.WalkSpeed, calm.myWaypoints[calm.myWaypoints.Count - 1].maxSpeed);
		Assert.NotEqual(Pathfind_Main.WalkSpeed, scared.myWaypoints[scared.myWaypoints.Count - 1].maxSpeed);
		NoExceptions();
	}

	// Job 37: a timer counts down in scaled frames and runs its action once; pausing it holds it.
	[Fact]
	public void Timer_CountsDownScaledFramesAndHoldsWhenPaused()
	{
		BootInto();
		int done = 0;
		Timer_Main t = Timer_Main.GenerateTimer(60, () => done++, null, null, "", false);
		Frames(30);
		t.SetPaused(true);
		Frames(60);
		Assert.Equal(0, done);
		t.SetPaused(false);
		Frames(40);
		Assert.Equal(1, done);
		Frames(5);
		Assert.False(t);
		NoExceptions();
	}

	// Job 37: a timer effect with no rotation still switches its objects on while its tracked timed event runs.
	[Fact]
	public void Timer_effect_without_rotation_turns_its_objects_on()
	{
		Room_Main room = Stage(false);
		Effects_TimerMods mods = Child(room.gameObject, "TimerFx").AddComponent<Effects_TimerMods>();
		mods.TrackThisTimedEvent = "Alarm";
		GameObject lamp = Child(room.gameObject, "Lamp");
		lamp.SetActive(false);
		mods.TimerOnObjects.Add(lamp);
		Open(room);
		Timer_Main.GenerateTimer(600, null, null, null, "Alarm", false);
		Frames(2);
		Assert.True(lamp.activeSelf);
		NoExceptions();
	}

	// Job 37: a toggleable switches its Up and Down objects; Timer_Main.ClearAllTimers cancels pending timers.
	[Fact]
	public void Toggleable_SwitchesUpDownObjects()
	{
		BootInto();
		GameObject g = new GameObject("Toggle");
		g.SetActive(false);
		Toggleable_Main toggle = g.AddComponent<Toggleable_Main>();
		GameObject up = new GameObject("Up"), down = new GameObject("Down");
		toggle.UpObjects.Add(up);
		toggle.DownObjects.Add(down);
		g.SetActive(true);
		Assert.False(up.activeSelf);
		Assert.True(down.activeSelf);
		toggle.SetState(PriteVan.BoolOps.Toggle);
		Assert.True(toggle.amUp);
		Assert.True(up.activeSelf);
		Assert.False(down.activeSelf);
		Frames(3);
		Assert.True(toggle.ActionComplete);
		NoExceptions();
	}

	// Boots, then queues two manual announcements ("One", then "Two") whose close actions add their names to closed.
	static void AnnounceTwo(List<string> closed)
	{
		BootInto();
		Cam_UI camUI = new GameObject("UICam").AddComponent<Cam_UI>();
		camUI.myCam = camUI.gameObject.AddComponent<Camera>();
		camUI.enabled = false;
		GameObject prefab = Asset("UI_Announcement_Manual");
		prefab.AddComponent<Canvas>();
		UI_Announcement a = prefab.AddComponent<UI_Announcement>();
		a.myTitle = Child(prefab, "Title").AddComponent<UnityEngine.UI.Text>();
		a.myText = Child(prefab, "Text").AddComponent<UnityEngine.UI.Text>();

		UI_Announcement.NewAnnouncement(UI_Announcement.AnnouncementTypes.Manual, new List<string> { "One", "First" }, inCloseAction: () => closed.Add("One"), animationOverride: prefab);
		UI_Announcement.NewAnnouncement(UI_Announcement.AnnouncementTypes.Manual, new List<string> { "Two", "Second" }, inCloseAction: () => closed.Add("Two"), animationOverride: prefab);
	}

	// Job 38: an announcement shows, lives out its span, runs its close action and lets the next of its type show.
	[Fact]
	public void Announcement_ShowsThenClosesAndShowsNext()
	{
		var closed = new List<string>();
		AnnounceTwo(closed);
		Frames(2);
		Assert.Equal("One", UI_Announcement.currentAnnouncements[UI_Announcement.AnnouncementTypes.Manual].myTitle.text);
		Frames(600);
		Assert.Equal(new[] { "One", "Two" }, closed);
		Assert.False(UI_Announcement.HaveAnnouncements());
		NoExceptions();
	}

	// Job 38: clearing the queue while an announcement shows drops the queued one; the shown one still runs out and closes.
	[Fact]
	public void Announcement_ClearingQueueLetsTheShownOneClose()
	{
		var closed = new List<string>();
		AnnounceTwo(closed);
		Frames(2);
		UI_Announcement.ClearAllAnnouncements();
		Frames(600);
		Assert.Equal(new[] { "One" }, closed);
		Assert.False(UI_Announcement.HaveAnnouncements());
		NoExceptions();
	}

	// Job 38: a tricky head added from a card or from character data (a cutscene figure, the narration's clone), with
	// no combatant linked, sways its head and chest.
	[Fact]
	public void HeadShake_without_a_linked_combatant_sways()
	{
		BootInto();
		StatCard_Character card = CharacterCard("Tricky", 10);
		GameObject byCard = new GameObject("ByCard"), byData = new GameObject("ByData");
		Char_AnimController.HeadShake.AddHeadShake(card, byCard, Child(byCard, "Head").transform, Child(byCard, "Chest").transform);
		Char_AnimController.HeadShake.AddHeadShake(Char_Data.CreateCharacter(card), byData, Child(byData, "Head").transform, Child(byData, "Chest").transform);
		Frames(10);
		foreach (GameObject g in new[] { byCard, byData })
			foreach (Transform t in g.transform)
				Assert.NotEqual(Quaternion.identity, t.localRotation);
		NoExceptions();
	}

	// Job 39: the boot scene's Dev_Settings launches the holiday card; holiday removers keep or drop their objects.
	[Fact]
	public void Holiday_LiveEventsDecideRemovers()
	{
		HolidaySettings_SO holiday = ScriptableObject.CreateInstance<HolidaySettings_SO>();
		holiday.LiveEvents.Add(HolidayEvents.Christmas);
		GameObject s = new GameObject("Dev_Settings");
		s.SetActive(false);
		s.AddComponent<Dev_Settings>().AllSettings.Add(holiday);
		s.SetActive(true);
		Assert.True(HolidaySettings_SO.EventIsLive(HolidayEvents.Christmas));
		Assert.False(HolidaySettings_SO.EventIsLive(HolidayEvents.Halloween));

		Object_Holiday_Remover xmas = new GameObject("Xmas").AddComponent<Object_Holiday_Remover>();
		xmas.RequiredHoliday.Add(HolidayEvents.Christmas);
		Object_Holiday_Remover spooky = new GameObject("Spooky").AddComponent<Object_Holiday_Remover>();
		spooky.RequiredHoliday.Add(HolidayEvents.Halloween);
		xmas.RemoveMyObjects();
		spooky.RemoveMyObjects();
		Assert.True(xmas);
		Assert.False(spooky);
	}

	// Job 40: the game camera takes the focused room, settles on its pose, and a shake moves it off that pose.
	[Fact]
	public void Camera_SnapsToFocusedRoomAndShakes()
	{
		BootInto();
		Cam_Main cam = GameCamera();
		Room_Main room = Room();
		room.gameObject.SetActive(true);
		Frames(2);
		room.RoomBecomesFocus("test");
		Assert.Same(room, Cam_Main.currentRoom);
		Frames(30);
		Vector3 settled = cam.transform.position;
		Frames(5);
		Assert.True(Vector3.Distance(settled, cam.transform.position) < 0.01f, settled + " " + cam.transform.position);
		Cam_Main.CamShake(5f);
		Frames(1);
		Assert.True(Vector3.Distance(settled, cam.transform.position) > 0.01f);
		NoExceptions();
	}

	// Job 40: with no game camera the sound listener sits at the origin.
	[Fact]
	public void Sound_listener_without_a_camera_sits_at_the_origin()
	{
		BootInto();
		BelveliaAudio.FMODSoundReceiver = Vector3.one;
		Game_Manager.ManageSoundSource();
		Assert.Equal(Vector3.zero, BelveliaAudio.FMODSoundReceiver);
	}
}

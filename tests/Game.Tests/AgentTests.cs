using UnityEngine;
using Xunit;
using static SceneBuilder;

// Agents: reload, pickup and inventory, NPC AI, squads, executions and grapples, bosses and automatons (jobs 20-25).
public class AgentTests : GameTest
{
	// Job 20: an emptied gun reloads through its grab stages (new mag, lock) and is full again.
	[Fact]
	public void Reload_runs_its_stages_and_fills_the_gun()
	{
		Room_Main room = Stage();
		Combatant_Character dude = Spawn(room, "Gunman", Vector3.zero, held: Gun(6));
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
		Room_Main room = Stage();
		Combatant_Character dude = Spawn(room, "Looter", Vector3.zero, held: Gun());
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
	// EngageAttack fires a round. It must be on camera (a start camera tilted down onto it): off camera its gun stays
	// raised and the fire queue waits.
	[Fact]
	public void Npc_woken_by_a_foe_targets_and_shoots_it()
	{
		Room_Main room = Stage(false);
		room.startCamera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
		Open(room);
		// Madness, through the stage's setter (the attacker-rank limit too): no wakeup or combat emotes, whose ends are
		// animation events.
		Stage_Manager.SetDifficulty(GameDifficulty.Madness);
		StatCard_Ranged card = Gun(30);
		card.AmmoType.Bullet = Asset("Bullet");
		Combatant_Character npc = Spawn(room, "Grunt", Vector3.zero, Factions.AAHW, Controller_Base.ControllerType.NPC, card);
		Combatant_Character foe = Spawn(room, "Hero", new Vector3(0, 0, 4), Factions.Player, Controller_Base.ControllerType.NPC);
		Item_Ranged gun = npc.ReturnHeld_Item(0).amRanged;
		Frames(2);
		AI_Wakeup.ApplyWakeup(npc, foe, foe.Position, false, "attacked");
		Assert.Equal(AI_Wakeup.AlertStatus.Combat, npc.myController.myAlertStatus);
		Assert.Same(foe, npc.myController.myKillTarget);
		Assert.Contains(npc.myController, foe.myTargetClaimer.myClaimants);
		for (int i = 0; i < 600 && gun.myAmmo == 30; i++)
			Frames(1);
		Assert.Equal(29, gun.myAmmo);
		Assert.NotNull(room.allDebris.GetComponentInChildren<Bullet_Main>());
		NoExceptions();
	}

	// Job 22: a foe seen beyond 45 units only makes the NPC hunt, not fight.
	[Fact]
	public void Npc_woken_by_a_distant_foe_hunts()
	{
		Room_Main room = Stage();
		PopupPrefab(UI_Popup.PopupType.Alert);
		Combatant_Character npc = Spawn(room, "Grunt", Vector3.zero, Factions.AAHW, Controller_Base.ControllerType.NPC, Gun());
		Combatant_Character foe = Spawn(room, "Hero", new Vector3(0, 0, 60), Factions.Player, Controller_Base.ControllerType.NPC);
		Frames(2);
		AI_Wakeup.ApplyWakeup_CheckIfAlly(npc, foe, foe.Position, false, "sight");
		Assert.Equal(AI_Wakeup.AlertStatus.Hunting, npc.myController.myAlertStatus);
	}

	// A reload is refused when the gun has no rounds anywhere: none loaded, none in limbo, no spare mags.
	[Fact]
	public void Reload_is_refused_without_spare_ammo()
	{
		Room_Main room = Stage();
		Combatant_Character dude = Spawn(room, "Dry", Vector3.zero, held: Gun(6));
		Item_Ranged gun = dude.ReturnHeld_Item(0).amRanged;
		gun.SetMags(0);
		gun.SetAmmo(0);
		Assert.True(dude.myData.HaveSpareMag(gun.myData)); // the character's own spare mags still count
		dude.myData.MaxOutSpareAmmo(0);
		Assert.False(dude.ReloadWeapon(gun));
		Assert.False(gun.AmReloading());
	}
}

using System;
using UnityEngine;
using Xunit;
using static SceneBuilder;

// Combat, characters: firing, hits, melee, death, throwing, explosions, DoT and buffs (jobs 13-19).
public class CombatTests : GameTest
{
	// The stage, its start camera tilted 45° down onto the room.
	static Room_Main Arena()
	{
		Room_Main room = Stage(false);
		room.startCamera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
		return Open(room);
	}

	static HitData Hit(float damage, Target_Object source, Target_Object target, DamageType type = DamageType.Blunt, DamageSource from = DamageSource.Ranged)
	{
		Vector3 dir = (target.myTransform.position - source.myTransform.position).normalized;
		return new HitData().SetValues(damage, 0f, type, from, dir, 0, target.myTransform.position, -dir, source.myFaction, source, null);
	}

	// Job 14: a hit on a body part runs the checks and lands as trauma on the target's health.
	[Fact]
	public void Hit_on_a_part_adds_trauma_through_the_health_manager()
	{
		Room_Main room = Arena();
		Combatant_Character shooter = Spawn(room, "Shooter", Vector3.zero, Factions.Player);
		Combatant_Character target = Spawn(room, "Target", new Vector3(0, 0, 5));
		Frames(2);
		PartLogger chest = target.myAnimator.myChest.GetComponent<PartLogger>();
		Assert.True(Combat_CharacterHit.HitPart(chest, Hit(4f, shooter, target)));
		Assert.True(target.myTrauma > 0f);
		Assert.NotNull(target.myHitApplicator);
		Frames(2);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Job 16: killing a combatant breaks its corpus and swaps its per-frame update for the dead one.
	[Fact]
	public void KillMe_breaks_the_corpus_and_runs_the_dead_update()
	{
		Room_Main room = Arena();
		Combatant_Character dude = Spawn(room, "Victim", Vector3.zero);
		Frames(2);
		dude.KillMe(KillSource.Damage);
		Assert.Equal(StateList.Dead, dude.myState);
		Assert.True(Health_Manager.ReturnCharacterDead(dude));
		Assert.Equal((Combatant_Base.UpdateFunction)dude.Update_Dead, dude.myUpdateFunction);
		Frames(3);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Job 19: a damage-over-time card ticks through the frames until its whole damage is dealt, then ends.
	[Fact]
	public void DoT_deals_its_whole_damage_over_time_then_ends()
	{
		Room_Main room = Arena();
		Combatant_Character dude = Spawn(room, "Burning", Vector3.zero);
		dude.myData.myHealth = 100f;
		StatCard_DoT burn = Card<StatCard_DoT>("Burn");
		burn.Type = DamageType.Burn;
		burn.Damage = 6f;
		burn.TimeInFrames = 30f;
		burn.DamageFrameBuffer = 10f;
		Assert.True(DoT_Manager.AssignDoT(dude, burn));
		DoT_Instance dot = dude.myDoTs[0];
		Frames(90);
		Assert.Empty(dude.myDoTs);
		Assert.Equal(6f, dot.totalDamageDone, 3);
		Assert.True(dude.myTrauma > 0f);
	}

	// A powerup prefab (body, trigger, the base powerup worth 1) and its collectible card.
	static StatCard_Collectible PowerupCard(string name, bool collectOnDrop = false)
	{
		GameObject prefab = Asset(name);
		prefab.AddComponent<Rigidbody>();
		Item_Powerup powerup = prefab.AddComponent<Item_Powerup>();
		powerup.myTrigger = prefab.AddComponent<SphereCollider>();
		powerup.CollectOnDrop = collectOnDrop;
		powerup.myAmount = 1;
		StatCard_Collectible card = Card<StatCard_Collectible>(name);
		card.myRef = prefab;
		return card;
	}

	// Job 19: a cash powerup collected on drop pays the player the amount asked for, not its prefab's.
	[Fact]
	public void Cash_collected_on_drop_pays_the_requested_amount()
	{
		Room_Main room = Arena();
		PopupPrefab(UI_Popup.PopupType.Bonus);
		Controller_Base.PlayerOne = Spawn(room, "Player", Vector3.zero, Factions.Player);
		EngineLoop.Assets["Stats/Collectible/Powerup_Cash"] = PowerupCard("Powerup_Cash", true);
		int cash = Controller_Base.PlayerOne.myData.myCash;
		Item_Powerup_Cash.GeneratePowerup(40, Vector3.zero, Quaternion.identity, room);
		Assert.Equal(cash + 40, Controller_Base.PlayerOne.myData.myCash);
		Frames(2);
		NoExceptions();
	}

	[Fact]
	public void Spawned_character_runs_its_per_frame_update()
	{
		Room_Main room = Arena();
		Combatant_Character dude = Spawn(room, "Goon", Vector3.zero);
		Frames(3);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// A hit that first reaches the threshold only caps trauma; the next one breaks the outer layer, and
	// regeneration restores the lowest broken layer, or nothing when none is broken.
	[Fact]
	public void Corpus_layers_break_past_the_threshold_and_regenerate_from_the_lowest()
	{
		Room_Main room = Arena();
		StatCard_Character tough = CharacterCard("Tough");
		tough.CorpusBlocks = new[] { tough.CorpusBlocks[0], Card<StatCard_Corpus>("Guard") };
		Combatant_Character dude = Spawn(room, tough, Vector3.zero);
		float health = dude.MyHealth;
		Assert.False(Health_Manager.ApplyDamage(dude, health * 2f, false, false, false, DamageType.Blunt, DamageSource.Melee, null));
		Assert.Equal(health, dude.myTrauma);
		Assert.Equal(-1, Health_Manager.ReturnLowestBrokenCorpusIndex(dude));
		Health_Manager.RegenerateOneCorpus(dude.myData);
		Assert.Equal(1, Health_Manager.ReturnActiveCorpusIndex(dude));
		Assert.True(Health_Manager.ApplyDamage(dude, 1f, false, false, false, DamageType.Blunt, DamageSource.Melee, null));
		Assert.Equal(0, Health_Manager.ReturnActiveCorpusIndex(dude));
		Assert.False(Health_Manager.ReturnCharacterDead(dude));
		Health_Manager.BreakAllCorpus(dude.myData);
		Health_Manager.RegenerateOneCorpus(dude.myData);
		Assert.False(Health_Manager.ReturnCharacterDead(dude));
		Assert.Equal(1, Health_Manager.ReturnLowestBrokenCorpusIndex(dude));
	}

	// Every DoT that a condition ends is ended, not only every other one.
	[Fact]
	public void Ragdoll_ends_every_DoT_that_it_resolves()
	{
		Room_Main room = Arena();
		Combatant_Character dude = Spawn(room, "Wet", Vector3.zero);
		StatCard_DoT[] cards = { Card<StatCard_DoT>("Fire"), Card<StatCard_DoT>("Acid"), Card<StatCard_DoT>("Shock") };
		foreach (StatCard_DoT card in cards)
		{
			card.ConditionsToEnd.Add(DoT_Manager.ResolutionConditions.Ragdoll);
			Assert.True(DoT_Manager.AssignDoT(dude, card));
		}
		DoT_Manager.UpdateDoTs(dude, DoT_Manager.ResolutionConditions.Ragdoll);
		Assert.Empty(dude.myDoTs);
	}

	// A heavy swing's armour pierce is the attacker's ("how much armour your held weapons ignore"), not the target's.
	[Fact]
	public void Heavy_swing_armour_pierce_is_the_attackers()
	{
		Room_Main room = Arena();
		Combatant_Character attacker = Spawn(room, "Brute", Vector3.zero, Factions.Player);
		Combatant_Character target = Spawn(room, "Knight", new Vector3(0, 0, 2));
		target.myData.myProtection_Body = 40f;
		attacker.MyActionValues[Stats_Manager.AttributeAction.MeleeArmorPierce] = 0.3f;
		target.MyActionValues[Stats_Manager.AttributeAction.MeleeArmorPierce] = 0.9f;
		PartLogger chest = target.myAnimator.myChest.GetComponent<PartLogger>();
		Assert.Equal(Combat_CharacterHit.ReturnDamageAfterArmor(10f, 0f, 40f * 0.3f * chest.armorMultiplier, target.MyToughness),
			Combat_CharacterHit.ReturnDamageAfterArmor(10f, 0f, target, chest, DamageSource.Melee, true, attacker), 3);
	}

	// A heavy melee headshot knocks off a worn piece that melee removes, from whichever slot it is in.
	[Fact]
	public void Heavy_headshot_knocks_off_a_removable_mask()
	{
		Room_Main room = Arena();
		StatCard_Armor mask = Card<StatCard_Armor>("Mask");
		mask.Slot = Catalog_Armor.ArmorSlots.Face;
		mask.Traits.Add(ArmorTraits.MeleeRemove);
		mask.myRef = Asset("Mask");
		Item_Armor piece = mask.myRef.AddComponent<Item_Armor>();
		piece.mySMRs = new SkinnedMeshRenderer[0];
		piece.myCollider = mask.myRef.AddComponent<BoxCollider>();
		StatCard_Character card = CharacterCard("Masked");
		card.DefaultArmor = new[] { mask };
		Combatant_Character brute = Spawn(room, "Brute", Vector3.zero, Factions.Player);
		Combatant_Character masked = Spawn(room, card, new Vector3(0, 0, 1));
		Frames(2);
		masked.myData.myProtection_Head = 200f;
		Assert.NotNull(masked.myData.ReturnArmor(Catalog_Armor.ArmorSlots.Face));
		HitData hit = Hit(3f, brute, masked, from: DamageSource.Melee);
		hit.amHeavy = true;
		Combat_CharacterHit.HitPart(masked.myAnimator.myHead.GetComponent<PartLogger>(), hit);
		Assert.Equal(Combat_CharacterHit.HitSeverity.Stopped, hit.myHitResult.myFinalSeverity);
		Frames(1);
		NoExceptions();
		Assert.Null(masked.myData.ReturnArmor(Catalog_Armor.ArmorSlots.Face));
	}

	// Job 13: the attack input fires the held gun once the fire queue has lined it up: a round leaves the
	// magazine, the gun cools down, the shooter recoils, and the bullet flies on (the path check finds nothing).
	[Fact]
	public void Attack_fires_the_held_gun()
	{
		Room_Main room = Arena();
		StatCard_Ranged gun = Gun(6);
		gun.Damage = 5f;
		gun.RateOfFire = 5f;
		gun.Range = 20f;
		gun.Accuracy = 1f;
		gun.AmmoType.Bullet = Asset("Bullet");
		gun.AmmoType.Speed = 1f;
		StatCard_Character gunner = CharacterCard("Gunner");
		gunner.Skills = new[] { SkillsList.OffHandAim };
		Combatant_Character dude = Spawn(room, gunner, Vector3.zero, Factions.Player, held: gun);
		Frames(2);
		Combat_Manager.EngageAim(dude);
		Item_Ranged held = dude.ReturnUsedWeapon(0).LinkedRanged;
		int before = held.myAmmo;
		Combat_Manager.EngageAttack(dude, 0);
		Assert.Equal(before, held.myAmmo);
		Frames(15);
		Assert.Equal(before - 1, held.myAmmo);
		Assert.False(held.ReturnCooledDown());
		Assert.True(dude.myRecoil > 0f);
		Transform bullet = room.allDebris.GetComponentInChildren<Bullet_Main>().transform;
		Vector3 at = bullet.position;
		Frames(3);
		Assert.True(bullet.position.z > at.z);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Job 15: the attack input starts an unarmed swing, the animation's swing and hit events run it (the casts
	// that pick its target find nothing here, so the hit is handed on as the H2H event would), and it lands
	// as trauma; a foe who blocks facing the swing takes a fraction of it.
	[Fact]
	public void Melee_swing_lands_and_a_block_stops_it()
	{
		Room_Main room = Arena();
		Combatant_Character fighter = Spawn(room, "Brawler", Vector3.zero, Factions.Player);
		Char_Data guard = Char_Data.CreateCharacter(CharacterCard("Guard"));
		guard.mySkills.Add(SkillsList.BasicGuard);
		room.ReturnSquadInRoomByTeam(Factions.Enemy, false).AddMember(guard);
		Combatant_Base foe = Combatant_Base.CreateCombatant(guard, room, Controller_Base.ControllerType.Empty, new Vector3(0, 0, 1f), Quaternion.Euler(0f, 180f, 0f));
		Frames(2);
		Combat_Manager.EngageAttack(fighter, 0);
		Assert.Equal(StateList.Melee, fighter.myState);
		fighter.H2H_Swing_U(0);
		Assert.True(fighter.inMeleeSwing);
		fighter.H2H_Hit_U(0);
		Combat_Manager.EngageBlock(foe, true);
		Assert.True(foe.AmBlocking());
		Assert.True(Combat_Manager.HitContact(fighter, foe, 1f, DamageSource.Unarmed, fighter.ReturnUsedWeapon(0), Combat_Manager.H2H_HitTypes.Default, Combat_Manager.H2H_SwingTypes.Default, out HitData hit));
		Assert.Equal(Combat_CharacterHit.HitSeverity.Blocked, hit.myHitSeverity);
		float blocked = foe.myTrauma;
		Combat_Manager.EndBlock(foe);
		Assert.True(Combat_Manager.HitContact(fighter, foe, 1f, DamageSource.Unarmed, fighter.ReturnUsedWeapon(0), Combat_Manager.H2H_HitTypes.Default, Combat_Manager.H2H_SwingTypes.Default, out hit));
		Assert.True(foe.myTrauma - blocked > blocked * 4f);
		fighter.H2H_End();
		Frames(2);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Job 15: a swing that sweeps with both hands ends both sweeps when its animation ends.
	[Fact]
	public void Melee_end_ends_the_sweeps_of_both_hands()
	{
		Room_Main room = Arena();
		Combatant_Character fighter = Spawn(room, "Brawler", Vector3.zero, Factions.Player);
		Frames(2);
		Combat_Manager.EngageAttack(fighter, 0);
		WeaponSweepTracker.NewSweep(fighter, 0, false, false);
		WeaponSweepTracker.NewSweep(fighter, 1, false, false);
		Assert.Equal(2, fighter.mySweeps.Count);
		fighter.H2H_End();
		Assert.Empty(fighter.mySweeps);
		Frames(2);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// The engine's physics messages (OnCollisionEnter, OnTriggerEnter), sent to the component as the engine would.
	static void Send(Component to, string message, object arg)
	{
		for (Type t = to.GetType(); t != null; t = t.BaseType)
		{
			var m = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (m != null)
			{
				m.Invoke(to, new[] { arg });
				return;
			}
		}
		throw new MissingMethodException(message);
	}

	// Job 17: a thrown knife leaves the hand at the animation's throw event and, striking the foe's chest
	// (the collision the physics engine reports), hurts the foe.
	[Fact]
	public void Thrown_weapon_hurts_the_part_it_strikes()
	{
		Room_Main room = Arena();
		StatCard_Weapon knife = Melee("Knife", WeaponCategories.Melee);
		knife.MeleeDamage = 4f;
		knife.MeleeDamageType = DamageType.Piercing;
		Combatant_Character thrower = Spawn(room, "Thrower", Vector3.zero, Factions.Player, held: knife);
		Combatant_Character foe = Spawn(room, "Foe", new Vector3(0, 0, 4f));
		Frames(2);
		Item_Held item = thrower.ReturnHeld_Item(0);
		thrower.EnactThrow(0, false);
		Assert.Equal(StateList.Stun, thrower.myState);
		thrower.ThrowEvent();
		Assert.False(thrower.AmHoldItem(0));
		Assert.True(item.amDeadlyThrown);
		Collider chest = foe.myAnimator.myChest.GetComponent<Collider>();
		chest.gameObject.tag = "CharacterPart";
		Send(item, "OnCollisionEnter", new Collision { collider = chest, contacts = new[] { new ContactPoint { point = chest.transform.position, normal = Vector3.back } } });
		Assert.True(foe.myTrauma > 0f);
		Frames(2);
		Assert.Empty(EngineLoop.Exceptions);
	}

	// Job 18: a hazard hurts a character whose part stays in its trigger (the stay message the engine sends each
	// frame), once per FramesBetweenHits however many of its parts are inside, and never its linked owner.
	[Fact]
	public void Hazard_hurts_a_part_inside_it_once_per_interval()
	{
		Room_Main room = Arena();
		Combatant_Character owner = Spawn(room, "Boss", new Vector3(3, 0, 0), Factions.Player);
		Combatant_Character dude = Spawn(room, "Victim", Vector3.zero);
		GameObject area = Child(room.allObstacles, "Spikes");
		area.AddComponent<BoxCollider>().isTrigger = true;
		Hazard_Core spikes = area.AddComponent<Hazard_Core>();
		spikes.Damage = 2f;
		spikes.FramesBetweenHits = 10f;
		spikes.LinkToOwner(owner);
		Frames(2);
		Collider chest = dude.myAnimator.myChest.GetComponent<Collider>(), head = dude.myAnimator.myHead.GetComponent<Collider>();
		Collider ownChest = owner.myAnimator.myChest.GetComponent<Collider>();
		chest.tag = head.tag = ownChest.tag = "CharacterPart";
		int hits = 0;
		for (int i = 0; i < 30; i++)
		{
			float before = dude.myTrauma;
			Send(spikes, "OnTriggerStay", chest);
			Send(spikes, "OnTriggerStay", head);
			Send(spikes, "OnTriggerStay", ownChest);
			if (dude.myTrauma > before)
				hits++;
			Frames(1);
		}
		Assert.Equal(3, hits);
		Assert.Equal(0f, owner.myTrauma);
		NoExceptions();
	}

	// The player's aiming reticle, a prefab the player controller loads: each part Target_Main holds, drawn by a renderer.
	static void Reticle()
	{
		GameObject root = Asset("Target_Reticle");
		Target_Main reticle = root.AddComponent<Target_Main>();
		foreach (var f in typeof(Target_Main).GetFields())
		{
			GameObject part = Child(root, f.Name);
			if (f.FieldType == typeof(SpriteRenderer) || f.FieldType == typeof(ParticleSystem) || f.FieldType == typeof(Projector) || f.FieldType == typeof(XftWeapon.XWeaponTrail))
				f.SetValue(reticle, part.AddComponent(f.FieldType));
			else
				part.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			if (f.FieldType == typeof(GameObject))
				f.SetValue(reticle, part);
			else if (f.FieldType == typeof(Transform) || f.FieldType == typeof(Renderer))
				f.SetValue(reticle, f.FieldType == typeof(Transform) ? part.transform : part.GetComponent<Renderer>());
		}
		reticle.myTrail.MyMaterial = new Material((Shader)null);
		EngineLoop.Assets["GUI/Target_Reticle"] = root;
	}

	// Job 15: a duelist with Parry (the player, facing where the mouse aims) who clicks block just before a sword swing
	// lands takes none of it and stuns the swordsman.
	[Fact]
	public void Parry_takes_no_damage_and_stuns_the_attacker()
	{
		Room_Main room = Arena();
		Reticle();
		EngineLoop.Assets["Effects/Particles_RicochetBlock"] = Asset("Ricochet");
		StatCard_Character card = CharacterCard("Duelist");
		card.Skills = new[] { SkillsList.BasicBlock, SkillsList.Parry };
		Combatant_Character swordsman = Spawn(room, "Swordsman", Vector3.zero, held: Melee("Sword", WeaponCategories.Melee));
		Combatant_Character duelist = Spawn(room, card, new Vector3(0, 0, 1f), Factions.Player, Controller_Base.ControllerType.Player, Melee("Sabre", WeaponCategories.Melee));
		Frames(30);
		GameObject hud = new GameObject("UI_Game");
		hud.SetActive(false);
		UI_Game.currentUI_Game = hud.AddComponent<UI_Game>();
		// The swordsman steps in where the duelist aims, facing him.
		Vector3 aim = (duelist.aim_Final - duelist.Position).normalized;
		swordsman.myTransform.position = duelist.Position + aim;
		swordsman.myTransform.rotation = Quaternion.LookRotation(-aim);
		Combat_Manager.EngageBlock(duelist, true);
		Combat_Manager.HitContact(swordsman, duelist, 1f, DamageSource.Melee, swordsman.ReturnUsedWeapon(0), Combat_Manager.H2H_HitTypes.Default, Combat_Manager.H2H_SwingTypes.Default);
		Assert.Equal(0f, duelist.myTrauma);
		Assert.Equal(StateList.Stun, swordsman.myState);
		Frames(2);
		NoExceptions();
	}
}

/*
 * Powerup subclass that gives its collector an Invulnerable buff; its collectible card is found by
 * name on first request and kept in a static field for later spawns.
 */
using UnityEngine;

public class Item_Powerup_Invulnerable : Item_Powerup
{
	protected static StatCard_Collectible prefab_Invulnerable;

	public static Item_Powerup_Invulnerable GeneratePowerup( Vector3 inPos, Quaternion inRot, Room_Main inRoom ) {
		return Item_Powerup.GeneratePowerup<Item_Powerup_Invulnerable>( ReturnRef(), inPos, inRot, inRoom );
	}

	private static StatCard_Collectible ReturnRef() {
		prefab_Invulnerable = prefab_Invulnerable ?? StatCard_Base.ReturnCardByName<StatCard_Collectible>( "Powerup_Invulnerable" );
		return prefab_Invulnerable;
	}

	protected override string MyPopupString {
		get {
			return "<color=#FFFF00>INVULNERABLE</color>";
		}
	}

	public override void ApplyEffects( Combatant_Base inChar ) {
		// The buff is applied before base.ApplyEffects, which plays the sound, shows the popup and
		// despawns the powerup.
		Buffs_Manager.AddBuff( inChar, Buffs_Manager.BuffEffects.Invulnerable, 900f );
		base.ApplyEffects( inChar );
	}
}

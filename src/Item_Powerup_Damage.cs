/*
 * Powerup subclass that adds a damage buff to its collector; its collectible card is fetched by
 * name on first use and cached in a static field.
 */
using UnityEngine;

public class Item_Powerup_Damage : Item_Powerup {
	protected static StatCard_Collectible prefab_Damage;

	public static Item_Powerup_Damage GeneratePowerup( Vector3 inPos, Quaternion inRot, Room_Main inRoom ) {
		return Item_Powerup.GeneratePowerup<Item_Powerup_Damage>( ReturnRef(), inPos, inRot, inRoom );
	}

	private static StatCard_Collectible ReturnRef() {
		prefab_Damage = prefab_Damage ?? StatCard_Base.ReturnCardByName<StatCard_Collectible>( "Powerup_Damage" );
		return prefab_Damage;
	}

	protected override string MyPopupString {
		get {
			return "<color=#FFFF00>TRIPLE DAMAGE</color>";
		}
	}

	public override void ApplyEffects( Combatant_Base inChar ) {
		// The buff is added before base.ApplyEffects plays the sound, shows the popup and despawns
		// the powerup.
		Buffs_Manager.AddBuff( inChar, Buffs_Manager.BuffEffects.DoubleDamage, 900f );
		base.ApplyEffects( inChar );
	}
}

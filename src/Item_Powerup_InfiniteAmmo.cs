/*
 * Powerup subclass that grants its collector an InfiniteAmmo buff; the collectible card is looked
 * up by name once and then reused from a static field.
 */
using UnityEngine;

public class Item_Powerup_InfiniteAmmo : Item_Powerup {
	protected static StatCard_Collectible prefab_Ammo;

	public static Item_Powerup_InfiniteAmmo GeneratePowerup( Vector3 inPos, Quaternion inRot, Room_Main inRoom ) {
		return Item_Powerup.GeneratePowerup<Item_Powerup_InfiniteAmmo>( ReturnRef(), inPos, inRot, inRoom );
	}

	private static StatCard_Collectible ReturnRef() {
		prefab_Ammo = prefab_Ammo ?? StatCard_Base.ReturnCardByName<StatCard_Collectible>( "Powerup_InfAmmo" );
		return prefab_Ammo;
	}

	protected override string MyPopupString {
		get {
			return "<color=#FFFF00>UNLIMITED AMMO</color>";
		}
	}

	public override void ApplyEffects( Combatant_Base inChar ) {
		// The buff comes first, then base.ApplyEffects handles sound, popup and despawn for this
		// powerup.
		Buffs_Manager.AddBuff( inChar, Buffs_Manager.BuffEffects.InfiniteAmmo, 900f );
		base.ApplyEffects( inChar );
	}
}

/*
 * Powerup subclass that grants its collector a SpeedBoost buff; the collectible card is fetched by
 * name once and cached in a static field.
 */
using UnityEngine;

public class Item_Powerup_Speed : Item_Powerup
{
	protected static StatCard_Collectible prefab_Speed;

	public static Item_Powerup_Speed GeneratePowerup( Vector3 inPos, Quaternion inRot, Room_Main inRoom ) {
		return Item_Powerup.GeneratePowerup<Item_Powerup_Speed>( ReturnRef(), inPos, inRot, inRoom );
	}

	private static StatCard_Collectible ReturnRef() {
		prefab_Speed = prefab_Speed ?? StatCard_Base.ReturnCardByName<StatCard_Collectible>( "Powerup_Speed" );
		return prefab_Speed;
	}

	protected override string MyPopupString {
		get {
			return "<color=#FFFF00>SPEED BOOST</color>";
		}
	}

	public override void ApplyEffects( Combatant_Base inChar ) {
		// The buff is added first, then base.ApplyEffects plays the sound, shows the popup and
		// despawns this powerup.
		Buffs_Manager.AddBuff( inChar, Buffs_Manager.BuffEffects.SpeedBoost, 900f );
		base.ApplyEffects( inChar );
	}
}

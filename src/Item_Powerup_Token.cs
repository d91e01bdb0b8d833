/*
 * Powerup subclass that credits a token to its collector; the card is looked up by name on first
 * use and cached statically.
 */
using UnityEngine;

public class Item_Powerup_Token : Item_Powerup {
	protected static StatCard_Collectible prefab_Token;

	public static Item_Powerup_Token GeneratePowerup( Vector3 inPos, Quaternion inRot, Room_Main inRoom ) {
		return Item_Powerup.GeneratePowerup<Item_Powerup_Token>( ReturnRef(), inPos, inRot, inRoom );
	}

	private static StatCard_Collectible ReturnRef() {
		prefab_Token = prefab_Token ?? StatCard_Base.ReturnCardByName<StatCard_Collectible>( "Powerup_Token" );
		return prefab_Token;
	}

	protected override string MyPopupString {
		get { return "+<color=#FFFF00>TOKEN</color>"; }
	}

	public override void ApplyEffects( Combatant_Base inChar ) {
		// Arena_Manager.CollectToken credits the token before base.ApplyEffects handles sound,
		// popup and despawn.
		Arena_Manager.CollectToken( inChar );
		base.ApplyEffects( inChar );
	}
}

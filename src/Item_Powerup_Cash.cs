using UnityEngine;

public class Item_Powerup_Cash : Item_Powerup {
	protected static StatCard_Collectible prefab_Cash;

	public static Item_Powerup_Cash GeneratePowerup( int inAmount, Vector3 inPos, Quaternion inRot, Room_Main inRoom ) {
		Item_Powerup basePowerup = ReturnRef().GenerateRefObj( inPos, inRot ) as Item_Powerup;
		basePowerup.myCard = ReturnRef();
		// The amount is set on the base before Init, so a CollectOnDrop cash powerup pays out the
		// requested amount.
		basePowerup.myAmount = inAmount;
		Item_Powerup_Cash powerup = Item_Powerup.GeneratePowerup<Item_Powerup_Cash>( basePowerup, inPos, inRot, inRoom );
		return powerup;
	}

	private static StatCard_Collectible ReturnRef() {
		// The card is looked up by name once and then cached for all cash powerups.
		prefab_Cash = prefab_Cash ?? StatCard_Base.ReturnCardByName<StatCard_Collectible>( "Powerup_Cash" );
		return prefab_Cash;
	}

	protected override string MyPopupString {
		get {
			return "+ $<color=#FFFF00>" + myAmount + "</color>";
		}
	}

	public override void ApplyEffects( Combatant_Base inChar ) {
		//	Grant cash
		Arena_Manager.CollectCash( inChar, myAmount );
		base.ApplyEffects( inChar );
		// Zeroed after paying out, so the same object cannot grant cash a second time.
		myAmount = 0;
	}
}

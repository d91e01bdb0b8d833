/*
 * Replaces the base card check by looking up the weapon or collectible card named in MadCard.
 */
using UnityEngine;

public class Item_DataAssigner_MadCard : Item_DataAssigner {
	[Header(" ========== MAD CARD ========== ")]
	[Space(30f)]
	public string MadCard = "";

	private void Awake() {
		myItem = StatCard_Item.ReturnItemByName_Weapon_Collect(MadCard);

		if (myItem == null) {
			Destroy(gameObject);
			return;
		}
	}
}

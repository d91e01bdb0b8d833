using UnityEngine;

/// <summary>
/// Spawns like its base, then ties the created item's power-cord addon to a power source and a
/// return point.
/// </summary>
public class Item_DataAssigner_Special_PowerCord : Item_DataAssigner {
	public Transform ConnectedPowerSource;
	public Transform ReturnToPoint;

	public void DropPlug() {
		CreateItem();
	}

	public override Item_Main CreateItem() {
		Item_Main createdItem = base.CreateItem();
		createdItem.GetComponent<Item_Addon_PowerCord>().AttachToBase(ConnectedPowerSource, ReturnToPoint);
		return createdItem;
	}
}

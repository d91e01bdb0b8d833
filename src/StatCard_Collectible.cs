/*
 * Item card for collectibles, which adds a collect sound event.
 */
using System;
using UnityEngine;

[Serializable]
public class StatCard_Collectible : StatCard_Item
{
	#region ### PROPERTIES ###

	[FMODUnity.EventRef]
	public string myCollectSound;

	#endregion

	#region ### HELPERS ###

	/// <summary>
	/// Reuses any Item_Main already on the object and adds Item_Collectible only when none exists.
	/// </summary>
	protected override MonoBehaviour ReturnRefObjComponent(GameObject inObj)
	{
		Item_Main existing = inObj.GetComponent<Item_Main>();
		if (existing != null)
			return existing;
		return inObj.AddComponent<Item_Collectible>();
	}

	#endregion
}

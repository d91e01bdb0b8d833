/*
 * Card for weapon add-ons and mods that builds its item through the add-on catalog and reports its
 * runtime type as its catalog type.
 */
using UnityEngine;

#region Setup

[System.Serializable]
public class StatCard_WeaponAddon : StatCard_WeaponStats_Additional
{
    [Header(" >> VALUES: ADDONS & MODS")]
    public WeaponAddons Type;

    protected override MonoBehaviour ReturnRefObjComponent(GameObject inObj)
    {
        return inObj.GetComponent<Item_WeaponAddon>();
    }

    public override Item_Data GenerateMe()
    {
        return Catalog_Weapons.GenerateAddon(this);
    }

    public override Item_Data GenerateForStore(int inTier = 0)
    {
        Item_Data outData = GenerateMe();
        outData.SetPrice();
        // Unlike weapons, store add-ons are priced but not registered.
        return outData;
    }

    protected override System.Type ReturnCatalogType()
    {
        // GetType returns the runtime subclass, so derived add-on cards are catalogued under their
        // own type.
        return this.GetType();
    }
}
#endregion

/*
 * Card for thrown weapons that builds its item through the thrown-weapon catalog and reports
 * whether it occupies the grenade slot.
 */
using UnityEngine;

#region Setup

[System.Serializable]
public class StatCard_Thrown : StatCard_WeaponStats_Additional
{
    [Header(" >> VALUES: THROWN")]
    public bool GrenadeSlotOnly = true;

    public override Item_Data GenerateMe()
    {
        return Catalog_Weapons.GenerateWeapon_Thrown(this);
    }

    public override Item_Data GenerateForStore(int inTier)
    {
        // Store copies are priced and then registered after generation.
        Item_Data outData = GenerateMe();
        outData.SetPrice();
        outData.RegisterMe();
        return outData;
    }

    public override bool AmGrenadeSlot()
    {
        return GrenadeSlotOnly;
    }

    public override bool CanTakeAttachments()
    {
        // Thrown weapons never accept attachments.
        return false;
    }
}
#endregion

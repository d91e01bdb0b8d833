/*
 * Spawns an ammo pickup in a room. The overloads chain toward the last one, resolving the ammo
 * card from its name and a random facing rotation. The last overload creates the card's object,
 * initializes it, records the card and amount, tosses it upward, then hands it to the room as a
 * pickup.
 */
using UnityEngine;
using Steamworks;

public class Item_Powerup_Ammo_OLD : Item_Powerup
{
    private int ammoCount;
    private StatCard_Ammo myAmmo;

    public static Item_Powerup_Ammo_OLD GeneratePowerup(string inType, int inAmount, Vector3 inPos, Room_Main inRoom)
    {
        return GeneratePowerup(StatCard_Base.ReturnCardByName<StatCard_Ammo>(inType), inAmount, inPos, inRoom);
    }

    public static Item_Powerup_Ammo_OLD GeneratePowerup(StatCard_Ammo inAmmo, int inAmount, Vector3 inPos, Room_Main inRoom)
    {
        // The rotation points the forward axis straight up, with its up axis set randomly by
        // randFacingVect.
        return GeneratePowerup(inAmmo, inAmount, inPos, Quaternion.LookRotation(Vector3.up, PriteVan.randFacingVect()), inRoom);
    }

    public static Item_Powerup_Ammo_OLD GeneratePowerup(StatCard_Ammo inAmmo, int inAmount, Vector3 inPos, Quaternion inRot, Room_Main inRoom)
    {
        Item_Powerup_Ammo_OLD returnItem;

        // The card's object must be this type, or the as cast yields null and Init throws.
        returnItem = inAmmo.GenerateRefObj(inPos, inRot) as Item_Powerup_Ammo_OLD;
        returnItem.Init(inRoom, returnItem.myCard);
        // For example, card "Shell" with amount 12 is named "Ammo_Shell_12".
        returnItem.name = "Ammo_" + inAmmo.name + "_" + inAmount;
        returnItem.ammoCount = inAmount;
        returnItem.myAmmo = inAmmo;

        // An impulse of 5 units straight up makes the pickup pop into the air on spawn.
        returnItem.myRigidbody.AddForce(Vector3.up * 5, ForceMode.Impulse);


        inRoom.GiveToRoom(returnItem);
        returnItem.MakePickupable(inRoom);

        return returnItem;
    }

    public override void ApplyEffects(Combatant_Base inChar)
    {
        // Adds nothing over the base effects.
        base.ApplyEffects(inChar);
    }
}

/*
 * Creates and collects pickups. The generators build data from a card, instantiate the card's
 * reference object at a given pose, run Init, drop the item into a room when one is given and tag
 * it "Item". CollectMe hands the item to a character and blocks further pickup. It then shows a
 * bonus popup with the name wrapped at 20 characters, plays the card's collect sound and despawns
 * the item.
 */
using UnityEngine;
#pragma warning disable 0649

public class Item_Collectible : Item_Main {
    public Item_Data_Collectible myData;

    protected override void PreInit(Item_Data inData) {
        myData = inData as Item_Data_Collectible;
        base.PreInit(inData);
        // The collectible link is set after base PreInit has run.
        amCollectible = this;
    }

    public static Item_Data_Collectible GenerateCollectible_Data(StatCard_Collectible inCard) {
        return DataObject.NewData<StatCard_Collectible, Item_Data_Collectible> (ref inCard);
    }

    public static Item_Collectible GenerateCollectible(StatCard_Collectible inCard, Vector3 inPos, Quaternion inRot, Room_Main inRoom){
        return GenerateCollectible(GenerateCollectible_Data(inCard), inPos, inRot, inRoom);
    }


    public static Item_Collectible GenerateCollectible(Item_Data_Collectible inData, Vector3 inPos, Quaternion inRot, Room_Main inRoom){
        Item_Collectible item = inData.myCard.GenerateRefObj (inPos, inRot) as Item_Collectible;
        item.Init (inData);
        // With no room, the item is created but not dropped into one.
        if(inRoom)item.ItemDrop (inRoom);
        item.tag = "Item";
        return item;
    }

    public void CollectMe(Combatant_Base inChar){
        ItemPickup (inChar);
        MakeUnpickupable ();
        UI_Popup.CreatePopup(UI_Popup.PopupType.Bonus, ReturnPickupObject().transform, myRoom, null, TextFormatter.AddLineBreaksByMaxLineLength(20, "+" + myData.myName), 150, 1, Vector3.up * 2.5f);
        Audio_Manager.PlaySound((myData.myCard as StatCard_Collectible).myCollectSound, transform.position, 1, myRoom);
        DeSpawn();
    }

    public override Material ReturnDefaultSelectionMaterial(int inColorIndex, Combatant_Base inUser){
        // Shifts the color index by 6 before the base lookup, so a request for index 0 asks for 6.
        inColorIndex += 6;
        return base.ReturnDefaultSelectionMaterial (inColorIndex, inUser);
    }
}

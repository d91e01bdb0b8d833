/*
 * Turns an item stat card into a live item in the scene and then switches the spawner object off.
 * Awake removes spawners with no card, Start calls CreateItem once, and CreateItem hands the card
 * to the static Create_Item, which picks a factory by card type, then applies the quest flag,
 * serial number, extra magazines, physics and parenting. Ammo cards are the exception: CreateItem
 * hides the spawner without creating anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item_DataAssigner : MonoBehaviour {

   public Vector3 SpawnForce_World = Vector3.zero;
   public string SerialNumber;


    public StatCard_Item myItem;
    public List<StatCard_WeaponAddon> myAddons_DISABLED;
    [HideInInspector]
    public Item_Main myCreatedItemRef;

    public bool amQuest;
    public bool physicsStartOn;
    public bool preserveParent;
    public int extraMags;

    void Awake()
    {

        // With no card there is nothing to spawn, so the spawner object is destroyed before Start
        // can call CreateItem.
        if(myItem == null)
        {
            Destroy(gameObject);
            return;
        }
    }

	void Start()
    {
        CreateItem();
    }

    public virtual Item_Main CreateItem()
    {
        // Ammo is checked before Create_Item, so this path never reaches Create_Ammo.
        if (myItem.ReturnIsType(typeof(StatCard_Ammo)))
        {
            gameObject.SetActive(false);
            return null;
        }


        // The room is the nearest Room_Main above this spawner, and the item keeps this spawner's
        // world pose.
        Item_Main createdItem = myCreatedItemRef = Create_Item(myItem, GetComponentInParent<Room_Main>(), transform.position, transform.rotation);

        if (amQuest)
        {
            createdItem.QuestObject_Assign();
        }
        createdItem.SetSerialNumber(SerialNumber);

        // Magazines are added only when the item has a ranged part; otherwise extraMags is
        // ignored.
        if(extraMags > 0 && createdItem.amRanged)
        {
            createdItem.amRanged.GiveMags(extraMags);
        }

        createdItem.EnableCollision(physicsStartOn);
        createdItem.myCollider.enabled = true;
        // The 0.1 lift keeps a physics-enabled item clear of the surface it sits on before the
        // world-space impulse is applied.
        if (physicsStartOn)
        {
            createdItem.myTransform.position += (Vector3.up*0.1f);
            createdItem.myRigidbody.AddForce(SpawnForce_World, ForceMode.Impulse);
        }

        if (preserveParent)
        {
            createdItem.transform.SetParent(transform.parent);
        }
        // The spawner is hidden after every spawn, so a later call happens only by calling
        // CreateItem directly.
        gameObject.SetActive(false);
        return createdItem;
    }


    //Static Functionality Calls
    public static Item_Main Create_Item(StatCard_Item inItem, Room_Main inRoom, Vector3 inPos, Quaternion inRot)
    {
        // Checks run in order ammo, weapon, collectible, and the first match decides the factory;
        // any other card type gives null.
        if (inItem.ReturnIsType(typeof(StatCard_Ammo)))
            return Create_Ammo(inItem as StatCard_Ammo, inRoom, inPos, inRot);
        if (inItem.ReturnIsType(typeof(StatCard_Weapon)))
            return Create_Weapon(inItem as StatCard_Weapon, inRoom, inPos, inRot);
        if (inItem.ReturnIsType(typeof(StatCard_Collectible)))
            return Create_Collectible(inItem as StatCard_Collectible, inRoom, inPos, inRot);
        return null;
    }

    public static Item_Collectible Create_Collectible(StatCard_Collectible inItem, Room_Main inRoom, Vector3 inPos, Quaternion inRot)
    {
        return Item_Collectible.GenerateCollectible(inItem, inPos, inRot, inRoom);
    }

    public static Item_Powerup_Ammo_OLD Create_Ammo(StatCard_Ammo inItem, Room_Main inRoom, Vector3 inPos, Quaternion inRot)
    {
        return Item_Powerup_Ammo_OLD.GeneratePowerup(inItem, inItem.DefaultPickupAmount, inPos, inRot, inRoom);
    }

    public static Item_Held Create_Weapon(StatCard_Weapon inItem, Room_Main inRoom, Vector3 inPos, Quaternion inRot)
    {
        return Item_Held.CreateHeld(Catalog_Weapons.GenerateHeld(inItem), inPos, inRot, inRoom);
    }


}

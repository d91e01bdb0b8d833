/*
 * Acts as a socket that holds at most one power-cord item. An item tagged "Weapon" that enters the
 * trigger is connected only if it has an Item_Addon_PowerCord, no owner and the deadly-thrown
 * flag. Connecting snaps the item to WeaponPoint, calls the cord's PlugMe and plays feedback. The
 * per-cord DisconnectPlug overload clears the slot, relights the outlet and flings the item away.
 * The light animators get Status 1 when the outlet is free, 0 when plugged and -1 when disabled.
 */
using System.Collections.Generic;
using UnityEngine;


public class Interactive_PowerOutlet : MonoBehaviour
{
    [FMODUnity.EventRef] public string AttachSound;
    [FMODUnity.EventRef] public string DetachSound;
    public GameObject AttachFX;
    public Transform WeaponPoint;
    public List<Animator> ActiveLights = new List<Animator>();
    private Item_Addon_PowerCord currentPlug;

    public GameObject DisableOn;

    void Start()
    {
        for (int i = 0; i < ActiveLights.Count; i++)
        {
            ActiveLights[i].SetInteger("Status", 1);
        }

        // DisableOn stays hidden until DisableOutlet shows it.
        DisableOn.SetActive(false);
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Weapon") { return; }
        // Only one plug at a time; a cord entering while the outlet is occupied is ignored.
        if (currentPlug) { return; }

        Item_Addon_PowerCord wep = other.GetComponent<Item_Addon_PowerCord>();

        if (!wep) { return; }
        // Rejects a cord that someone holds or that is not flagged deadly-thrown, so carrying a
        // cord into the trigger does not connect it.
        if (wep.myItem.myOwner || !wep.myItem.amDeadlyThrown) { return; }

        ConnectPlug(wep);
    }
    /// <summary>
    /// Public so a cord can be connected without the trigger checks; the item is posed at
    /// WeaponPoint before PlugMe is called.
    /// </summary>
    public void ConnectPlug(Item_Addon_PowerCord inPower)
    {
        currentPlug = inPower;

        currentPlug.myItem.myTransform.rotation = WeaponPoint.rotation;
        currentPlug.myItem.myTransform.position = WeaponPoint.position;

        inPower.PlugMe(this);
        Audio_Manager.PlaySound(AttachSound, 1);
        // The effect is parented to the outlet and activated explicitly after it is created.
        Instantiate(AttachFX, transform.position, transform.rotation, transform).gameObject.SetActive(true);
        for (int i = 0; i < ActiveLights.Count; i++)
        {
            ActiveLights[i].SetInteger("Status", 0);
        }
    }
    public void DisconnectPlug()
    {
        // Does nothing when empty; this overload only calls the cord's Unplug and never resets
        // currentPlug itself.
        if (!currentPlug) { return; }

        currentPlug.Unplug(true);
    }
    public void DisconnectPlug(Item_Addon_PowerCord inPower)
    {
        // Ignores any cord other than the one held, so a call with another cord cannot clear the
        // slot.
        if (inPower != currentPlug) { return; }
        currentPlug = null;
        Audio_Manager.PlaySound(DetachSound, 1);
        for (int i = 0; i < ActiveLights.Count; i++)
        {
            ActiveLights[i].SetInteger("Status", 1);
        }
        // Launch velocity combines randNum(7, 11) along forward, randNum(5, 8) upward and
        // randNum(-3, 3) sideways, applied as a VelocityChange so mass does not matter.
        Vector3 vel = (transform.forward * PriteVan.randNum(7, 11)) + (Vector3.up * PriteVan.randNum(5, 8)) + (transform.right * PriteVan.randNum(-3, 3));
        inPower.myItem.myRigidbody.AddForce(vel, ForceMode.VelocityChange);

    }
    public bool AmPlugged()
    {
        return currentPlug != null;
    }

    /// <summary>
    /// Disconnects first, then marks the lights -1, turns off the collider so no more cords can
    /// trigger, and shows DisableOn.
    /// </summary>
    public void DisableOutlet()
    {
        DisconnectPlug();
        for (int i = 0; i < ActiveLights.Count; i++)
        {
            ActiveLights[i].SetInteger("Status", -1);
        }
        GetComponent<Collider>().enabled = false;
        DisableOn.SetActive(true);
    }

}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Locker settings a modder puts beside a proxy or custom object; Converter_Proxy copies them onto an Addon_LockerStorage.
/// </summary>
public class CustomAddon_Locker : SceneObj
{
    #region Properties

    public bool StartOpen;
    public bool StartSpawned = true;
    public int ExtraMags;
    public bool CloseOnEmpty;
    public bool RespawnOnClose;
    public bool DespawnPreviousOnRespawn;
    public bool WeaponsAreQuest;
    public float ExpelForce;
    public float PowerupValue;
    public Transform[] ItemStickPoints;
    public Transform DropPoint;
    public List<string> Contents = new List<string>();
    public List<string> AssignedSerialNumbers = new List<string>();

    #endregion
}

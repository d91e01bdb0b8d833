/*
 * Holds the base door settings that CustomObj_Door extends. These are a ProxyType naming the door
 * kind, a linked door or scene entrance, and flags for spawning, return and lockdown. Further
 * flags cover the user's invincible, untargetable and intangible states.
 */
using UnityEngine;

public class ProxyObj_Door : ProxyObj_REPOSITORY
{
    #region Properties

    /// <summary>
    /// Defaults to Standard; EMPTY is the enum's first value, so a zero value means EMPTY.
    /// </summary>
    public ProxyType Type = ProxyType.Standard;
    public ProxyObj_Door LinkedDoor;
    public bool DisableSpawn;
    public string LinkedScene = "";
    public string LinkedSceneEntrance = "";
    public bool NoReturn;
    public bool IgnoreLockdown;
    public bool UserInvincible;
    public bool UserUntargetable;
    public bool UserIntangible;

    #endregion

    #region Enums

    public enum ProxyType
    {
        EMPTY,
        Standard,
        Enemy,
        Side,
        FourthWall,
        Swing,
        Heavy,
        G03LM,
        Elevator,
        Garage,
        Double,
        Manhole,
        FloorGrate,
        Fissure,
        FissureGlow,
        Ground,
        GroundWood,
        Vent,
        VentDrop,
        VentSide,
        VentFan,
        ZedFan,
        Rapel,
        Transition,
        Instant_x3,
        DropIn,
        DropIn_x5,
        Launched_x3,
        Ledge,
        Ledge_x3,
        Rail
    }
    #endregion
}

/*
 * Holds a custom seat's inspector settings as plain public fields with no behaviour of their own,
 * on top of the inherited ProxyObj_Seat fields. The sound strings are FMOD event paths picked in
 * the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A modder-built seat: Converter_Proxy adds a Seat to this object and fills it from these settings.
/// </summary>
public class CustomObj_Seat : ProxyObj_Seat
{
    #region Properties

    public string DriverCard = "";
    public string DriverCard_Player = "";
    public bool AimReticleOn;

    [Header("Flavors")]
    public Animator LinkedAnimator;
    public string EnterAnim = "";
    public string IdleLoop = "";
    public List<string> ExitAnims = new List<string>();
    public Transform EnterPoint;
    public float EnterRange = 2;
    public string EnterText = "";
    public string ExitText = "";
    [FMODUnity.EventRef] public string SoundEnter = "";
    [FMODUnity.EventRef] public string SoundLeave = "";
    [FMODUnity.EventRef] public string SoundLock = "";
    public Transform Point_UI;

    [Header("Entry & Sitting")]
    public bool LeaveOnAnyAction;
    public Transform SitPoint;
    public bool LookAtPeople;
    public bool WalkAwayOnExit;
    public bool AmExitLocked;

    [Header("Use Restrictions")]
    public List<string> AllowedSerials;
    public GameObject[] EnabledOnOccupied;

    #endregion
}

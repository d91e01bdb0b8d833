/*
 * Holds a custom door's inspector settings as plain public fields with no behaviour of their own,
 * on top of the ProxyObj_Door fields it inherits. The Header attributes only group fields in the
 * Unity inspector. FMODUnity.EventRef lets each sound string be picked there as an FMOD event
 * path.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A modder-built door: Converter_Proxy adds an Entrance_Base to this object and fills it from these settings.
/// </summary>
public class CustomObj_Door : ProxyObj_Door
{
    #region Properties

    public Animator LinkedAnimator;
    public Transform Mask;
    public List<ProxyObj_Door> MutuallyExclusiveDoors = new List<ProxyObj_Door>();

    [Header("Flavors")]
    public string EnterAnim = "";
    public List<string> IdleLoops = new List<string>();
    public List<string> ExitAnims = new List<string>();
    public Transform EnterPoint;
    /// <summary>
    /// Starts at 2, while the float timers below start at 0.
    /// </summary>
    public float EnterRange = 2;
    public string EnterText = "";
    [FMODUnity.EventRef] public string SoundEnter = "";
    [FMODUnity.EventRef] public string SoundLeave = "";
    [FMODUnity.EventRef] public string SoundLock = "";
    [FMODUnity.EventRef] public string SoundOpen = "";
    [FMODUnity.EventRef] public string SoundClose = "";
    public Transform Point_UI;

    [Header("Entrance Toggles")]
    public bool SnapToFloor;
    public bool SpawnWhenClosed;
    public bool ExitWhenClosed;
    public bool NoClosingOrOpening;
    public bool ForcePathLockExit;
    public Entrance_Base.ExitSpeed ExitType = Entrance_Base.ExitSpeed.Run;
    /// <summary>
    /// Starts at 1, so as a multiplier it leaves the speed unchanged unless set.
    /// </summary>
    public float UseSpeedMult = 1;
    public float SpawnBufferTime;
    public float DoorOpenTime;
    public float StartupWaitTime;
    public bool ClearStartupWaitAfterFirst;
    /// <summary>
    /// Unless changed in the inspector, the door starts Closed and its users leave at the Run exit
    /// speed.
    /// </summary>
    public Entrance_Base.DoorStatus StartingStatus = Entrance_Base.DoorStatus.Closed;

    [Header("Access Lights")]
    public Animator[] AccessLights;
    public bool DisableLightIfNoLink;

    [Header("Starting/Exit Points")]
    public Transform[] StartPoints;
    public Transform[] ExitPoints;

    #endregion
}

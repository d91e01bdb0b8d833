/*
 * Holds the inspector settings of a modded room as plain fields with no behaviour of its own. They
 * cover the folders for characters, waypoints and background, the camera and border objects,
 * camera leeway, skybox, ambient light and sound, fog, and the flags for starting, lockout,
 * deactivation and arena use.
 */
using UnityEngine;

/// <summary>
/// A modder's room placeholder; Converter_Proxy replaces it with a Room_Main and moves its children over.
/// </summary>
public class RoomObj : ProxyObj
{
    #region Properties

    [Header("Folders")]
    public GameObject CharacterFolder;
    public GameObject WaypointFolder;
    public GameObject BackgroundFolder;

    [Header("Borders & Navigation")]
    public GameObject CameraTarget;
    public Camera CameraPoint;
    public GameObject BorderLeft;
    public GameObject BorderRight;
    public GameObject BorderBack;
    public GameObject BorderForward;

    [Header("Leeway")]
    public Vector3 Leeway_Pos;
    public Vector3 Leeway_Look;
    public Vector2 Leeway_Mouse;

    [Header("Skybox, Lighting & Sound")]
    public Material Skybox;
    public Color AmbientColor;
    /// <summary>
    /// The EventRef attribute marks this string as an FMOD event path; it starts empty and its
    /// volume starts at 1.
    /// </summary>
    [FMODUnity.EventRef] public string AmbientSound = "";
    public float AmbientVolume = 1;

    [Header("Fog")]
    public Color FogColor;
    public FogMode FogMode;
    public float FogDensity;
    public Vector2 FogLinearStartEnd;

    [Header("Flags")]
    public bool ForceStartingRoom;
    public bool DisableLockout_OnLeave;
    public bool DisableLockout_PrevRoom;
    public bool ForceLockout_PrevRoom;
    public bool SoftDeactivate;
    public bool ArenaSafeRoom;
    public LeaveLock LeaveLockRules = LeaveLock.Standard;

    #endregion

    #region Enums

    /// <summary>
    /// The room's rule for locking on leave; new rooms start with Standard.
    /// </summary>
    public enum LeaveLock
    {
        Standard,
        Forced,
        Ignored
    }
    #endregion
}

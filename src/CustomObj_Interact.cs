/*
 * Holds a custom interactive's inspector settings as plain public fields with no behaviour of
 * their own, added to what ProxyObj_Interact already carries. Most are lists of GameObjects,
 * Animators or ParticleSystems, grouped by Header into the state each belongs to: while a task
 * runs, locked or unlocked, used or unused, selected, used by role, and done. Every list here
 * starts empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A modder-built interactive: Converter_Proxy adds an Interactive_Main to this object and fills it from these settings.
/// </summary>
public class CustomObj_Interact : ProxyObj_Interact
{
    #region Properties

    public Animator LinkedAnimator;
    public bool ResetPathNodes;
    public bool BarVisibleEverywhere;
    public bool BarFillIsBad;

    [Header("Toggle Objects")]
    public List<GameObject> EnabledWhileTask = new List<GameObject>();
    public List<GameObject> DisabledWhileTask = new List<GameObject>();
    public List<GameObject> EnabledWhileLocked = new List<GameObject>();
    public List<GameObject> EnabledWhileUnlocked = new List<GameObject>();
    public bool LockedTaskIgnoresEnabled;

    [Header("Important Points")]
    public GameObject Point_Grab;
    public GameObject Point_Sync;
    public Transform Point_UI;
    public Transform Point_Read;

    [Header("Toggle States")]
    public List<GameObject> EnabledIfUsed = new List<GameObject>();
    public List<GameObject> EnabledIfUnused = new List<GameObject>();
    public List<GameObject> EnableWhileSelected = new List<GameObject>();
    public List<GameObject> EnableWhileSelectedFail = new List<GameObject>();
    public List<GameObject> DisableWhileSelected = new List<GameObject>();

    [Header("Animation")]
    public bool WaitForMyAnimation;
    public bool AnimatorDisabledWhenNotArmed;
    public bool StayClosedWhileTask;
    public bool StartIKonUse;
    public bool LingerIK;

    [Header("Use Based On Role")]
    public List<GameObject> UseStates = new List<GameObject>();
    public List<Animator> UseAnimators = new List<Animator>();
    public List<GameObject> EnabledWhileUsed = new List<GameObject>();
    public List<GameObject> DisabledWhileUsed = new List<GameObject>();
    public List<ParticleSystem> ParticlesWhileUsed = new List<ParticleSystem>();

    [Header("Done Toggles")]
    public List<GameObject> CreateOnDone = new List<GameObject>();

    #endregion
}

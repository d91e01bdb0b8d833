/*
 * Carries the settings of a modder-built destructible object: which objects toggle with task and
 * lock state, where to aim and show its icon, its hit colliders and destruction-state objects,
 * sounds, damage and faction filters, health and armor, damage-bar display, pass-through rules,
 * effects, and a list of tasks. The fields hold data only and are copied onto the object added at
 * conversion. Every list is created empty, so an unset list is never null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A modder-built destructible: Converter_Proxy adds an Interactive_Target to this object and fills it from these settings.
/// </summary>
public class CustomObj_Destructible : ProxyObj
{
    #region Properties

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
    public GameObject AimTarget;
    public GameObject IconPoint;

    [Header("Basic Inputs")]
    public List<Collider> HitLocations = new List<Collider>();
    public List<GameObject> DestructionStates = new List<GameObject>();
    /// <summary>
    /// EventRef marks the string as an FMOD event path and gives it an event picker in the
    /// inspector; the empty default names no event.
    /// </summary>
    [FMODUnity.EventRef] public string HitSound = "";
    [FMODUnity.EventRef] public string AdvanceStateSound = "";
    [FMODUnity.EventRef] public string DestroySound = "";
    public Sprite Icon;

    [Header("Damage Flags")]
    public bool AllowSources;
    /// <summary>
    /// The list and its Allow flag are separate fields, so the list can be kept while the flag is
    /// off.
    /// </summary>
    public List<DamageSource> DamageSources = new List<DamageSource>();
    public bool AllowTypes;
    public List<DamageType> DamageTypes = new List<DamageType>();

    [Header("Restriction Flags")]
    public bool AllowFactions;
    public List<Factions> FactionsList = new List<Factions>();
    public string WeaponSerialNumber = "";

    [Header("Health & Resistance")]
    public int Health = 10;
    public float ArmorValue;
    public float RangedDamageMult = 1;
    public bool DamageIrrelevant;

    [Header("Indicators")]
    public bool ShowDamageBar = true;
    public bool BarAlwaysOnScreen;
    public bool FlashColorOnHit;

    [Header("Through Conditions")]
    public bool failedShotsPassThrough;
    public bool AllBulletsPassThrough;

    [Header("Toggle States")]
    public bool ResetOnNewTask;

    [Header("Special Instructions")]
    public string FailSayLine = "";
    public GameObject HitEffect;
    public GameObject CompletionEffect;
    public string Explosion = "";
    public Transform ExplodePoint;

    [Header("Tasks")]
    public string TaskEvent = "";
    public List<DestroyTask> Tasks = new List<DestroyTask>();

    #endregion

    #region Tasks

    /// <summary>
    /// Serializable lets each task show and save inside the Tasks list; it adds three heal settings
    /// to the shared task fields.
    /// </summary>
    [Serializable]
    public class DestroyTask : ProxyObj_Interact.TaskBase
    {
        public bool Heal;
        public float Heal_Wait;
        public float Heal_Speed;
    }
    #endregion
}

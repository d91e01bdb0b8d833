/*
 * Holds an interactive's base settings, which CustomObj_Interact extends. They cover its kind,
 * range, animations and FMOD sounds, who may use it, a restriction's keycard and messages, and a
 * list of tasks. Task data is split between two classes. TaskBase holds the fields every modded
 * task has. InteractiveTask adds an interactive task's text, colour, icon, timings, priority, auto
 * event and lock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProxyObj_Interact : ProxyObj_Base
{
    #region Properties

    /// <summary>
    /// Type has no initializer, so it starts at EMPTY, the enum's first value.
    /// </summary>
    public ProxyType Type;
    public bool StartUsed;
    public float InteractRange;
    public bool IgnoreUserSnap;

    [Header("Animation & Sound")]
    public string UseAnimSingle = "";
    public string UseAnimLoop = "";
    [FMODUnity.EventRef] public string UseSound = "";
    [FMODUnity.EventRef] public string DoneSound = "";
    [FMODUnity.EventRef] public string CancelSound = "";

    [Header("Use Requirements")]
    public bool PlayerOnly;
    public bool UseableIfLocked;
    public bool CannotUseIfUnqualified;
    public bool WaitForUserAnim;

    [Header("Allowed Users")]
    public List<string> AllowedCharacters = new List<string>();
    public VocationList VocationRequired = VocationList.NONE;
    public bool AntiSoftlock;

    [Header("Restriction")]
    public string Keycard = "";
    public bool RemoveKeycard;
    public string RestrictionMessage = "";
    public string RequirementMessage = "";
    [FMODUnity.EventRef] public string FailSound = "";

    [Header("Tasks")]
    public string TaskEvent = "";
    public bool ClearDefaultTasks;
    public List<InteractiveTask> Tasks = new List<InteractiveTask>();

    #endregion

    #region Tasks

    /// <summary>
    /// What every modded task holds; Converter_Event copies it onto an EventPurpose.
    /// </summary>
    [Serializable]
    public class TaskBase
    {
        public string SerialNumber = "";
        public string TrackedEvent = "";
        public bool Repeating;
        public bool RunTaskEvent;
        /// <summary>
        /// PopupComplete is the only array in TaskBase, and it has no initializer.
        /// </summary>
        public string[] PopupComplete;
    }

    /// <summary>
    /// Inherits every TaskBase field, so an InteractiveTask also carries the serial, tracked event
    /// and repeat flags.
    /// </summary>
    [Serializable]
    public class InteractiveTask : TaskBase
    {
        public string HighlightText = "";
        public string UseText = "";
        public Controller_Player.SelectionColors UseColor;
        public string Icon = "";
        /// <summary>
        /// TimeGoal, TimeDisuse, TimeDelay and TimeStartBonus are floats that start at 0 unless
        /// set.
        /// </summary>
        public float TimeGoal;
        public float TimeDisuse;
        public float TimeDelay;
        public float TimeStartBonus;
        public string SuccessEffect = "";
        public int Priority;
        public Interactive_Main.InteractiveEvents AutoEvent;
        public bool Locked;
    }
    #endregion

    #region Enums

    public enum ProxyType
    {
        EMPTY,
        Ammo,
        AmmoGrenade,
        AmmoNega,
        BoxLift,
        Button,
        Buttons,
        Elevator,
        Monitor,
        Laptop,
        Console1,
        Console2,
        Console2_Blue,
        Console3,
        Console3_Blue,
        Console4,
        Console5,
        Console5_Blue,
        ConsoleAsylum,
        ConsoleOffice,
        Switch,
        LeverBig,
        Phone,
        Ticket,
        Viewfinder,
        BombsMany,
        Keycard_Blue,
        Keycard_Gold,
        Valve,
        PaperStack,
        Shelf,
        Trash,
        FilingCabinet,
        MedCabinet,
        BombSingle
    }
    #endregion
}

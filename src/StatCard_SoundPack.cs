/*
 * Maps weapon sound kinds to FMOD event paths, with each field naming the event for one kind.
 */
using UnityEngine;

public class StatCard_SoundPack : StatCard_Base
{
    [Tooltip("0 = Hit, 1 = Drop, 2 = Swing, 3 = Equip, 4 = Block")]
    [Header("DO NOT USE SOUNDS LIST! OBSOLETE!")]
    [Space(10)]
    [Header("Use THESE Instead!")]
    [FMODUnity.EventRef()] public string Hit = "";
    [FMODUnity.EventRef()] public string HitLight = "";
    [FMODUnity.EventRef()] public string Drop = "";
    [FMODUnity.EventRef()] public string Swing = "";
    [FMODUnity.EventRef()] public string SwingLight = "";
    [FMODUnity.EventRef()] public string Equip = "";
    [FMODUnity.EventRef()] public string Stow = "";
    [FMODUnity.EventRef()] public string Block = "";

    /// <summary>
    /// Returns the field matching inSound when that field is non-empty, and otherwise
    /// inBackupSound. For example, asking for Hit while Hit is empty returns the backup even if
    /// HitLight is set. Any value not matched below also falls back.
    /// </summary>
    public string ReturnSound(WeaponSounds inSound, string inBackupSound)
    {
        if (inSound == WeaponSounds.Equip && Equip != "")
        {
            return Equip;
        }
        if (inSound == WeaponSounds.Stow && Stow != "")
        {
            return Stow;
        }
        if (inSound == WeaponSounds.Drop && Drop != "")
        {
            return Drop;
        }
        if (inSound == WeaponSounds.Block && Block != "")
        {
            return Block;
        }
        if (inSound == WeaponSounds.Hit && Hit != "")
        {
            return Hit;
        }
        if (inSound == WeaponSounds.HitLight && HitLight != "")
        {
            return HitLight;
        }
        if (inSound == WeaponSounds.Swing && Swing != "")
        {
            return Swing;
        }
        if (inSound == WeaponSounds.SwingLight && SwingLight != "")
        {
            return SwingLight;
        }
        return inBackupSound;
    }
}

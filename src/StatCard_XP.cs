/*
 * Holds the sound and two icons for an XP card, with no logic.
 */
using UnityEngine;

#region Setup

[System.Serializable]
public class StatCard_XP : StatCard_Base
{
    [FMODUnity.EventRef] public string Sound;
    public Sprite Icon;
    public Sprite IconPlain;
}
#endregion

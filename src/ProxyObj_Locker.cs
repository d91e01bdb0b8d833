/*
 * Holds a locker's kind, extra magazines, contents by name and a locker event; Type starts at
 * Standard, the enum's first value.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProxyObj_Locker : ProxyObj_Base
{
    #region Properties

    public ProxyType Type;
    public int ExtraMags;
    public List<string> Contents = new List<string>();
    public string LockerEvent = "";

    #endregion

    #region Enums

    public enum ProxyType
    {
        Standard,
        Foot,
        Short,
        Wide,
        Pegboard
    }
    #endregion
}

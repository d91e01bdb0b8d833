/*
 * Holds a seat's kind, from holding cell to cage, and its NPC exit modules. Type starts at
 * HoldingCell, and NPC_ExitModules has no initializer.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProxyObj_Seat : ProxyObj_REPOSITORY
{
    #region Properties

    public ProxyType Type;
    public List<string> NPC_ExitModules;

    #endregion

    #region Enums

    public enum ProxyType
    {
        HoldingCell,
        MagChamber,
        SleeperBed,
        CloneVat,
        MedBed,
        Stretcher1,
        Stretcher2,
        Cage1,
        Cage2a,
        Cage2b
    }
    #endregion
}

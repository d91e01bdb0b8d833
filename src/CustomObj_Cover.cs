using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A modder-built cover piece: Converter_Proxy adds a Cover_Main to this object.
/// </summary>
public class CustomObj_Cover : ProxyObj_Cover
{
    #region Properties

    public List<Cover_Point> CoverPoints = new List<Cover_Point>();
    public bool InvincibleFront;
    public string AnimUse = "";
    public string AnimVault = "";

    #endregion
}

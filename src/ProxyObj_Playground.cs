/*
 * A playground proxy that holds two flags, ApplyWindowMask and ScaffoldLegs, with no logic.
 */
using UnityEngine;

public class ProxyObj_Playground : ProxyObj
{
    #region Properties

    public bool ApplyWindowMask;
    public bool ScaffoldLegs;

    #endregion
}

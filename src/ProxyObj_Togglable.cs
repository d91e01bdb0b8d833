/*
 * Holds a toggleable's kind, its start-up and first-animation flags, and a path-node reset. It
 * also has a WorldChangeInvert name and the objects tied to its up and down states.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProxyObj_Togglable : ProxyObj_Base
{
    #region Properties

    /// <summary>
    /// Defaults to INVIS, the enum's first value.
    /// </summary>
    public ProxyType Type;
    public bool StartUp;
    public bool PlayFirstAnim;
    public bool ResetPathNodes;
    public string WorldChangeInvert = "";
    public List<GameObject> UpObjs = new List<GameObject>();
    public List<GameObject> DownObjs = new List<GameObject>();

    #endregion

    #region Enums

    public enum ProxyType
    {
        INVIS,
        Spikes,
        Slab,
        Cage,
        Glass,
        Bridge,
        Fanblade
    }
    #endregion
}

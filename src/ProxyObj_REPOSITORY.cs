/*
 * A repository proxy with a Locked flag and vocation requirement and prohibition, both defaulting
 * to VocationList.NONE.
 */
using UnityEngine;

public class ProxyObj_REPOSITORY : ProxyObj_Base
{
    #region Properties

    public bool Locked;
    public VocationList VocationRequired = VocationList.NONE;
    public VocationList VocationProhibit = VocationList.NONE;

    #endregion
}

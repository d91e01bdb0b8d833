using UnityEngine;

/// <summary>
/// A modder-built toggleable: Converter_Proxy adds a Toggleable_Main to this object.
/// </summary>
public class CustomObj_Togglable : ProxyObj_Togglable
{
    #region Properties

    public Animator LinkedAnimator;
    [FMODUnity.EventRef] public string UpSound = "";
    [FMODUnity.EventRef] public string DownSound = "";

    #endregion
}

/*
 * Records which cover piece a proxy stands for, picked from the ProxyType enum.
 */
using UnityEngine;

public class ProxyObj_Cover : ProxyObj_Base
{
    #region Properties

    public ProxyType Type;

    #endregion

    #region Enums

    public enum ProxyType
    {
        Barrel,
        Crate1,
        Crate2,
        Crate3,
        Crate4,
        Pallet,
        Desk1,
        Desk2,
        Counter,
        Table,
        Wall1,
        Wall2,
        Wall3,
        Wall4a,
        Wall4b,
        Wall4c,
        /// <summary>
        /// The entries above count up from zero, Barrel 0 to Wall4c 15, so the corners jump to 100
        /// and 101.
        /// </summary>
        CornerR = 100,
        CornerL = 101
    }
    #endregion
}

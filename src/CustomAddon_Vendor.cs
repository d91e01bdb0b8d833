using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vendor settings a modder puts beside a proxy or custom object; Converter_Proxy copies them onto an Addon_VendingMachine.
/// </summary>
public class CustomAddon_Vendor : SceneObj
{
    #region Properties

    public string Name = "Buy";
    public UI_PlayerMenu.MenuTypes Type = UI_PlayerMenu.MenuTypes.Buy;
    public Market_Main.Currency UseCurrency = Market_Main.Currency.Cash;
    public int TabPriority;
    public int StartFilter;
    public bool AmShoppingList = true;
    public bool EnforceTier = true;
    public List<string> Stock = new List<string>();

    #endregion
}

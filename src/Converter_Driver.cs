/*
 * Keeps a static registry of DriverCards keyed by Filename for lookup by name. RegisterDriverCards
 * adds each card through RegisterDriver, which stores the card returned by FormatNewCard, not the
 * card as passed. ClearAllDrivers empties the registry, and ApplyJSON overwrites a card's fields
 * from a JSON string.
 */
using System.Collections.Generic;
using UnityEngine;


public static class Converter_Driver
{
    private static Dictionary<string, DriverCard> MasterList_Drivers = new Dictionary<string, DriverCard>();


    // ++++++++++ REGISTER
    public static void RegisterDriverCards(List<DriverCard> inCards)
    {
        Debug.Log("<color=#AA8811>      === Beginning Conversion [<color=#BB99FF>" + inCards.Count + "</color> Drivers] === </color>");
        foreach (DriverCard card in inCards)
        {
            // A duplicate Filename keeps the first registered driver; the later one is only
            // logged.
            if (!MasterList_Drivers.ContainsKey(card.Filename)) { RegisterDriver(card); }
            else { Mod_Manager.AddToLog(" > FAILED: " + card.Filename + " - Driver Filename already taken!", Mod_Manager.LogType.Standard); }
        }
        Debug.Log("<color=#AA8811>      ======================================== </color>");
    }
    private static void RegisterDriver(DriverCard inCard)
    {
        MasterList_Drivers.Add(inCard.Filename, inCard.FormatNewCard());
        Debug.Log("<color=#DDBB44>Registered</color> <color=#FFEE77>DRIVER</color> <color=white>" + inCard.Filename + "</color> (" + inCard.Actions_Converted.Length + " actions)");
    }

    // complete dictionary clear, called when loading a new area
    public static void ClearAllDrivers() { MasterList_Drivers.Clear(); }


    // using the provided string, create new values within the card
    public static DriverCard ApplyJSON(this DriverCard inCard, string inJsonObj)
    {
        JsonUtility.FromJsonOverwrite(inJsonObj, inCard);
        return inCard;
    }
    
    // get the driver's master card
    public static DriverCard GetCardByName(string inName)
    {
        // Unknown names return null rather than throwing, so callers must check the result.
        if (!MasterList_Drivers.ContainsKey(inName)) { return null; }
        else { return MasterList_Drivers[inName]; }
    }
}

/*
 * At Awake, calls Launch on every listed settings asset in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class Dev_Settings : MonoBehaviour
{
    [Header("  **  This script runs before ANYTHING! ** ")]
    public List<Settings_SO> AllSettings = new List<Settings_SO>();
    private void Awake()
    {
        for (int i = 0; i < AllSettings.Count; i++)
            AllSettings[i].Launch();
    }
}

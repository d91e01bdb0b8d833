/*
 * Adds no members; all behaviour is inherited from Toggleable_Automator.
 */
using UnityEngine;

public class CustomAddon_ToggleAutomator : Toggleable_Automator { }

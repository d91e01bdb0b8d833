/*
 * Adds no members; all behaviour is inherited from Entrance_AddonEffects.
 */
using UnityEngine;


public class CustomAddon_DoorEffects : Entrance_AddonEffects { }

/*
 * Internal empty subclass; behaviour comes entirely from Entrance_Sensor unchanged.
 */
using UnityEngine;

internal class CustomAddon_DoorSensor : Entrance_Sensor { }

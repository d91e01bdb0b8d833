/*
 * Internal empty subclass; behaviour comes entirely from Entrance_Grabber unchanged.
 */
using UnityEngine;

internal class CustomAddon_DoorGrabber : Entrance_Grabber { }

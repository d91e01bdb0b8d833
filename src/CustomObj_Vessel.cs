/*
 * Declares a vessel type that inherits all its behaviour from Vessel_Modded.
 */
using UnityEngine;

public class CustomObj_Vessel : Vessel_Modded
{
}

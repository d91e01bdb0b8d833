/*
 * Adds no members; all behaviour is inherited from Hazard_GetOutAI.
 */
using UnityEngine;


public class Zone_GetOut : Hazard_GetOutAI { }

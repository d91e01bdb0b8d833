/*
 * Adds no members; all behaviour is inherited from Debris_Generator.
 */
using UnityEngine;


public class Effect_DebrisGenerator : Debris_Generator { }

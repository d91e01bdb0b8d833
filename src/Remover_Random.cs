/*
 * Adds no members; all behaviour is inherited from Object_Remover_Random.
 */
using UnityEngine;


public class Remover_Random : Object_Remover_Random { }

/*
 * Adds no members; all behaviour is inherited from Object_Origin_Remover.
 */
using UnityEngine;


public class Remover_Origin : Object_Origin_Remover { }

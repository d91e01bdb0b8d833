/*
 * Adds no members; all behaviour is inherited from Object_WorldChange_Remover.
 */
using UnityEngine;

public class Remover_WorldChange : Object_WorldChange_Remover {}

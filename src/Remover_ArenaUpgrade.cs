/*
 * Adds no members; all behaviour is inherited from Object_ArenaUpgrade_Remover.
 */
using UnityEngine;

public class Remover_ArenaUpgrade : Object_ArenaUpgrade_Remover { }

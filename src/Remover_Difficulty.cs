/*
 * Adds no members; all behaviour is inherited from Object_DifficultyRemover.
 */
using UnityEngine;

public class Remover_Difficulty : Object_DifficultyRemover { }

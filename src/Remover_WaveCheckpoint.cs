/*
 * Adds no members; all behaviour is inherited from Object_WaveCheckpoint_Remover.
 */
using UnityEngine;

public class Remover_WaveCheckpoint : Object_WaveCheckpoint_Remover { }

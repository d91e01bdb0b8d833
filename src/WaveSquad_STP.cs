/*
 * Serializable squad entry pairing a spawn order number with its character list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WaveSquad_STP
{
	public int SpawnOrder;

	[SerializeField]
	public List<SingleCharacter_STP> SquadUnits = new List<SingleCharacter_STP>();
}

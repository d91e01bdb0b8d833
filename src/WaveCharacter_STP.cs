/*
 * A serialisable wave entry: which character, how many, and a generation scale from 0 to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class WaveCharacter_STP
{
	public string MadCard = "";
	public Marker_Character.CharacterList Character;
	public int Total;
	[Range(0, 1)] public float GenerationScale = 0.5f;
}

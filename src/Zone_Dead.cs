/*
 * Restricted zone that sets which characters are auto-killed, sent to an entrance or damaged, and
 * holds trauma, DoT and corpus damage values. Entrance return and damage default to everyone.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class Zone_Dead : RestrictedZone
{
	public bool NoDoorsForDeadMen;
	[Space(10f)] public OffLimitZone.AffectCharacters AutoKill;
	public bool RemoveFromGameOnDeath;

	public float TraumaDamage;
	public string ApplyDoT;
	[Space(10f)] public OffLimitZone.AffectCharacters SendToEntrance = OffLimitZone.AffectCharacters.Everyone;

	[Space(10f)] public OffLimitZone.AffectCharacters DealDamage = OffLimitZone.AffectCharacters.Everyone;

	public int CorpusDamage = 1;
}

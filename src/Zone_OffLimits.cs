/*
 * Restricted zone that sets which characters are teleported or removed, plus a despawn effect.
 */
using UnityEngine;

public class Zone_OffLimits : RestrictedZone
{
	[Space(10f)] public OffLimitZone.AffectCharacters Teleport;
	public OffLimitZone.AffectCharacters Remove;
	public GameObject DespawnEffect;
}

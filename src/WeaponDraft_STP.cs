/*
 * A serialisable pairing of a weapon draft type with a squad number.
 */
using System;

[Serializable]
public class WeaponDraft_STP
{
	public WeaponDraft.DraftTypes Type;
	public int SquadNumber;
}

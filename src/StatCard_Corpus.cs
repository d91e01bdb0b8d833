/*
 * Card for a body block, holding icons, hurt and destroy effects, buffs, bonus traits and death
 * events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StatCard_Corpus : StatCard_Base
{
	#region ### ICONS & COSMETICS ###

	public Sprite[] Icons = new Sprite[1];
	public Color BorderColor = Color.red;
	/// <summary>
	/// Wraps the index over Icons: for non-negative i, row is i modulo Icons.Length. With 3 icons
	/// and i = 7, column is 2 and row is 1.
	/// </summary>
	public Sprite ReturnCorpusIcon(int i)
	{
		int column = i / Icons.Length;
		int row = i - (Icons.Length * column);
		return Icons[row];
	}

	#endregion

	#region ### EFFECTS ###

	public ParticleSystem HurtEffect;
	public ParticleSystem DestroyEffect;

	#endregion

	#region ### BONUSES ###

	#region ### STATS ###

	[Header("\tBUFFS & STATUS CONDITIONS")]
	[Space(10)]
	[SerializeField]
	public List<BonusStats> myBuffs = new List<BonusStats>();
	public float DamageMultiplier = 1.0f;

	#endregion

	#region ### TRAITS ###

	public List<TraitList> BonusTraits = new List<TraitList>();

	#endregion

	#region ### EVENTS ###

	[Header("\tUSER DEATH EFFECTS")]
	[Space(10)]
	public List<DeathEvents> DeathEvents;

	#endregion

	#endregion
}

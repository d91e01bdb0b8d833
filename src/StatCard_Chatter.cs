/*
 * Holds the font styling and the lines a character can say in each situation, with one string
 * array per situation.
 */
using System;
using UnityEngine;

[Serializable]
public class StatCard_Chatter : StatCard_Base
{
	#region ### PROPERTIES ###

	public Font Font;
	public FontStyle Style;
	public int Size = -1;
	public Color Color = Color.white;
	[Tooltip("Detecting an enemy.")]
	public string[] WakeUp = new string[0];
	[Tooltip("Spawning to a door.")]
	public string[] Spawned = new string[0];
	[Tooltip("Pursuing enemy.")]
	public string[] Chasing = new string[0];
	[Tooltip("Not my turn to fight yet.")]
	public string[] Waiting = new string[0];
	[Tooltip("While engaged with an enemy...but NOT at the moment of swinging.")]
	public string[] Attacking = new string[0];
	[Tooltip("Harmed by an attack.")]
	public string[] Wounded = new string[0];
	[Tooltip("On non-Crit death")]
	public string[] Died = new string[0];
	[Tooltip("Squadmate died.")]
	public string[] FriendDied = new string[0];
	[Tooltip("Killed an enemy.")]
	public string[] EnemyDown = new string[0];
	#endregion
}

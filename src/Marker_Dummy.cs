/*
 * Sets out a background character: its card or stock character, extra armor, uniforms and held
 * items, and how its animator plays.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A background character placeholder; Converter_Marker replaces it with a Char_Background.
/// </summary>
public class Marker_Dummy : Marker
{
	public string MadCard = "";
	public Marker_Character.CharacterList Character;

	[Header("Uniform & Equipment")]
	public string[] AdditionalArmor = new string[0];
	public List<Converter_SC.UniformWearable_JSON> Uniforms = new List<Converter_SC.UniformWearable_JSON>();
	public List<string> HeldInHands = new List<string>();

	[Header("Animation")]
	public int[] PlayStates = new int[0];
	public string[] StartStates = new string[0];
	public bool RandomizeStartTime;
	public bool PlaySounds;
	public bool RemoveColliders;
	public bool AmHittable;
	public RuntimeAnimatorController Controller;
	public bool ReplaceAll;
	public List<AnimationClip> ReplaceAnims;
}

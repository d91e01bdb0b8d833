/*
 * A held item with a melee point, its own animator, a stow length and orientation points.
 */
using UnityEngine;

public class MadObj_Melee : MadObj_Held
{
	public GameObject MeleePoint;
	public Animator WeaponAnimator;
	public float StowLengthOverride;
	[Tooltip("Orientation points for directional weapons: index 0 first, index 1 second.")]
	public Transform[] OrientationPoints = new Transform[0];
}

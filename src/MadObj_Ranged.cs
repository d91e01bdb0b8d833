/*
 * A held item that names its shooting, magazine, reload, casing and addon points. It also has an
 * animator, a stow length, a bullet particle override and orientation points.
 */
using UnityEngine;

public class MadObj_Ranged : MadObj_Held
{
	public GameObject BreachObj;
	public GameObject Point_Shoot;
	public GameObject Point_Mag;
	public GameObject Point_Reload;
	public GameObject Point_Casing;
	public GameObject Addon_Stock;
	public GameObject Addon_Rail;
	public Animator WeaponAnimator;
	public float StowLengthOverride;
	public ParticleSystem BulletOverride;
	[Tooltip("Orientation points for directional firing: index 0 first, index 1 second.")]
	public Transform[] OrientationPoints = new Transform[0];
}

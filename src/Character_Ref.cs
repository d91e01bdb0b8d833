/*
 * Stores the references a modder assigns in the inspector: the model's Animator, a fixed set of
 * named bones, attachment points for held, pocketed, carried and stored items, and lists of
 * rigidbodies, body parts and character bones. No logic runs here; each field is read by whatever
 * converts the model. A bone or point left unassigned stays null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A modder's character model: names its bones and points; Converter_MO turns it into a Char_AnimController.
/// </summary>
public class Character_Ref : MadObj
{
	public Animator MyAnimator;

	/// <summary>
	/// Header only groups the fields below under a label in the inspector; it changes no data.
	/// </summary>
	[Header("Bones")]
	public Transform Bone_Root;
	public Transform Bone_Hips;
	public Transform Bone_Abdomen;
	public Transform Bone_Chest;
	public Transform Bone_Head;
	public Transform Bone_Arm_Up_R;
	public Transform Bone_Arm_Low_R;
	public Transform Bone_Arm_Up_L;
	public Transform Bone_Arm_Low_L;
	public Transform Bone_Leg_Up_R;
	public Transform Bone_Leg_Low_R;
	public Transform Bone_Leg_Up_L;
	public Transform Bone_Leg_Low_L;
	public Transform Bone_Hand_R;
	public Transform Bone_Hand_L;
	public Transform Bone_Foot_R;
	public Transform Bone_Foot_L;
	public Transform Bone_Finger1_R;
	public Transform Bone_Finger2_R;
	public Transform Bone_Thumb_R;
	public Transform Bone_Finger1_L;
	public Transform Bone_Finger2_L;
	public Transform Bone_Thumb_L;
	/// <summary>
	/// Weapon snap bones come one per hand, like the finger and thumb bones above.
	/// </summary>
	public Transform Bone_SnapWeapon_R;
	public Transform Bone_SnapWeapon_L;
	public Transform Bone_SyncNode;

	/// <summary>
	/// Points are separate from bones so items can sit at an offset rather than on a joint.
	/// </summary>
	[Header("Points")]
	public Transform Point_Pivot_1h_R;
	public Transform Point_Pivot_1h_L;
	public Transform Point_Pivot_Sights;
	public Transform Point_Pocket_R;
	public Transform Point_Pocket_L;
	public Transform Point_Reload_R;
	public Transform Point_Reload_L;
	public Transform Point_Melee_R;
	public Transform Point_Melee_L;
	public Transform Point_Melee_2h;
	public Transform Point_Shield;
	public Transform Point_Stable;
	public Transform Point_Carried;
	public Transform Point_CarriedBig;
	public Transform Point_BackStorage;
	public Transform Point_Sidearm_R;
	public Transform Point_Sidearm_L;
	public Transform Point_ThrownStorage;
	public Transform Point_Chat;

	/// <summary>
	/// The parts collections start empty, not null, so a loop over an unset one runs zero times.
	/// </summary>
	[Header("Parts")]
	public List<Rigidbody> DeathParts = new List<Rigidbody>();
	public MadObj_BodyPart[] BodyParts = new MadObj_BodyPart[0];
	public SubPart_CharBone[] CharacterBones = new SubPart_CharBone[0];
}

/*
 * Names a model part and its gore pieces; both gore arrays start empty, not null.
 */
using UnityEngine;

public class MadObj_BodyPart : MadObj
{
	public ModelParts Part;
	[Tooltip("What's left behind when this part is destroyed.")]
	public SkinnedMeshRenderer Guts;
	public SubPart_Gore[] Guts_Ruined = new SubPart_Gore[0];
	public SubPart_Gore[] Guts_Slashing = new SubPart_Gore[0];
}

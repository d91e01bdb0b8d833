/*
 * Holds data for one guts model part: which part it is, its blood colour, its stage and its
 * skinned mesh renderer.
 */
using UnityEngine;

namespace SubClass
{
	public class GutsPart : MonoBehaviour
	{
		public ModelParts myPart;

		public Color myBlood;

		public int myStage;

		public SkinnedMeshRenderer mySkinnedMeshRenderer;
	}
}

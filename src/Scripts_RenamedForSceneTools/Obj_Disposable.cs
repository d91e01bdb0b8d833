/*
 * Holds a single public Animator reference and no behavior.
 */
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	public class Obj_Disposable : MonoBehaviour
	{
		public Animator myAnimator;
	}
}

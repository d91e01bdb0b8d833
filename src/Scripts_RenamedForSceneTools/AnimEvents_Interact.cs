/*
 * Three public methods with empty bodies, so calling any of them changes nothing.
 */
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	public class AnimEvents_Interact : MonoBehaviour
	{
		public void CancelUsed()
		{
		}

		public void ForceAmInteractable()
		{
		}

		public void TriggerMe()
		{
		}
	}
}

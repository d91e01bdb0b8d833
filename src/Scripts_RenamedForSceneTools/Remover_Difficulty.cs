/*
 * Lists the difficulties on which removal applies and optional objects to remove instead. Both
 * lists start empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	public class Remover_Difficulty : MonoBehaviour
	{
		public List<GameDifficulty> RemoveObjectOnTheseDifficulties = new List<GameDifficulty>();

		[Tooltip("Remove the objects in this list instead of the object with the Remover script on it.")]
		public List<GameObject> AffectTheseInstead = new List<GameObject>();
	}
}

/*
 * Stores a removal chance that defaults to 0.5 and is limited to 0 through 1 in the inspector.
 */
using System;
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	public class Remover_Random : MonoBehaviour
	{
		[Header("Chance of Removal")]
		[Range(0f, 1f)]
		public float RandomChance = 0.5f;
	}
}

/*
 * Holds required and forbidden string lists, both starting empty, and a flag that the headers
 * describe as flipping those rules on a second play. The negative Space attributes pull the
 * stacked header lines closer together in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	public class Remover_Origin : MonoBehaviour
	{
		[Header("If TRUE:")]
		[Space(-8f)]
		[Header("    ...Required WILL delete if you PLAYED it before.")]
		[Space(-8f)]
		[Header("    ...Forbidden WON'T delete if you PLAYED it before.")]
		[Space(-8f)]
		[Space(10f)]
		[Space(5f)]
		[Tooltip("Wizard Origin uses this to have certain things only happen the FIRST time you play them.")]
		public bool InvertOnSecondPlay;

		public List<string> Required = new List<string>();

		public List<string> Forbidden = new List<string>();
	}
}

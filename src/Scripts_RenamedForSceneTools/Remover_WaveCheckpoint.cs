/*
 * Stores a remove flag plus imprint and checkpoint ranges. Each bound defaults to -1, the lowest
 * value its inspector slider allows.
 */
using System;
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	public class Remover_WaveCheckpoint : MonoBehaviour
	{
		[Space(10f)]
		public bool RemoveIfTrue;

		[Range(-1f, 100f)]
		public int Imprint_Min = -1;

		[Range(-1f, 100f)]
		public int Imprint_Max = -1;

		[Range(-1f, 10f)]
		public int Checkpoint_Min = -1;

		[Range(-1f, 10f)]
		public int Checkpoint_Max = -1;
	}
}

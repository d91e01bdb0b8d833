/*
 * Declares a serializable name-and-float pair. It also declares a toy component that requires a
 * Rigidbody and a Collider and stores a start-asleep flag and an impact sound event path.
 */
using System;
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	[Serializable]
	public class ParamRef
	{
		public string Name;

		public float Value;
	}

	[RequireComponent(typeof(Rigidbody))]
	[RequireComponent(typeof(Collider))]
	public class Obj_Toy : MonoBehaviour
	{
		[Tooltip("The Rigidbody of this Toy will begin at rest, even if floating.")]
		public bool StartAsleep = true;

		public string ImpactSound = "event:/Foley/Physics Objects/Big Plastic";
	}
}

/*
 * Declares an empty component class with no fields or methods.
 */
using UnityEngine;

namespace Scripts_RenamedForSceneTools
{
	public class Hazard_Core : MonoBehaviour
	{
	}
}

/*
 * Base for held items that adds only grip points, which start as an empty array.
 */
using UnityEngine;

public class MadObj_Held : MadObj
{
	[Tooltip("Grip points: index 0 is the right hand, index 1 the left.")]
	public GameObject[] Grip = new GameObject[0];
}

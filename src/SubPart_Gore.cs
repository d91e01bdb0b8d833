using UnityEngine;

/// <summary>
/// Holds settings only; this component has no behaviour of its own.
/// </summary>
[System.Serializable]
public class SubPart_Gore : MonoBehaviour		// Attached to BodyParts as a way to define how they gib on destruction
{
	[Tooltip("Do I ignore the blood color of my source? (Ex: Robots)")]
	public bool Inorganic;
	[Tooltip("What's left behind when the corresponding part is destroyed.")]
	public SkinnedMeshRenderer Guts;
	[Tooltip("Gore debris that fly away from the point of impact.")]
	public GameObject[] Gibs;
}

/*
 * Holds an armor's skinned renderer and its alternate materials and meshes; both alternate lists
 * start empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class MadObj_Armor : MadObj
{
	public SkinnedMeshRenderer MyRenderer;
	[Tooltip("Alternate materials and meshes the armor's card can pick from.")]
	public List<MaterialSet> MaterialAlts = new List<MaterialSet>();
	public List<Mesh> MeshAlts = new List<Mesh>();
}

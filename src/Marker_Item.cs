using UnityEngine;

/// <summary>
/// An item placeholder; Converter_Marker replaces it with an Item_DataAssigner.
/// </summary>
public class Marker_Item : Marker
{
	public string MadCard = "";
	public string AssignSerialNumber = "";
	public bool PhysicsOn;
	public bool SpawnIntoParent;
	public int BonusMags;
	public Vector3 SpawnForce;
}

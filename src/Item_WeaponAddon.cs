using UnityEngine;

/// <summary>
/// Holds an addon's point and grip objects and its data, which the inspector hides.
/// </summary>
public class Item_WeaponAddon : MonoBehaviour
{
	public GameObject pointAddon;

	public GameObject myGripR;

	public GameObject myGripL;

	[HideInInspector]
	public Item_Data_WeaponAddon myData;
}

/*
 * Filter toggle data read by UI_ItemList: Toggle, display name, matched enum values.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemList_FilterToggle : MonoBehaviour
{
    public Toggle myToggle;
    [HideInInspector]
    public bool ignoreNext;
    public int[] MyEnums = new int[1];
    public string FilterName = "Pistols";
}

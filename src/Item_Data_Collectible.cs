/*
 * Adds no members, so it uses all of Item_Data's behaviour as is.
 */
using System;
using UnityEngine;

[Serializable]
public class Item_Data_Collectible : Item_Data
{
}

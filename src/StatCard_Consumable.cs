/*
 * Item card subclass that adds no fields or behavior.
 */
using System;

[Serializable]
public class StatCard_Consumable : StatCard_Item
{
}

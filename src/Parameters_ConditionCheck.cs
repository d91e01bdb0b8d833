/*
 * Carries the values of one occurrence into the Check_ functions. Each constructor fills one
 * field. The item-list and Target_Object constructors also set AmountChange to 1, so counting
 * conditions add one per occurrence. The other constructors leave AmountChange at 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Parameters_ConditionCheck
{
	public Event_System.Parameters_Character Char0;
	public List<Item_Main> ref_Items;
	public int AmountChange;
	public bool Boolean;
	public string String;
	public int Integer, Enum;

	public Parameters_ConditionCheck() { }
	public Parameters_ConditionCheck(int inAmount) { Integer = inAmount; }
	public Parameters_ConditionCheck(string inString) { String = inString; }
	public Parameters_ConditionCheck(bool inBool) { Boolean = inBool; }
	public Parameters_ConditionCheck(List<Item_Main> inItems) { ref_Items = inItems; AmountChange = 1; }
	public Parameters_ConditionCheck(Target_Object inChar) { Char0 = new Event_System.Parameters_Character(inChar); AmountChange = 1; }
}

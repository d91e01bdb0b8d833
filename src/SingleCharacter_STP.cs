/*
 * A serialisable record of one character to place: its card, character type, serial number,
 * weapons, key and gear.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SingleCharacter_STP
{
	public string MadCard = "";
	public Marker_Character.CharacterList Character;
	public string SerialNumber = "";
	public string Weapon = "";
	public string Sidearm = "";
	public string Throwable = "";
	public string Key = "";
	public List<string> Gear = new List<string>();
}

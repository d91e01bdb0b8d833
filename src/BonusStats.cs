/*
 * Serializable bonus entry: name, description, type, amount and flags; Bonus_Manager builds its
 * display name.
 */
using UnityEngine;

[System.Serializable]
public class BonusStats
{
	public string Name;
	[TextArea(2, 10)]
	public string Description;
	public BonusType Type;
	public float Amount;
	public bool amPercent;
	public bool markAsGood = true;
	public string ReturnName(bool amShort)
	{
		return Bonus_Manager.ReturnDefaultName(this, amShort);
	}
}

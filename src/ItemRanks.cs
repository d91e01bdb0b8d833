/// <summary>
/// Junk is -1, so Standard is 0 and Fabled is 8.
/// </summary>
public enum ItemRanks
{
	Junk = -1,
	Standard,
	Good,
	Excellent,
	Superb,
	Masterwork,
	Perfect,
	Apex,
	Heroic,
	Fabled
}

/// <summary>
/// Passive actions Block 0 and Counter 1, with NONE at 100.
/// </summary>
public enum PassiveAction
{
	Block,
	Counter,
	NONE = 100
}

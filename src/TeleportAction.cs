/// <summary>
/// Teleport reasons numbered 0 to 3, with NONE at 100.
/// </summary>
public enum TeleportAction
{
	Dodge,
	Flank,
	Pursue,
	Panic,
	NONE = 100
}

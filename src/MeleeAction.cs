/// <summary>
/// Melee action kinds numbered 0 to 5, with NONE at 100.
/// </summary>
public enum MeleeAction
{
	Basic,
	Finisher,
	PowerAttack,
	Special,
	Dash,
	Angry,
	NONE = 100
}

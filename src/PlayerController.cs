/// <summary>
/// Player states, jump actions and kill sources; KillSource's NONE is 0, the others' NONE is 100.
/// </summary>
public enum StateList
{
	Base,
	Dodge,
	Dead,
	Melee,
	Cover,
	Stun,
	Grapple,
	Interact,
	Emote,
	Charging,
	Staggered,
	NONE = 100
}

public enum JumpAction
{
	SlamAttack,
	Grapple,
	Unplanned,
	Jump = 99,
	NONE = 100
}

public enum KillSource
{
	NONE,
	Damage,
	CritDamage,
	Hazard,
	Execution,
	Fall,
	God
}

/// <summary>
/// Stun causes numbered 0 to 6, with NONE at 100.
/// </summary>
public enum StunAction
{
	Damage,
	Angry,
	Emote,
	Attack,
	Block,
	Regen,
	Interact,
	NONE = 100
}

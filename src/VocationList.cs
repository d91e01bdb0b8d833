/// <summary>
/// Twenty vocations numbered 0 to 19; NONE is 100 and IMPOSSIBLE 101.
/// </summary>
public enum VocationList
{
	Nimble,
	Demolition,
	Hacker,
	Dissonant,
	Zed,
	Mag,
	Medical,
	Service,
	Swimmer,
	Civilian,
	Excavator,
	Ghost,
	Occult,
	Loner,
	Mechanic,
	Security,
	Digital,
	Clockwork,
	Marshmallow,
	Heist,
	NONE = 100,
	IMPOSSIBLE
}

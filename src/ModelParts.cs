/// <summary>
/// Head through Foot_L are 0 to 5; Hands 25, Feet 26, NONE 100.
/// </summary>
public enum ModelParts
{
	Head,
	Body,
	Hand_R,
	Hand_L,
	Foot_R,
	Foot_L,
	Hands = 25,
	Feet,
	NONE = 100
}

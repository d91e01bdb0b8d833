/// <summary>
/// Game modes numbered 0 to 3, then Tutorial at 25 and None at 50.
/// </summary>
public enum GameModes
{
	Story,
	Arena,
	Custom,
	Playground,
	Tutorial = 25,
	None = 50
}

public enum VoiceTypes
{
	Angry,
	Attack,
	BigAttack,
	Cheer,
	Laugh,
	Grunt,
	Death,
	Pain,
	Affirmative,
	Dialogue,
	Gasp,
	/// <summary>
	/// Buy starts a second block at 50; Sell is 51 and Interact 52.
	/// </summary>
	Buy = 50,
	Sell,
	Interact
}

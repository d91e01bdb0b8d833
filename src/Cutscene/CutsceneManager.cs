/*
 * Lists when a cutscene may start and whose controls it disables.
 */
namespace Cutscene;

public enum StartConditions
{
	Room,
	Area,
	None,
	Anywhere
}

public enum DisableControlsList
{
	None,
	Actors,
	ActorsAndPlayer
}

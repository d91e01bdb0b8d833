/// <summary>
/// A character marker that always spawns under the player's control and faction.
/// </summary>
public class Marker_Player : Marker_Character
{
}

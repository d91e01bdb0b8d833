/// <summary>
/// Developer cheats; all off unless switched on.
/// </summary>
public static class Dev_Control
{
	public static bool Dev_FreeExecute;

	/// <summary>
	/// Lets a player execute any target as if it were dizzy.
	/// </summary>
	public static bool CheckDev_FreeExecute(Target_Object inAttacker)
	{
		return Dev_FreeExecute && inAttacker && inAttacker.amPlayer;
	}
}

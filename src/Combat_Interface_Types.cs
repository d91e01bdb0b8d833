public class Combat_Interface_Types
{
	/// <summary>
	/// Index into the combat notice popup's LibrarySprites.
	/// </summary>
	public enum NoticeType
	{
		Disarmed
	}
}

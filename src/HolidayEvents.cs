/// <summary>
/// Seven holiday events, numbered implicitly from Halloween at 0 upward.
/// </summary>
public enum HolidayEvents
{
	Halloween,
	Christmas,
	NewYear,
	NewYearChina,
	AprilFirst,
	Summer,
	Anniversary
}

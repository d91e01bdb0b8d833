/// <summary>
/// Three item traits, implicitly numbered 0, 1 and 2.
/// </summary>
public enum ItemTraits
{
	QuestObject,
	Worthless,
	MissionOnly
}

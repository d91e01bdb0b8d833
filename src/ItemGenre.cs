/// <summary>
/// Item genres numbered 0 to 8, with Nothing set apart at 100.
/// </summary>
public enum ItemGenre
{
	Improvised,
	Tools,
	Common,
	Professional,
	CuttingEdge,
	Alphaware,
	Artillery,
	VideoGame,
	Magic,
	Nothing = 100
}

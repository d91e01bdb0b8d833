/// <summary>
/// Stage outcomes: Victory 0, Failure 1, Draw 2 and None 3.
/// </summary>
public enum StageCompletion
{
	Victory,
	Failure,
	Draw,
	None
}

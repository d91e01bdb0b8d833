/// <summary>
/// Animator layer indices of an automaton's controller.
/// </summary>
public enum AnimLayers
{
	BaseLayer,
	PainLayer
}

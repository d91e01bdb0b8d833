/*
 * Records which Unity frame callback follows the one that last ran on this component, in a static
 * field any script can read.
 */
using UnityEngine;

public class CodePhaseTracker : MonoBehaviour
{
	//Variables:
	//### Static Variables ###
	public static CodePhase currentPhase;
	//###########################################################################
	//	METHODS
	//###########################################################################

	//Methods:
	//### Non-Static Methods ###

	public enum CodePhase { Update, LateUpdate }
	void Update()
	{
		currentPhase = CodePhase.LateUpdate;
	}
	void LateUpdate()
	{
		currentPhase = CodePhase.Update;
	}
}

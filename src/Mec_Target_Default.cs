/*
 * State machine behaviour base holding a target object and previous state and tag hashes.
 */
using UnityEngine;

public class Mec_Target_Default : StateMachineBehaviour
{
	protected Target_Object myTargetObject;

	protected int prevStateHash;

	protected int prevTagHash;
}

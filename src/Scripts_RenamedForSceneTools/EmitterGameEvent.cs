/*
 * Emitter events: None is 0, followed by twelve object, trigger and collision events.
 */
namespace Scripts_RenamedForSceneTools;

public enum EmitterGameEvent
{
	None,
	ObjectStart,
	ObjectDestroy,
	TriggerEnter,
	TriggerExit,
	TriggerEnter2D,
	TriggerExit2D,
	CollisionEnter,
	CollisionExit,
	CollisionEnter2D,
	CollisionExit2D,
	ObjectEnable,
	ObjectDisable
}

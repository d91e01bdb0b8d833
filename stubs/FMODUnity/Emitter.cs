// Stand-in for FMOD for Unity's emitter types: the EventRef attribute, ParamRef and EmitterGameEvent.
using System;

namespace FMODUnity
{
	[AttributeUsage(AttributeTargets.Field)]
	public partial class EventRefAttribute : Attribute
	{
	}

	[Serializable]
	public partial class ParamRef
	{
		public string Name;
		public float Value;
	}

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
}

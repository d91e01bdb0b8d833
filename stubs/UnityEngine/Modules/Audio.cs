// Stand-in for Unity's engine API (not the engine): audio sources; they hold what is set and play nothing.
namespace UnityEngine
{
	public partial class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
	}
}

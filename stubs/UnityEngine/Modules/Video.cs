// Stand-in for Unity's engine API (not the engine): video playback; players hold what is set and decode nothing.
namespace UnityEngine.Video
{
	public partial class VideoClip : Object
	{
		public double length { get; set; }
	}

	public partial class VideoPlayer : Behaviour
	{
		// The audio sources a scene routes the tracks to, by track.
		AudioSource[] targetAudioSources = new AudioSource[0];

		public VideoClip clip { get; set; }
		public Camera targetCamera { get; set; }
		public RenderTexture targetTexture { get; set; }
		// Nothing is decoded, so the clock does not advance.
		public double clockTime { get; set; }
		public double length { get { return clip != null ? clip.length : 0.0; } }

		public void Play() { }
		public void Stop() { clockTime = 0.0; }

		public AudioSource GetTargetAudioSource(ushort trackIndex)
		{
			return trackIndex < targetAudioSources.Length ? targetAudioSources[trackIndex] : null;
		}
	}
}

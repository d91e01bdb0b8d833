// Stand-in for Unity's engine API (not the engine): frame time, advanced by a fixed step each frame by EngineLoop.
namespace UnityEngine
{
	public static partial class Time
	{
		internal static float unscaledTime;
		internal static bool inFixedStep;
		static float m_TimeScale = 1f;

		public static float time { get; internal set; }
		public static float deltaTime => inFixedStep ? fixedDeltaTime : unscaledDeltaTime * m_TimeScale;
		public static float unscaledDeltaTime { get; internal set; }
		// The time the last FixedUpdate step began.
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }
		public static float timeSinceLevelLoad => time - levelLoadTime;
		internal static float levelLoadTime;

		public static float timeScale
		{
			get => m_TimeScale;
			set => m_TimeScale = value < 0f ? 0f : value;
		}

		internal static void Reset()
		{
			time = unscaledTime = unscaledDeltaTime = fixedTime = levelLoadTime = 0f;
			frameCount = 0;
			m_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
			inFixedStep = false;
		}
	}
}

// Stand-in for Unity's engine API (not the engine): the console log; gizmo drawing does nothing.
using System;

namespace UnityEngine
{
	public static partial class Debug
	{
		// A release player.
		public static bool isDebugBuild => false;

		public static void Log(object message) => Console.Out.WriteLine(message);
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogError(object message, Object context) => LogError(message);

		/// <summary>
		/// Internal here with no context overload, whereas Unity's Debug.LogException is public.
		/// </summary>
		internal static void LogException(Exception exception)
		{
			EngineLoop.Exceptions.Add(exception);
			Console.Error.WriteLine(exception);
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
	}
}

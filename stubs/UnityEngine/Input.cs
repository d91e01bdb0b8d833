// Stand-in for Unity's engine API (not the engine): input with no device attached — only keys a test presses through EngineLoop.PressedKeys.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Input
	{
		// Keys held this frame and the frame before, as EngineLoop samples them from EngineLoop.PressedKeys.
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool anyKey => held.Count > 0;
		public static bool anyKeyDown { get { foreach (KeyCode k in held) if (!heldBefore.Contains(k)) return true; return false; } }

		// Virtual buttons and axes come from the Input Manager's settings, which are engine data: none is pressed.
		public static bool GetButton(string buttonName) => false;
		public static bool GetButtonDown(string buttonName) => false;
		public static float GetAxis(string axisName) => 0f;

		public static Vector3 mousePosition => Vector3.zero;
		public static Vector2 mouseScrollDelta => Vector2.zero;
		public static string[] GetJoystickNames() => new string[0];
	}
}

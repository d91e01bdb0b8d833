// Stand-in for XInputDotNetPure (XInput controllers): no pad is connected, so every state reads released and centred.
namespace XInputDotNetPure
{
	public enum ButtonState
	{
		Pressed,
		Released
	}

	public enum PlayerIndex
	{
	}

	public enum GamePadDeadZone
	{
		Circular,
		IndependentAxes
	}

	/// <summary>Buttons held as pressed flags, so a default state reads as all released.</summary>
	public partial struct GamePadButtons
	{
		bool start, back, leftStick, rightStick, leftShoulder, rightShoulder, a, b, x, y;

		internal static ButtonState Of(bool pressed) => pressed ? ButtonState.Pressed : ButtonState.Released;

		public ButtonState Start => Of(start);
		public ButtonState Back => Of(back);
		public ButtonState LeftStick => Of(leftStick);
		public ButtonState RightStick => Of(rightStick);
		public ButtonState LeftShoulder => Of(leftShoulder);
		public ButtonState RightShoulder => Of(rightShoulder);
		public ButtonState A => Of(a);
		public ButtonState B => Of(b);
		public ButtonState X => Of(x);
		public ButtonState Y => Of(y);
	}

	public partial struct GamePadDPad
	{
		bool up, down, left, right;

		public ButtonState Up => GamePadButtons.Of(up);
		public ButtonState Down => GamePadButtons.Of(down);
		public ButtonState Left => GamePadButtons.Of(left);
		public ButtonState Right => GamePadButtons.Of(right);
	}

	public partial struct GamePadThumbSticks
	{
		public partial struct StickValue
		{
			float x, y;

			public float X => x;
			public float Y => y;
		}

		StickValue left, right;

		public StickValue Left => left;
		public StickValue Right => right;
	}

	public partial struct GamePadTriggers
	{
		float left, right;

		public float Left => left;
		public float Right => right;
	}

	public partial struct GamePadState
	{
		GamePadButtons buttons;
		GamePadDPad dPad;
		GamePadThumbSticks thumbSticks;
		GamePadTriggers triggers;

		public GamePadButtons Buttons => buttons;
		public GamePadDPad DPad => dPad;
		public GamePadThumbSticks ThumbSticks => thumbSticks;
		public GamePadTriggers Triggers => triggers;
	}

	public static partial class GamePad
	{
		/// <summary>No pad is connected: a state with nothing pressed and sticks and triggers at rest.</summary>
		public static GamePadState GetState(PlayerIndex playerIndex)
		{
			return new GamePadState();
		}

		public static GamePadState GetState(PlayerIndex playerIndex, GamePadDeadZone deadZone)
		{
			return new GamePadState();
		}
	}
}

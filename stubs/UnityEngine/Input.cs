// A stand-in for Unity's Input System, which can't run here: the host sets which keys and buttons
// are held and where the stick is.
namespace UnityEngine.InputSystem
{
	public class ButtonControl
	{
		public bool isPressed;
	}


	public class StickControl
	{
		public Vector2 value;


		public Vector2 ReadValue()
		{
			return value;
		}
	}


	/// <summary>
	/// Always there.
	/// </summary>
	public class Keyboard
	{
		public static Keyboard current { get; internal set; } = new Keyboard();
		public readonly ButtonControl spaceKey = new ButtonControl();
		public readonly ButtonControl escapeKey = new ButtonControl();
		public readonly ButtonControl leftArrowKey = new ButtonControl();
		public readonly ButtonControl rightArrowKey = new ButtonControl();
		public readonly ButtonControl upArrowKey = new ButtonControl();
		public readonly ButtonControl downArrowKey = new ButtonControl();
	}


	/// <summary>
	/// Null until the host plugs one in.
	/// </summary>
	public class Gamepad
	{
		public static Gamepad current { get; set; }
		public readonly ButtonControl aButton = new ButtonControl();
		public readonly StickControl leftStick = new StickControl();
	}
}

// Stand-in for a gamepad, which these machines don't have. Loaded into the game process as a .NET
// startup hook (DOTNET_STARTUP_HOOKS=<absolute path of Stubs.dll>), it attaches one virtual SDL game
// controller once MonoGame has started SDL, then reads lines from standard input until it ends:
// a button name (A, B, X, Y, Back, Start, Up, Down, Left, Right) holds that button about 150 ms;
// "Stick X Y" holds the left stick at X, Y (-1..1, up positive) until the next Stick line.
// The game's own input code (GamePad.GetState) reads it as it would a real pad.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

public class StartupHook
{
	const string SDL = "libSDL2-2.0.so.0";
	[DllImport(SDL)] static extern uint SDL_WasInit(uint flags);
	[DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
	[DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
	[DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
	[DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

	static IntPtr joystick;

	public static void Initialize()
	{
		new Thread(() =>
		{
			Attach();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 3 && words[0] == "Stick")
					Stick(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
				else if (words.Length == 1)
					Press(words[0]);
			}
		}) { IsBackground = true }.Start();
	}

	/// <summary>
	/// Waits until SDL's game-controller subsystem is up, then attaches and opens one virtual
	/// game controller (6 axes, 15 buttons). Call it once per process.
	/// </summary>
	public static void Attach()
	{
		while (SDL_WasInit(0x2000) == 0)
			Thread.Sleep(20);
		joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
	}

	public static void Press(string button)
	{
		SetButton(button, true);
		Thread.Sleep(150);
		SetButton(button, false);
	}

	public static void SetButton(string button, bool down)
	{
		int index = button switch
		{
			"A" => 0, "B" => 1, "X" => 2, "Y" => 3, "Back" => 4, "Start" => 6,
			"Up" => 11, "Down" => 12, "Left" => 13, "Right" => 14,
			_ => -1,
		};
		if (index >= 0)
			SDL_JoystickSetVirtualButton(joystick, index, (byte)(down ? 1 : 0));
	}

	/// <summary>
	/// Holds the left stick at x, y (-1..1, up positive); SDL's Y axis grows downward.
	/// </summary>
	public static void Stick(float x, float y)
	{
		SDL_JoystickSetVirtualAxis(joystick, 0, (short)(Math.Clamp(x, -1f, 1f) * 32767));
		SDL_JoystickSetVirtualAxis(joystick, 1, (short)(Math.Clamp(-y, -1f, 1f) * 32767));
	}
}

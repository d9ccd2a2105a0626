using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BattleWorms
{
	/// <summary>
	/// Keeps this frame's and last frame's state of one pad, so that a button reads as pressed only
	/// on the frame it goes down and one press acts once.
	/// </summary>
	public class GamePadHelper
	{
		/// <summary>
		/// The order must match GamePadKey, since the key's enum value is the array index.
		/// </summary>
		static readonly Buttons[] buttons = new Buttons[] { Buttons.Start, Buttons.Back, Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, };
		PlayerIndex playerIndex;
		GamePadState currentState;
		GamePadState previousState;
		public GamePadHelper(PlayerIndex playerIndex) { this.playerIndex = playerIndex; }
		public void Update(Game game)
		{
			previousState = currentState;
			currentState = GamePad.GetState(playerIndex);
		}
		public bool IsPressed(GamePadKey key)
		{
			return currentState.IsButtonDown(buttons[(int)key]) && previousState.IsButtonUp(buttons[(int)key]);
		}
		public bool StartPressed { get { return IsPressed(GamePadKey.Start); } }
		public bool BackPressed { get { return IsPressed(GamePadKey.Back); } }
		public bool APressed { get { return IsPressed(GamePadKey.A); } }
		public bool BPressed { get { return IsPressed(GamePadKey.B); } }
		public bool UpPressed { get { return IsPressed(GamePadKey.Up); } }
		public bool DownPressed { get { return IsPressed(GamePadKey.Down); } }
		public bool LeftPressed { get { return IsPressed(GamePadKey.Left); } }
		public bool RightPressed { get { return IsPressed(GamePadKey.Right); } }
	}
}

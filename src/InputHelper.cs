/*
 * Every frame, this component refreshes the static GamePads set that other classes read through
 * InputHelper.GamePads.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BattleWorms
{
	public class InputHelper : GameComponent
	{
		/// <summary>
		/// Static, so all code shares the same four gamepad helpers through the class name.
		/// </summary>
		public static GamePads GamePads = new GamePads();
		public InputHelper(Game game) : base(game) { }
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			GamePads.Update(Game);
		}
	}
}

/*
 * Keeps one GamePadHelper for each of PlayerIndex One to Four, with the indexer using the enum's
 * integer value as the array slot; Update refreshes all four.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BattleWorms
{
	public class GamePads
	{
		/// <summary>
		/// The array order must match PlayerIndex's values (One = 0 to Four = 3), because the
		/// indexer casts the enum straight to an array index.
		/// </summary>
		GamePadHelper[] gamePads = new GamePadHelper[] { new GamePadHelper(PlayerIndex.One), new GamePadHelper(PlayerIndex.Two), new GamePadHelper(PlayerIndex.Three), new GamePadHelper(PlayerIndex.Four), };
		public GamePadHelper this[PlayerIndex player] { get { return gamePads[(int)player]; } }
		public void Update(Game game) 
		{
			foreach (GamePadHelper gamePad in gamePads)
				gamePad.Update(game);
		}
	}
}

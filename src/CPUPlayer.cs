/*
 * Places each of player 2's pieces on the given board with setPiecesAtRandom, one call per piece
 * in array order, passing the full piece array on every call.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BattleWorms
{
    class CPUPlayer
    {

        public CPUPlayer()
        {
        }

        public static void setupCPUBoard(GamePieceManager gpm, GameBoard gb)
        {
            for (int i = 0; i < gpm.P2gamePieceArray.Length; i++)
            {
                gpm.setPiecesAtRandom(gpm.P2gamePieceArray[i], gb, gpm.P2gamePieceArray);
            }
        }
    }
}

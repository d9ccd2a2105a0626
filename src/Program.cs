using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace BattleWorms
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns, after the game loop exits.
            using (BattleWormsGame game = new BattleWormsGame())
            {
                game.Run();
            }
        }
    }

}

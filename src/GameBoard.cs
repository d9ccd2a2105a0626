/*
 * Builds and draws a 10x10 grid of tiles and reveals new hits one at a time. LoadContent creates
 * the tiles, so it must run before Draw, checkFinishedDrawing or GetGameBoardBounds give useful
 * results. Each Draw first draws the grid and already revealed hits, then looks for the first tile
 * whose hitChanged is set. It draws that marker, plays a sound, clears the flag and returns, and
 * the next Draw sleeps half a second before going on. Only when no new hit is pending does Draw
 * check piece damage, draw the pieces, test for game over and update finishedDrawing, all through
 * static state on BattleWormsGame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace BattleWorms
{
    public class GameBoard
    {
        public enum PlayerIndicator
        {
            player1,
            player2
        }

        public int baseTileSize { get; set; }
        private const int xSize = 10;
        private const int ySize = 10;

        public Tile[,] tileArray { get; set; }
        public Point tileZeroStartingPoint { get; set; }
        public bool gridOn { get; set; }
        Texture2D gridTexture;
        Texture2D gridHit;
        Texture2D gridHitOccupied;
        Texture2D gridTargeted;
        /// <summary>
        /// False after a Draw that revealed a new hit. It is set true only when a Draw reaches its
        /// end with no tile still pending.
        /// </summary>
        public bool finishedDrawing = false;
        /// <summary>
        /// Set when a new hit has been drawn, so the next Draw pauses once that frame is on screen.
        /// </summary>
        bool pauseBeforeNextDraw = false;

        /// <summary>
        /// Tile side in pixels, set in LoadContent and zero until then.
        /// </summary>
        Point frameSize;
        public float scale;

        Random rnd = new Random();
        PlayerIndicator playerIndicator;

        /// <summary>
        /// Only stores its settings; no textures or tiles exist until LoadContent.
        /// </summary>
        public GameBoard(Point tileZeroStartingPoint, bool gridOn, float scale, PlayerIndicator playerIndicator, int baseTileSize)
        {
            this.tileZeroStartingPoint = tileZeroStartingPoint;
            this.gridOn = gridOn;
            this.scale = scale;
            this.playerIndicator = playerIndicator;
            this.baseTileSize = baseTileSize;
        }

        public void Update(GameTime gameTime)
        {

        }

        public void LoadContent(Game game)
        {
            // Math.Round rounds halves to even: base 50 at scale 0.8 gives 40, and at scale 0.65
            // gives 32.5, which becomes 32.
            int finalTileSize = (int)Math.Round((baseTileSize * scale), 0);

            gridTexture = game.Content.Load<Texture2D>("Images\\tileBorder_orange_50px");
            gridHit = game.Content.Load<Texture2D>("Images\\TileHit");
            gridHitOccupied = game.Content.Load<Texture2D>("Images\\PieceHit");
            gridTargeted = game.Content.Load<Texture2D>("Images\\target_red_crosshairs");
            frameSize = new Point(finalTileSize, finalTileSize);
            tileArray = new Tile[xSize, ySize];
            // k is the column and l the row, so with size 40 and start (100,50) tile (2,3) sits at
            // (180,170); each random coordinate is drawn from 0 to 9.
            for (int k = 0; k < xSize; k++)
            {
                for (int l = 0; l < ySize; l++)
                {
                    tileArray[k, l] = new Tile(gridTexture, gridHit, gridHitOccupied,
                        gridTargeted,
                        new Vector2(k * frameSize.X + tileZeroStartingPoint.X, l * frameSize.Y + tileZeroStartingPoint.Y), frameSize,
                        new Point(rnd.Next(0, 10), rnd.Next(0, 10)), new Point(900, 900), new Point(k, l));
                }
            }
        }

        /// <summary>
        /// Draws every tile and then the markers of hits already revealed; a tile with hitChanged
        /// still set is left for Draw to reveal.
        /// </summary>
        public void DrawBasics(GameTime gameTime, SpriteBatch spriteBatch)
        {
            for (int i = 0; i < xSize; i++)
            {
                for (int j = 0; j < ySize; j++)
                {
                    Tile tile = tileArray[i, j];

                    tile.Draw(gameTime, spriteBatch, gridOn, scale);
                }
            }

            //Draw all hit markers after the grid lines
            for (int i = 0; i < xSize; i++)
            {
                for (int j = 0; j < ySize; j++)
                {
                    Tile tile = tileArray[i, j];

                    if (tile.isHit)
                    {
                        // Occupied tiles get the piece-hit image, and empty ones the plain hit
                        // image.
                        if ((tile.isOccupied))
                        {
                            if (tile.hitChanged != true)
                            {
                                spriteBatch.Draw(gridHitOccupied, tile.position,
                                    null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 1f);
                            }
                        }
                        else
                        {
                            if (tile.hitChanged != true)
                            {
                                spriteBatch.Draw(gridHit, tile.position,
                                    null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 1f);
                            }
                        }
                    }
                }
            }

        }   //DrawBasics
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // This blocks the game thread for half a second so the last new hit, shown by now, can
            // be seen and heard. No input, update or other drawing happens during that time.
            if (pauseBeforeNextDraw)
            {
                System.Threading.Thread.Sleep(500);
                pauseBeforeNextDraw = false;
            }
            DrawBasics(gameTime, spriteBatch);


            // Scans column by column and stops at the first pending hit, so each call reveals one
            // hit and each later one waits behind another half-second pause.
            for (int i = 0; i < xSize; i++)
            {
                for (int j = 0; j < ySize; j++)
                {
                    Tile tile = tileArray[i, j];

                    if (tile.isHit)
                    {
                        if ((tile.isOccupied))
                        {
                            if (tile.hitChanged == true)
                            {
                                spriteBatch.Draw(gridHitOccupied, tile.position,
                                     null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 1f);
                                tile.hitChanged = false;

                                // This sets the global master volume as well as the volume of this
                                // sound.
                                SoundEffect.MasterVolume = 0.5f;
                                BattleWormsGame.squishieSound.Play(0.5f, 0f, 0f);
                                pauseBeforeNextDraw = true;

                                finishedDrawing = false;
                                return;
                            }
                        }
                        else
                        {
                            if (tile.hitChanged == true)
                            {
                                spriteBatch.Draw(gridHit, tile.position,
                                     null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 1f);
                                tile.hitChanged = false;

                                SoundEffect.MasterVolume = 0.5f;
                                BattleWormsGame.splatSound.Play(0.5f, 0f, 0f);
                                pauseBeforeNextDraw = true;

                                finishedDrawing = false;
                                return;
                            }
                        }
                    }
                }
            }

            //check for hit pieces
            BattleWormsGame.gameBoardManager.checkPieceDamage(BattleWormsGame.gamePieceManager.P2gamePieceArray);
            BattleWormsGame.gameBoardManager.checkPieceDamage(BattleWormsGame.gamePieceManager.P1gamePieceArray);

            BattleWormsGame.gamePieceManager.Draw(gameTime);
            // Player 2's pieces are checked first, so if both sides pass checkGameOver in the same
            // frame the winner is "Player".
            if ((BattleWormsGame.currentGameState == GameState.Player1Turn) || (BattleWormsGame.currentGameState == GameState.Player2Turn))
            {
                //check for game over
                if (BattleWormsGame.gameBoardManager.checkGameOver(BattleWormsGame.gamePieceManager.P2gamePieceArray))
                {
                    BattleWormsGame.currentGameState = GameState.GameOver;
                    BattleWormsGame.winningPlayer = "Player";
                    // Returning here skips the final update, so finishedDrawing keeps its earlier
                    // value.
                    return;
                }
                else if (BattleWormsGame.gameBoardManager.checkGameOver(BattleWormsGame.gamePieceManager.P1gamePieceArray))
                {
                    BattleWormsGame.currentGameState = GameState.GameOver;
                    BattleWormsGame.winningPlayer = "CPU";
                    return;
                }
            }

            // Rescans the tiles after the damage checks and piece drawing instead of relying on
            // the scan above.
            finishedDrawing = checkFinishedDrawing();
        }

        /// <summary>
        /// Returns true only when no tile has hitChanged, checking every tile. Before LoadContent
        /// tileArray is null, and the foreach throws.
        /// </summary>
        public bool checkFinishedDrawing()
        {
            bool finishedDrawing = true;
            foreach (Tile tile in tileArray)
            {
                if (tile.hitChanged)
                {
                    finishedDrawing = false;
                }

            }
            return finishedDrawing;
        }

        public Rectangle GetGameBoardBounds()
        {
            // The bounds are the tile size times xSize and ySize, the same grid size that LoadContent
            // builds.
            return new Rectangle(tileZeroStartingPoint.X, tileZeroStartingPoint.Y, frameSize.X * xSize, frameSize.Y * ySize);
        }


    }   //GameBoard Class
}   //Namespace

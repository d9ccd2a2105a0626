namespace BattleWorms
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    using BattleWorms;



  


    /// <summary>
    /// Owns both players' boards and the board-level rules: occupancy, targeting, damage and game
    /// over. Board 2 is drawn large and board 1 small.
    /// </summary>
    public class GameBoardManager : Microsoft.Xna.Framework.DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        public GameBoard gameBoardPlayer1 { get; set; }
        public GameBoard gameBoardPlayer2 { get; set; }

        Vector2 dockPosition { get; set; }

        public GameBoardManager( Game game)
            : base(game)
        {

        }

        /// <summary>
        /// Maps a layout coordinate into the title-safe area. This only works when the owning Game
        /// is a BattleWormsGame, because the cast throws otherwise.
        /// </summary>
        public int transformX(int x)
        {
            return ((BattleWormsGame)this.Game).TransformXForTitleSafe(x);

        }

        public int transformY(int y)
        {
            return ((BattleWormsGame)this.Game).TransformYForTitleSafe(y);

        }




        public override void Initialize()
        {
            // The dock position must be computed in Initialize, after the game's title-safe
            // transform is available.
            dockPosition = new Vector2(transformX(840), transformY(25));
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {

            base.Update(gameTime);
        }

        /// <summary>
        /// An empty array returns zero. A null entry throws.
        /// </summary>
        public int countNonDestroyedPieces(GamePiece[] pieceArray)
        {
            int numberUndestroyed = 0;
            for (int i = 0; i < pieceArray.Length; i++)
            {

                if (!pieceArray[i].isDestroyed)
                {
                    numberUndestroyed++;
                }

            }
            return numberUndestroyed;
        }

        /// <summary>
        /// This assumes a 10x10 array; a smaller array throws IndexOutOfRange.
        /// </summary>
        public int countNonHitTiles(Tile[,] tileArray)
        {
            int numberUnHitTiles = 0;
            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    Tile tile = tileArray[i, j];
                    if (!tile.isHit)
                    {
                        numberUnHitTiles++;
                    }
                }
            }
            return numberUnHitTiles;
        }

        /// <summary>
        /// A tile with hitChanged still set does not count toward destruction. So a piece is marked
        /// destroyed only once every tile's hit has been acknowledged (hitChanged cleared). A piece
        /// with an empty tileList is always marked destroyed.
        /// </summary>
        public void checkPieceDamage(GamePiece[] pieceArray)
        {
            foreach (GamePiece gamePiece in pieceArray)
            {
                bool allTilesHit = true;
                foreach (Tile tile in gamePiece.tileList)
                {
                    if (!tile.isHit || tile.hitChanged)
                    {
                        allTilesHit = false;
                    }
                }
                // Assigned rather than only set to true, so clearing hits would also revive a
                // piece.
                gamePiece.isDestroyed = allTilesHit;
            }
        }

        /// <summary>
        /// Only player 2's board is resolved here. Every targeted tile becomes a hit and is flagged
        /// hitChanged, so checkPieceDamage skips it until the flag is cleared.
        /// </summary>
        public void resolveTargetedTiles()
        {

            Tile[,] tileArray = gameBoardPlayer2.tileArray;
            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    Tile tile = tileArray[i, j];
                    if (tile.isTargeted)
                    {
                        tile.isHit = true;
                        tile.hitChanged = true;
                        tile.isTargeted = false;
                    }
                }
            }
            // Only a Draw with no new hit left sets it true again.
            gameBoardPlayer2.finishedDrawing = false;
        }

        /// <summary>
        /// iterates across piece array to determine whether any GamePieces remain on the board
        /// </summary>
        public bool checkGameOver(GamePiece[] gamePieceArray)
        {
            // An empty array counts as game over.
            bool gameOver = true;
            for (int i = 0; i < gamePieceArray.Length; i++)
            {
                GamePiece gp = gamePieceArray[i];
                if (!gp.isDestroyed)
                {
                    gameOver = false;
                }
            }
            return gameOver;
            
        }



        /// <summary>
        /// Occupancy and every piece's tileList are worked out afresh from the pieces' current
        /// places, so calling this again after a piece moves leaves none of its old tiles behind.
        /// </summary>
        public void setTileIsOccupied(GamePieceManager gpm)
        {
            Tile[,] tileArray = gameBoardPlayer2.tileArray;
            foreach (Tile tile in tileArray) tile.isOccupied = false;
            for (int i = 0; i < gpm.P2gamePieceArray.Length; i++)
            {
                GamePiece gamePiece = gpm.P2gamePieceArray[i];
                gamePiece.tileList.Clear();
                // Rectangle.Intersects excludes shared edges, so a piece exactly aligned to the
                // grid claims only the tiles it covers.
                Rectangle pieceRectangle = gamePiece.getCollisionRectangle();
                for (int j = 0; j < 10; j++)
                {
                    for (int k = 0; k < 10; k++)
                    {
                        Tile tile = tileArray[j, k];
                        Rectangle tileRectangle = tile.tileRectangle;

                        if (pieceRectangle.Intersects(tileRectangle))
                        {
                            tile.isOccupied = true;
                            gamePiece.tileList.Add(tile);
                        }

                    }
                }
            }

            Tile[,] tileArray1 = gameBoardPlayer1.tileArray;
            foreach (Tile tile in tileArray1) tile.isOccupied = false;
            for (int i = 0; i < gpm.P1gamePieceArray.Length; i++)
            {
                List<Tile> tileList = new List<Tile>();
                //Define list to hold Tiles that the GamePiece will occupy
                GamePiece gamePiece = gpm.P1gamePieceArray[i];
                Rectangle pieceRectangle = gamePiece.getCollisionRectangle();
                for (int j = 0; j <= tileArray1.GetUpperBound(0); j++)
                {
                    for (int k = 0; k <= tileArray1.GetUpperBound(1); k++)
                    {
                        Tile tile = tileArray1[j, k];
                        Rectangle tileRectangle = tile.tileRectangle;

                        if (pieceRectangle.Intersects(tileRectangle))
                        {
                            tile.isOccupied = true;
                            //Add the Tile to the tileList for this GamePiece
                            tileList.Add(tile);
                        }

                    }
                }
                // Replacing the list means tiles are counted once per call for player 1.
                gamePiece.tileList = tileList;
            }
        }

        /// <summary>
        /// Returns the tile at the input position, or an uninitialized tile if no match found
        /// </summary>
        public Tile getTileAtCurrentPosition(GameBoard gameBoard, Vector2 inputPosition)
        {
            // The fallback has isInitialized false and null textures. Callers must check
            // isInitialized before drawing or using it.
            Tile tileBeingAimedAt = new Tile();
            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    Tile tile = gameBoard.tileArray[i, j];
                    // Strict comparisons mean a point exactly on a tile border matches no tile and
                    // yields the uninitialized tile.
                    if (inputPosition.X > tile.position.X && inputPosition.X < tile.position.X + tile.tileRectangle.Width)
                    {
                        if (inputPosition.Y > tile.position.Y && inputPosition.Y < tile.position.Y + tile.tileRectangle.Height)
                        {
                            return tile;
                        }
                    }

                }
            }
            return tileBeingAimedAt;
        }


        /// <summary>
        /// Determines the GamePiece (if any) that is at the input vector2 position.  
        /// </summary>
        /// <returns>GamePiece that was at the input position</returns>
        public GamePiece getPieceAtCurrentPosition(GamePieceManager gpm, Vector2 inputPosition)
        {
            //Cycle through all P2 and P1 Gamepieces to see if any contain the input position
            GamePiece gpAtPoint = new GamePiece();
            // This assumes exactly five pieces per player. Later matches overwrite earlier ones,
            // and player 1 wins over player 2 at the same index.
            for (int i = 0; i < 5; i++)
            {
                GamePiece gamePiece = gpm.P2gamePieceArray[i];
                if (isPieceAtPosition(gamePiece, inputPosition))
                {
                    gpAtPoint = gamePiece;
                }

                GamePiece player1GamePiece = gpm.P1gamePieceArray[i];
                if (isPieceAtPosition(player1GamePiece, inputPosition))
                {
                    gpAtPoint = player1GamePiece;
                }
            }
            return gpAtPoint;
        }


        /// <summary>
        /// Checks bounding rectangle of GamePiece and determines if the input position is within the bounds of that gamepiece
        /// </summary>
        public bool isPieceAtPosition(GamePiece gp, Vector2 inputPosition)
        {
            // Inclusive bounds, unlike tile lookup, so points on the piece's edge count as inside.
            return inputPosition.X >= gp.position.X && inputPosition.X <= gp.position.X + gp.getCollisionRectangle().Width && inputPosition.Y >= gp.position.Y && inputPosition.Y <= gp.position.Y + gp.getCollisionRectangle().Height;
        }

        protected override void LoadContent()
        {
            this.spriteBatch = new SpriteBatch(this.Game.GraphicsDevice);

            //GameBoard1

            this.gameBoardPlayer1 = new GameBoard(new Point(transformX(845), transformY(255)), true, 0.75f,
                GameBoard.PlayerIndicator.player1, ((BattleWormsGame)this.Game).baseTileSize);
            // Boards load their textures through the game. Bounds are read only after LoadContent
            // has built the tiles.
            gameBoardPlayer1.LoadContent(this.Game);

            //GameBoard2
            this.gameBoardPlayer2 = new GameBoard(new Point(transformX(72), transformY(25)), true, 1.18f,
                GameBoard.PlayerIndicator.player2, ((BattleWormsGame)this.Game).baseTileSize);
            gameBoardPlayer2.LoadContent(this.Game);


            // These static rectangles give the pieces their board bounds, so they must be set
            // before GamePieceManager builds the pieces.
            BattleWormsGame.player1BoardRectangle = gameBoardPlayer1.GetGameBoardBounds();
            BattleWormsGame.player2BoardRectangle = gameBoardPlayer2.GetGameBoardBounds();





            base.LoadContent();



        }


        public override void Draw(GameTime gameTime)
        {


            spriteBatch.Begin();//Start drawing for game components
            gameBoardPlayer2.Draw(gameTime, spriteBatch);
            // Board 1 shows its full contents only after board 2 reports finishedDrawing. Until
            // then only its basics are drawn.
            if (gameBoardPlayer2.finishedDrawing)
            {
                gameBoardPlayer1.Draw(gameTime, spriteBatch);
            }
            else
            {
                gameBoardPlayer1.DrawBasics(gameTime, spriteBatch);
            }


            // In GameOver the batch is closed but base.Draw is skipped.
            if (BattleWormsGame.currentGameState == GameState.GameOver)
            {
                spriteBatch.End();
                return;
            }
            spriteBatch.End(); //End drawing game components
            base.Draw(gameTime);
        }
    }
}

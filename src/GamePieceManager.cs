/*
 * Builds two fleets of five pieces, lets player 1 place their fleet with a gamepad, and draws both
 * fleets. Initialize computes sizes and docked positions, and its base call runs LoadContent,
 * which loads textures and builds the pieces and their arrays from those values. Each Update
 * either lets the A button pick a player 1 piece under the cursor or, once one is selected, hides
 * the cursor and moves, rotates or places that piece. Draw swaps in the destroyed images during
 * turns and shows player 2's pieces only once destroyed. The code shares static state on
 * BattleWormsGame: the cursor position and flag, the board rectangles and the game state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BattleWorms
{
    public class GamePieceManager : DrawableGameComponent
    {
        /// <summary>
        /// Created in LoadContent and used only by Draw.
        /// </summary>
        SpriteBatch spriteBatch;

        /// <summary>
        /// Each healthy texture has a destroyed counterpart on the next line, and Draw swaps
        /// between the two.
        /// </summary>
        Texture2D P1gamePiece2unit, P1gamePiece3unit, P1gamePiece3unit2, P1gamePiece4unit, P1gamePiece5unit;
        Texture2D P1gamePiece2unitDead, P1gamePiece3unitDead, P1gamePiece3unit2Dead, P1gamePiece4unitDead, P1gamePiece5unitDead;
        /// <summary>
        /// These are the same objects held in P1gamePieceArray, so changes made through either one
        /// are seen by both.
        /// </summary>
        public GamePiece P1piece2unit, P1piece3unit, P1piece3unit2, P1piece4unit, P1piece5unit;
        /// <summary>
        /// Sizes are one unit wide and N units long before the transform, with 38 units per cell
        /// for player 1 (76 = 2×38, 190 = 5×38).
        /// </summary>
        Vector2 P1gamePieceSize2                  { get; set; }
        Vector2 P1gamePieceSize3                  { get; set; }
        Vector2 P1gamePieceSize4                  { get; set; }
        Vector2 P1gamePieceSize5                  { get; set; }
        /// <summary>
        /// Docked spots start out at y 35, spaced 70 apart along x from 845 to 1125.
        /// </summary>
        Vector2 P1piecePosistion2                 { get; set; }    
        Vector2 P1piecePosistion3                 { get; set; }
        Vector2 P1piecePosistion32                { get; set; }
        Vector2 P1piecePosistion4                 { get; set; }
        Vector2 P1piecePosistion5                 { get; set; }
        /// <summary>
        /// Indexes 0 to 4 hold the 2-, 3-, second 3-, 4- and 5-unit pieces in that order.
        /// </summary>
        public GamePiece[] P1gamePieceArray       { get; set; }

        Texture2D P2gamePiece2unit, P2gamePiece3unit, P2gamePiece3unit2, P2gamePiece4unit, P2gamePiece5unit;
        public GamePiece P2piece2unit, P2piece3unit, P2piece3unit2, P2piece4unit, P2piece5unit;
        /// <summary>
        /// Player 2 uses 50 units per cell, so a 4-unit piece measures 50×200 before the transform.
        /// </summary>
        Vector2 P2gamePieceSize2                  { get; set; }
        Vector2 P2gamePieceSize3                  { get; set; }
        Vector2 P2gamePieceSize4                  { get; set; }
        Vector2 P2gamePieceSize5                  { get; set; }
        Vector2 P2piecePosistion2                 { get; set; }
        Vector2 P2piecePosistion3                 { get; set; }
        Vector2 P2piecePosistion32                { get; set; }
        Vector2 P2piecePosistion4                 { get; set; }
        Vector2 P2piecePosistion5             { get; set; }
        public GamePiece[] P2gamePieceArray   { get; set; }
        
        // Button toggle reset
        public bool ThumbstickReleased = true;

        /// <summary>
        /// This is recomputed at the start of every Update, so it reflects any selection made in
        /// the previous frame.
        /// </summary>
        bool selectedPieceExists;
        /// <summary>
        /// Set by clickPiece after a selection; Update moves and places this piece while it stays
        /// selected.
        /// </summary>
        GamePiece selectedPiece;

        // Random number generator for random piece placement
        Random rnd = new Random();

        public GamePieceManager(Game game) : base(game)
        {

        }

        /// <summary>
        /// Casts Game to BattleWormsGame, so this throws InvalidCastException if the component was
        /// added to any other Game type.
        /// </summary>
        public int transformX(int x)
        {
            return ((BattleWormsGame)Game).TransformXForTitleSafe(x);
        }

        public int transformY(int y)
        {
            return ((BattleWormsGame)Game).TransformYForTitleSafe(y);
        }

        /// <summary>
        /// The fields must be set before base.Initialize, because DrawableGameComponent.Initialize
        /// calls LoadContent, and LoadContent reads these sizes and positions.
        /// </summary>
        public override void Initialize()
        {
            // Set game piece size for player 1
            P1gamePieceSize2 = new Vector2(transformX(38), transformY(76));
            // Both 3-unit pieces share this size; only their textures and docked spots differ.
            P1gamePieceSize3 = new Vector2(transformX(38), transformY(114));
            P1gamePieceSize4 = new Vector2(transformX(38), transformY(152));
            P1gamePieceSize5 = new Vector2(transformX(38), transformY(190));

            // Set new game piece size for player 2
            P2gamePieceSize2 = new Vector2(transformX(50), transformY(100));
            P2gamePieceSize3 = new Vector2(transformX(50), transformY(150));
            P2gamePieceSize4 = new Vector2(transformX(50), transformY(200));
            P2gamePieceSize5 = new Vector2(transformX(50), transformY(250));

            // Set game piece positions for player 1
            P1piecePosistion2 = new Vector2(transformX(845), transformY(35));
            // This spot is 70 to the right of the 2-unit piece's spot (915 − 845).
            P1piecePosistion3 = new Vector2(transformX(915), transformY(35));
            P1piecePosistion32 = new Vector2(transformX(985), transformY(35));
            P1piecePosistion4 = new Vector2(transformX(1055), transformY(35));
            P1piecePosistion5 = new Vector2(transformX(1125), transformY(35));

            // Set new game piece positions
            P2piecePosistion2 = new Vector2(transformX(50), transformY(100));
            // Player 2's x stays at 50 while y steps by 50.
            P2piecePosistion3 = new Vector2(transformX(50), transformY(150));
            P2piecePosistion32 = new Vector2(transformX(50), transformY(200));
            P2piecePosistion4 = new Vector2(transformX(50), transformY(250));
            P2piecePosistion5 = new Vector2(transformX(50), transformY(50));
            // LoadContent runs from here, after all the vectors above are ready.
            base.Initialize();
        }

        /// <summary>
        /// The player 1 pieces go back to their docked positions from Initialize. Only positions
        /// are restored here.
        /// </summary>
        public void ResetPieces()
        {
            // This needs LoadContent to have run first; before that the piece fields are null.
            P1piece2unit.position = P1piecePosistion2;
            P1piece3unit.position = P1piecePosistion3;
            P1piece3unit2.position = P1piecePosistion32;
            P1piece4unit.position = P1piecePosistion4;
            P1piece5unit.position = P1piecePosistion5;
        }
        protected override void LoadContent()
        {

            // Asset names are relative to the content root and use a backslash separator.
            P1gamePiece2unit = Game.Content.Load<Texture2D>("Images\\2-unit");
            P1gamePiece3unit = Game.Content.Load<Texture2D>("Images\\3-unit");
            P1gamePiece3unit2 = Game.Content.Load<Texture2D>("Images\\3-unit2");
            P1gamePiece4unit = Game.Content.Load<Texture2D>("Images\\4-unit");
            P1gamePiece5unit = Game.Content.Load<Texture2D>("Images\\5-unit");

            P1gamePiece2unitDead = Game.Content.Load<Texture2D>("Images\\2-unitDead");
            P1gamePiece3unitDead = Game.Content.Load<Texture2D>("Images\\3-unitDead");
            P1gamePiece3unit2Dead = Game.Content.Load<Texture2D>("Images\\3-unit2Dead");
            P1gamePiece4unitDead = Game.Content.Load<Texture2D>("Images\\4-unitDead");
            P1gamePiece5unitDead = Game.Content.Load<Texture2D>("Images\\5-unitDead");

            // The sprite batch needs the graphics device, which is available by the time
            // LoadContent runs.
            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            // Each piece gets a name, a texture, its docked position, its size and the board
            // rectangle of its owner.
            P1piece2unit = new GamePiece("P1gamePiece2unit", P1gamePiece2unit, P1piecePosistion2, P1gamePieceSize2, BattleWormsGame.player1BoardRectangle);
            P1piece3unit = new GamePiece("P1gamePiece3unit", P1gamePiece3unit, P1piecePosistion3, P1gamePieceSize3, BattleWormsGame.player1BoardRectangle);
            P1piece3unit2 = new GamePiece("P1gamePiece3unit2", P1gamePiece3unit2, P1piecePosistion32, P1gamePieceSize3, BattleWormsGame.player1BoardRectangle);
            P1piece4unit = new GamePiece("P1gamePiece4unit", P1gamePiece4unit, P1piecePosistion4, P1gamePieceSize4, BattleWormsGame.player1BoardRectangle);
            P1piece5unit = new GamePiece("P1gamePiece5unit", P1gamePiece5unit, P1piecePosistion5, P1gamePieceSize5, BattleWormsGame.player1BoardRectangle);

            // Selection, hit testing and collision checks all loop over this array instead of the
            // separate fields.
            P1gamePieceArray = new GamePiece[5];
            P1gamePieceArray[0] = P1piece2unit;
            P1gamePieceArray[1] = P1piece3unit;
            P1gamePieceArray[2] = P1piece3unit2;
            P1gamePieceArray[3] = P1piece4unit;
            P1gamePieceArray[4] = P1piece5unit;

            // Player 2 has no destroyed textures, so its pieces keep these images the whole time.
            P2gamePiece2unit = Game.Content.Load<Texture2D>("Images\\2-unit_big");
            P2gamePiece3unit = Game.Content.Load<Texture2D>("Images\\3-unit_big");
            P2gamePiece3unit2 = Game.Content.Load<Texture2D>("Images\\3-unit2_big");
            P2gamePiece4unit = Game.Content.Load<Texture2D>("Images\\4-unit_big");
            P2gamePiece5unit = Game.Content.Load<Texture2D>("Images\\5-unit_big");

            spriteBatch = new SpriteBatch(Game.GraphicsDevice);

            // These pieces are bounded by player 2's board rectangle rather than player 1's.
            P2piece2unit = new GamePiece("P2gamePiece2unit", P2gamePiece2unit, P2piecePosistion2, P2gamePieceSize2, BattleWormsGame.player2BoardRectangle);
            P2piece3unit = new GamePiece("P2gamePiece3unit", P2gamePiece3unit, P2piecePosistion3, P2gamePieceSize3, BattleWormsGame.player2BoardRectangle);
            P2piece3unit2 = new GamePiece("P2gamePiece3unit2", P2gamePiece3unit2, P2piecePosistion32, P2gamePieceSize3, BattleWormsGame.player2BoardRectangle);
            P2piece4unit = new GamePiece("P2gamePiece4unit", P2gamePiece4unit, P2piecePosistion4, P2gamePieceSize4, BattleWormsGame.player2BoardRectangle);
            P2piece5unit = new GamePiece("P2gamePiece5unit", P2gamePiece5unit, P2piecePosistion5, P2gamePieceSize5, BattleWormsGame.player2BoardRectangle);

            P2gamePieceArray = new GamePiece[5];
            P2gamePieceArray[0] = P2piece2unit;
            P2gamePieceArray[1] = P2piece3unit;
            P2gamePieceArray[2] = P2piece3unit2;
            P2gamePieceArray[3] = P2piece4unit;
            P2gamePieceArray[4] = P2piece5unit;

            base.LoadContent();
        }

        /// <summary>
        /// Scans all five pieces, and the last selected one wins. If none is selected, it returns a
        /// new GamePiece that belongs to no array, so writes to it affect no fleet piece.
        /// </summary>
        GamePiece getSelectedPiece()
        {
            GamePiece outPiece = new GamePiece();
            for (int i = 0; i < P1gamePieceArray.Length; i++)
            {
                if (P1gamePieceArray[i].isSelected == true)
                {
                    outPiece = P1gamePieceArray[i];
                }
            }
            return outPiece;
        }

        /// <summary>
        /// Acts only on an A press from the gamepad at the game's pi index.
        /// </summary>
        void clickPiece()
        {
            if (InputHelper.GamePads[((BattleWormsGame)Game).pi].APressed)
            {
                // The old selection is captured before the loop so it can be cleared once a new
                // piece is hit.
                GamePiece previousSelected = getSelectedPiece();
                Vector2 cursorPosition = BattleWormsGame.gameCursorPosition;

                for (int i = 0; i < P1gamePieceArray.Length; i++)
                {
                    GamePiece thisPiece = P1gamePieceArray[i];
                    // Because && binds tighter than ||, this reads as "unrotated and inside size X
                    // by size Y" or "rotated and inside size Y by size X", with both edges
                    // inclusive. For example, an unrotated piece at (845,35) sized (38,76) covers
                    // x 845–883 and y 35–111; rotated, it covers x 845–921 and y 35–73.
                    if (!thisPiece.isRotated && (cursorPosition.X >= thisPiece.position.X
                        && cursorPosition.X <= (thisPiece.position.X + thisPiece.pieceSize.X)
                        && cursorPosition.Y >= thisPiece.position.Y
                        && cursorPosition.Y <= (thisPiece.position.Y + thisPiece.pieceSize.Y))
                        || thisPiece.isRotated && (cursorPosition.X >= thisPiece.position.X
                        && cursorPosition.X <= (thisPiece.position.X + thisPiece.pieceSize.Y)
                        && cursorPosition.Y >= thisPiece.position.Y
                        && cursorPosition.Y <= (thisPiece.position.Y + thisPiece.pieceSize.X)))
                    {
                        previousSelected.isSelected = false;
                        thisPiece.isSelected = true;
                        // The first time a docked piece is picked, it jumps onto the board.
                        // Clearing isDocked stops later clicks from moving it back to the corner.
                        if (thisPiece.isDocked)
                        {
                            movePieceToBoard(thisPiece);
                            thisPiece.isDocked = false;
                        }
                    }
                }
                // Refreshes the cached piece so the next Update drives the one that is now
                // selected.
                selectedPiece = getSelectedPiece();
            }
        }

        /// <summary>
        /// Returns true if any of the five player 1 pieces is selected; it checks all of them and
        /// never exits early.
        /// </summary>
        bool isAnyPieceSelected()
        {
            bool isSelected = false;
            for (int i = 0; i < P1gamePieceArray.Length; i++)
            {
                if (P1gamePieceArray[i].isSelected == true)
                {
                    isSelected = true;
                }
            }

            return isSelected;
        }

        void movePieceToBoard(GamePiece thisPiece)
        {
            // Every piece, whoever owns it, lands at the top-left corner of player 1's board
            // rectangle.
            Rectangle playerField = BattleWormsGame.player1BoardRectangle;
            thisPiece.position = new Vector2(playerField.Location.X, playerField.Location.Y);
        }

        /// <summary>
        /// Random.Next(10) returns 0 to 9, so gb.tileArray must be at least 10×10. The piece snaps
        /// to that tile, is rotated with about even odds, and retries recursively until it fits the
        /// board without overlapping. Every failed try adds another stack frame, and isSetOnBoard
        /// is set only on the try that succeeds.
        /// </summary>
        public void setPiecesAtRandom(GamePiece gp, GameBoard gb, GamePiece[] gamePieceArray)
        {
            int randomRow = rnd.Next(10);
            int randomCol = rnd.Next(10);
            bool randomRotate = rnd.NextDouble() > .5;
            
            gp.position = gb.tileArray[randomRow, randomCol].position;
            if(randomRotate)
            {
                gp.RotatePiece();
            }
            if (pieceCollision(gp, gamePieceArray)  || !gp.IsPieceOnBoard())
            {
                setPiecesAtRandom(gp, gb, gamePieceArray);
            }
            else
            {
                gp.isSetOnBoard = true;
            }
        }

        /// <summary>
        /// Tests the piece's collision rectangle against every other entry in the array, whether
        /// docked or not, and returns on the first hit. Entries are skipped by matching pieceName,
        /// so the piece is never tested against itself.
        /// </summary>
        private Boolean pieceCollision(GamePiece gamePiece, GamePiece[] gamePieceArray)
        {
            Rectangle pieceRect = gamePiece.getCollisionRectangle();
            for (int i = 0; i < gamePieceArray.Length; i++)
            {
                if (gamePiece.pieceName != gamePieceArray[i].pieceName)
                {
                    // Rectangle.Intersects needs real overlap, so edges that only touch (one right
                    // edge at 100, the next left edge at 100) do not count as a collision.
                    if (pieceRect.Intersects(gamePieceArray[i].getCollisionRectangle()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override void Update(GameTime gameTime)
        {
            selectedPieceExists = isAnyPieceSelected();

            // Player 1 controls
            if (selectedPieceExists)
            {
                // The cursor is hidden while a piece is selected; the else branch turns it back
                // on.
                BattleWormsGame.cursorOn = false;
                // Raw state is read here for the analog stick values; button presses come from
                // InputHelper.
                GamePadState pad = GamePad.GetState(((BattleWormsGame)Game).pi);

                // Prevent the rapid movement of pieces when using the gamepad
                if((pad.ThumbSticks.Left.X == 0) && (pad.ThumbSticks.Left.Y == 0))
                {
                    // The stick can move a piece only while this flag is true. Every move clears
                    // it, and only a stick back at exactly (0,0) sets it again, so holding X at
                    // 0.95 moves one cell and then waits.
                    ThumbstickReleased = true;
                }

                //Rotate piece if "b" is pressed
                if (InputHelper.GamePads[((BattleWormsGame)Game).pi].BPressed)
                {
                    selectedPiece.RotatePiece();
                }

                //RIGHT MOVEMENT
                if (InputHelper.GamePads[((BattleWormsGame)Game).pi].RightPressed||((pad.ThumbSticks.Left.X > 0.9) && ThumbstickReleased))
                {
                    Vector2 direction = new Vector2(1, 0f);
                    selectedPiece.MovePiece(direction);
                    ThumbstickReleased = false;
                }

                //LEFT MOVEMENT
                if (InputHelper.GamePads[((BattleWormsGame)Game).pi].LeftPressed||((pad.ThumbSticks.Left.X < -0.9) && ThumbstickReleased))
                {
                    Vector2 direction = new Vector2(-1, 0f);
                    selectedPiece.MovePiece(direction);
                    ThumbstickReleased = false;
                }

                //UP MOVEMENT
                if (InputHelper.GamePads[((BattleWormsGame)Game).pi].UpPressed ||((pad.ThumbSticks.Left.Y > 0.9) && ThumbstickReleased))
                {
                    // Screen Y grows downward, so moving up uses −1.
                    Vector2 direction = new Vector2(0f, -1);
                    selectedPiece.MovePiece(direction);
                    ThumbstickReleased = false;
                }

                //DOWN MOVEMENT
                if (InputHelper.GamePads[((BattleWormsGame)Game).pi].DownPressed ||((pad.ThumbSticks.Left.Y < -0.9) && ThumbstickReleased))
                {
                    Vector2 direction = new Vector2(0f, 1);
                    selectedPiece.MovePiece(direction);
                    ThumbstickReleased = false;
                }

                if (InputHelper.GamePads[((BattleWormsGame)Game).pi].APressed)
                {
                    // The piece is placed and deselected only if it overlaps no other player 1
                    // piece. Once deselected, the next frame goes back to cursor mode.
                    if (!pieceCollision(selectedPiece, P1gamePieceArray))
                    { 
                        selectedPiece.isSetOnBoard = true;
                        selectedPiece.isSelected = false;
                    }
                    else
                    {
                        // MasterVolume is global and changes every sound effect, not just this
                        // one. Play takes volume 0.5, pitch 0 and pan 0.
                        SoundEffect.MasterVolume = .5f;
                        BattleWormsGame.bonkSound.Play(.5f, 0f, 0f);
                    }
                }
            }
            else
            {
                // With nothing selected, the cursor is shown and an A press may select a piece.
                BattleWormsGame.cursorOn = true;
                clickPiece();
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            // Outside the two turn states, every player 1 image goes back to healthy, so destroyed
            // images appear only during turns.
            if (BattleWormsGame.currentGameState == GameState.Player1Turn || BattleWormsGame.currentGameState == GameState.Player2Turn)
            {
                // Use the destroyed images for Player 1's destroyed pieces
                if (P1piece2unit.isDestroyed)
                {
                    P1piece2unit.pieceImage = P1gamePiece2unitDead;
                }
                if (P1piece3unit.isDestroyed)
                {
                    P1piece3unit.pieceImage = P1gamePiece3unitDead;
                }
                if (P1piece3unit2.isDestroyed)
                {
                    P1piece3unit2.pieceImage = P1gamePiece3unit2Dead;
                }
                if (P1piece4unit.isDestroyed)
                {
                    P1piece4unit.pieceImage = P1gamePiece4unitDead;
                }
                if (P1piece5unit.isDestroyed)
                {
                    P1piece5unit.pieceImage = P1gamePiece5unitDead;
                }
            }
            else
            {
                // Reset the player 1 pieces to their healthy state
                P1piece2unit.pieceImage = P1gamePiece2unit;
                P1piece3unit.pieceImage = P1gamePiece3unit;
                P1piece3unit2.pieceImage = P1gamePiece3unit2;
                P1piece4unit.pieceImage = P1gamePiece4unit;
                P1piece5unit.pieceImage = P1gamePiece5unit;
            }
            // Draw the pieces
            P1piece2unit.Draw(gameTime, spriteBatch);
            P1piece3unit.Draw(gameTime, spriteBatch);
            P1piece3unit2.Draw(gameTime, spriteBatch);
            P1piece4unit.Draw(gameTime, spriteBatch);
            P1piece5unit.Draw(gameTime, spriteBatch);
            // Draw only the destroyed pieces for Player 2
            if (P2piece2unit.isDestroyed)
            {
                // Player 2 pieces that are not destroyed are never drawn here.
                P2piece2unit.Draw(gameTime, spriteBatch);
            }
            if (P2piece3unit.isDestroyed)
            {
                P2piece3unit.Draw(gameTime, spriteBatch);
            }
            if (P2piece3unit2.isDestroyed)
            {
                P2piece3unit2.Draw(gameTime, spriteBatch);
            }
            if (P2piece4unit.isDestroyed)
            {
                P2piece4unit.Draw(gameTime, spriteBatch);
            }
            if (P2piece5unit.isDestroyed)
            {
                P2piece5unit.Draw(gameTime, spriteBatch);
            }
            // End flushes every sprite queued since Begin, and it must pair with the Begin above.
            spriteBatch.End();
            base.Draw(gameTime);
        }

    }
}

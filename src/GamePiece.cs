/*
 * Holds one player's piece: its place, size and rotation, the tiles it covers and whether it is
 * selected, docked or destroyed. Moves and rotations are checked against the board rectangle given
 * at construction, and a rejected step is undone with a bonk sound. getCollisionRectangle and
 * IsPieceOnBoard both swap width and height while isRotated is set, so the drawn piece, its hit
 * box and its bounds checks agree.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace BattleWorms
{
    public class GamePiece 
    {
        public string pieceName;
        public Rectangle gamePieceRectangle { get; set; }
        public Vector2 position { get; set; }
        public Texture2D pieceImage;
        public Vector2 pieceSize;
        /// <summary>
        /// Angle in degrees, turned to radians only in Draw. RotatePiece adds -90 and then +90, so
        /// it stays at 0 or -90.
        /// </summary>
        float rotatation;
        public bool isSelected { get; set; }
        public bool isDocked { get; set; }
        public bool isSetOnBoard { get; set; }
        public bool isDestroyed { get; set; }
        private Rectangle gameBoardBoundry;
        public bool isRotated;

        public List<Tile> tileList { get; set; }

        

        public GamePiece(string pieceName, Texture2D pieceImage, Vector2 position, Vector2 pieceSize, Rectangle gameBoardBoundry)
        {
            this.pieceName = pieceName;
            this.pieceImage = pieceImage;
            this.position = position;
            this.pieceSize = pieceSize;
            this.gameBoardBoundry = gameBoardBoundry;
            this.isSelected = false;
            this.isDocked = true;
            this.isSetOnBoard = false;
            this.tileList = new List<Tile>();
            isDestroyed = false;


        }

        /// <summary>
        /// Leaves every field at its default, with tileList null. getPieceAtCurrentPosition returns
        /// one of these when no piece is under the point.
        /// </summary>
        public GamePiece()
        {

        }

        public void Update(GameTime gameTime, Rectangle clientBounds)
        {

        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            float halfX = pieceSize.X / 2;

            Color pieceColor = Color.White;
            // Gray marks a piece being moved off the dock, or a destroyed piece while a player's
            // turn is on.
            if ((!isDocked && isSelected) || (isDestroyed && (BattleWormsGame.currentGameState == GameState.Player1Turn || BattleWormsGame.currentGameState == GameState.Player2Turn)))
            {
                pieceColor = Color.Gray;
            }
            // The pivot is halfX in from the top-left on both axes, and the draw point is moved by
            // the same amount. The unrotated piece therefore lands exactly at position.
            spriteBatch.Draw(pieceImage, new Vector2(position.X + halfX, position.Y + halfX), null, pieceColor, MathHelper.ToRadians(rotatation), new Vector2(halfX, halfX), 1.0f, SpriteEffects.None, 0.0f);
        }

        public void RotatePiece()
        {
            // The limit is checked against the piece's own board. Unrotating needs room for the
            // full height below position.
            if (isRotated)
            {
                if (position.Y <= ((this.gameBoardBoundry.Bottom) - pieceSize.Y))
                {
                    this.rotatation += 90;
                    isRotated = false;
                }
                else
                {
                    SoundEffect.MasterVolume = 0.5f;
                    BattleWormsGame.bonkSound.Play(0.5f, 0f, 0f);
                }
            }
            else
            {
                // Rotating lays the piece's length along X, so the length must fit to the right.
                // For example, with Right 500 and pieceSize.Y 150, X may be at most 350.
                if (position.X <= ((this.gameBoardBoundry.Right) - pieceSize.Y))
                {
                    this.rotatation += -90;
                    isRotated = true;
                    
                }
                else
                {
                    SoundEffect.MasterVolume = 0.5f;
                    BattleWormsGame.bonkSound.Play(0.5f, 0f, 0f);
                }

            }


        }

        public Rectangle getCollisionRectangle()
        {
            
            if (isRotated)
            {
                // The stored rectangle is refreshed on every call. Fractional positions are
                // truncated toward zero.
                this.gamePieceRectangle = new Rectangle((int)this.position.X, (int)this.position.Y, (int)this.pieceSize.Y, (int)this.pieceSize.X);
            }
            else
            {
                this.gamePieceRectangle = new Rectangle((int)this.position.X, (int)this.position.Y, (int)this.pieceSize.X, (int)this.pieceSize.Y);
            }
            return this.gamePieceRectangle;

        }

        public void MovePiece(Vector2 moveVector)
        {
            Vector2 positionTemp = position;

            // Both axes step by pieceSize.X, so a move of (1,0) with pieceSize.X 50 adds 50 to X.
            // Each product is truncated to int before it is added.
            position = new Vector2(position.X + (int)(moveVector.X * pieceSize.X), position.Y + (int)(moveVector.Y * pieceSize.X));

            if(this.IsPieceOnBoard())
            { }
            else
            {
                // Restoring the saved position keeps the piece where it was when the step would
                // leave the board.
                position = positionTemp;
                SoundEffect.MasterVolume = 0.5f;
                BattleWormsGame.bonkSound.Play(0.5f, 0f, 0f);
            }



        }

        /// <summary>
        /// Uses the swapped dimensions while rotated. Edges that touch the boundary count as on the
        /// board, since only a strict overstep fails.
        /// </summary>
        public bool IsPieceOnBoard()
        {
            //Determine if GamePiece dimensions should be swapped by current value of isRotated member
            int gpRightEdge;
            int gpBottomEdge;
            if (isRotated)
            {
                gpRightEdge = (int)position.X + (int)pieceSize.Y;
                gpBottomEdge = (int)position.Y + (int)pieceSize.X;
            }
            else
            {
                gpRightEdge = (int)position.X + (int)pieceSize.X;
                gpBottomEdge = (int)position.Y + (int)pieceSize.Y;
            }

            //Determine if the piece would move off the game board
            if (gpRightEdge > (this.gameBoardBoundry.X + this.gameBoardBoundry.Width) 
                || position.X < this.gameBoardBoundry.X 
                || gpBottomEdge > (this.gameBoardBoundry.Y + this.gameBoardBoundry.Height)
                || position.Y < this.gameBoardBoundry.Y)
            {
                return false;
            }

            return true;
        }
    }

}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace BattleWorms
{
    /// <summary>
    /// One grid cell. The default constructor produces a placeholder with isInitialized false and
    /// no textures.
    /// </summary>
    public class Tile
    {
        Texture2D gridImage;
        Texture2D gridHit;
        Texture2D gridHitOccupied;
        Texture2D gridTargeted;
        protected Point frameSize;
        Point currentFrame;
        Point sheetSize;
        public SoundEffect squishieSound;


        public bool isInitialized {get;set;}
        public bool isTargeted { get; set; }



             public Rectangle tileRectangle { get; set; }
  
            public Vector2 position { get; set; }
            public bool isOccupied { get; set; }
            //Whether or not the tile is included within any gamePiece rectangle.  This holds for both players.

            public bool isHit { get; set; }
            //Whether or not the tile has been a target of the oponent

            public Point gridCoordinate { get; set; }
           // An x,y coordinate identifying the relative position of the tile within its
           // 10x10 grid


            public bool hitChanged { get; set; }
            /// <summary>
            /// True is a new shot has been placed on top of this tile since the last iteration
            /// of checkPieceDamage.  False otherwise.
            /// </summary>
            public decimal hitScore { get; set; }
            //The higher the better





        public Tile(Texture2D gridImage, Texture2D gridHit, Texture2D gridHitOccupied, Texture2D gridTargeted, Vector2 position, Point frameSize, Point currentFrame, Point sheetSize, Point gridCoordinate)
        {
            this.gridImage = gridImage;
            this.gridHit = gridHit;
            this.gridHitOccupied = gridHitOccupied;
            this.gridTargeted = gridTargeted;

            this.position = position;
            this.frameSize = frameSize;
            this.currentFrame = currentFrame;
            this.sheetSize = sheetSize;
            this.isOccupied = false;
            this.isHit = false;
            this.gridCoordinate = gridCoordinate;
            // Hit-testing uses this unscaled frame-size rectangle, which is set once here. The
            // scale passed to Draw does not change it, and moving position later does not update
            // it.
            this.tileRectangle = new Rectangle((int)position.X, (int)position.Y, frameSize.X, frameSize.Y);
            this.isInitialized = true;
            this.isTargeted = false;
            this.hitChanged = false;

        }

        /// <summary>
        /// The placeholder returned when a lookup finds no tile. Draw on it would pass null
        /// textures.
        /// </summary>
        public Tile()
        {
            this.isInitialized = false;
        }



        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool showGrid, float scale)
        {

            
            if(showGrid)
            {
                spriteBatch.Draw(gridImage, position, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 1.0f);
                
            }
            // The targeted overlay is hidden once the tile is hit. Hit textures are stored but not
            // drawn here.
            if (isTargeted && !isHit)
            {
                spriteBatch.Draw(gridTargeted, position, null, Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 1.0f);
            }



        }
    }
}

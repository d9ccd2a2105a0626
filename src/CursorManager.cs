/*
 * Draws a shovel cursor and moves it each frame by the selected gamepad's left thumbstick, clamped
 * to a fixed screen area. Whenever the mouse moves, the cursor jumps to the mouse position
 * instead. Start position, speed and size go through the game's title-safe transforms in
 * Initialize, so Initialize must run before Update moves the cursor by a non-zero speed.
 * LoadContent creates the sprite batch and texture that Draw needs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace BattleWorms
{
    public class CursorManager : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        Texture2D cursorTexture;
        /// <summary>
        /// Last frame's mouse state, used to detect movement. It starts as the default state at
        /// (0,0), so on the first Update the cursor jumps to the mouse unless the mouse sits at
        /// (0,0).
        /// </summary>
        MouseState prevMouseState;
        public Vector2 cursorPosition { get; set; }
        Vector2 cursorSpeed { get; set; }
        Point cursorSize { get; set; }

        public CursorManager(Game game)
            : base(game)
        {
        }

        public int transformX(int x)
        {
            return ((BattleWormsGame)Game).TransformXForTitleSafe(x);
        }

        public int transformY(int y)
        {
            return ((BattleWormsGame)Game).TransformYForTitleSafe(y);
        }

        public override void Initialize()
        {
            cursorPosition = new Vector2(transformX(850), transformY(50));
            cursorSpeed = new Vector2(transformX(15), transformY(15));
            cursorSize = new Point(transformX(100), transformY(100));
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            cursorTexture = Game.Content.Load<Texture2D>("Images\\Shovel");
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // A full right push of the stick gives (1,0), which moves the cursor by one
            // cursorSpeed.X step this frame.
            cursorPosition += direction;

            // These limits are raw screen values and are not passed through the title-safe
            // transforms.
            if (cursorPosition.X < 65)
            {
                cursorPosition = new Vector2(65, cursorPosition.Y);
            }
            if (cursorPosition.Y < 30)
            {
                cursorPosition = new Vector2(cursorPosition.X, 30);
            }
            // Because of the +10, any X above 1215 is set to 1225, so an X of 1220 is pushed right
            // to 1225; Y works the same way against 640.
            if (cursorPosition.X + 10 > 1225)
            {
                cursorPosition = new Vector2(1225, cursorPosition.Y);
            }
            if (cursorPosition.Y + 10 > 640)
            {
                cursorPosition = new Vector2(cursorPosition.X, 640);
            }

            MouseState currentMouseState = Mouse.GetState();
            // The mouse check runs after clamping, so a position taken from the mouse is not
            // clamped.
            if (currentMouseState.X != prevMouseState.X ||
                currentMouseState.Y != prevMouseState.Y)
            {
                cursorPosition = new Vector2(currentMouseState.X, currentMouseState.Y);
            }

            prevMouseState = currentMouseState;

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.FrontToBack
                         , BlendState.AlphaBlend);

            // The texture is drawn at a quarter of its size with its top-left corner at
            // cursorPosition.
            spriteBatch.Draw(cursorTexture, cursorPosition, null, Color.White, 0, Vector2.Zero, 0.25f, SpriteEffects.None, 0);

            spriteBatch.End();
            base.Draw(gameTime);
        }
        /// <summary>
        /// Left thumbstick deflection of the game's pi controller, scaled per axis by cursorSpeed.
        /// </summary>
        public Vector2 direction
        {
            get
            {
                Vector2 inputDirection = Vector2.Zero;

                GamePadState currentGamePadState = GamePad.GetState(((BattleWormsGame)Game).pi);

                if (currentGamePadState.ThumbSticks.Left.X != 0)
                    inputDirection.X += currentGamePadState.ThumbSticks.Left.X;
                if (currentGamePadState.ThumbSticks.Left.Y != 0)
                    inputDirection.Y += currentGamePadState.ThumbSticks.Left.Y * -1;

                return inputDirection * cursorSpeed;
            }
        }
    }
}

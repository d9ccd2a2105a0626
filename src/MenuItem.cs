/*
 * Draws one menu option by cutting its frame out of a shared sprite sheet. The row comes from the
 * option's name and the column from whether it is selected.
 */
namespace BattleWorms
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    /// <summary>
    /// A texturally represented option that the user sees as part of the menu.
    /// </summary>
    class MenuItem
    {
        Texture2D menuImageSheet;
        protected Vector2 imageSize;
        Vector2 position;

        public bool selected { get; set; }
        public MenuItemName menuName { get; set; }



        public MenuItem(Texture2D menuImageSheet, Vector2 position, Vector2 imageSize, MenuItemName menuName, bool selected)
        {
            this.menuImageSheet = menuImageSheet;
            this.position = position;
            this.imageSize = imageSize;
            this.menuName = menuName;
            this.selected = selected;

        }

        public void Update(GameTime gameTime, Rectangle clientBounds)
        {

        }


        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            int selectedInt = 0;
            if (selected)
            {
                selectedInt = (int)imageSize.X;
            }
            // Each MenuItemName value picks a row, and column 0 or 1 is the unselected or selected
            // look. For example, value 2, imageSize (200,50) and selected give the source
            // rectangle (200,100,200,50).
            Rectangle bounds = new Rectangle(selectedInt,(int)menuName * (int)imageSize.Y,(int)imageSize.X,(int)imageSize.Y); 
            
            spriteBatch.Draw(menuImageSheet, position, bounds, Color.White, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
        }
    }
}

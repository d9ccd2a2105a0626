/*
 * Shows a vertical menu of Start and Quit items cut from one image sheet, controlled by the game's
 * selected gamepad. The selection lives in each MenuItem's selected flag and is found again each
 * frame by scanning the list. Up and Down move the flag between neighbours, and A on Start moves
 * the game to board setup, while A on Quit exits. Initialize sets the item size and start position
 * before base.Initialize, which leads XNA to call LoadContent, where the items are built from
 * those values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace BattleWorms
{
    public class MenuManager : DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        Texture2D menuImageSheet;
        Vector2 menuImageSize { get; set; }
        Vector2 menuStartPosition { get; set; }



        /// <summary>
        /// Items are shown top to bottom in list order; LoadContent adds Start first and Quit
        /// second.
        /// </summary>
        List<MenuItem> menuItemList = new List<MenuItem>();
        public MenuManager(Game game)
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
        protected override void LoadContent()
        {
            menuImageSheet = Game.Content.Load<Texture2D>("Images\\gameMenuText");
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Start begins selected, and Quit sits one item height below it.
            menuItemList.Add(new MenuItem(menuImageSheet,
                new Vector2(menuStartPosition.X, menuStartPosition.Y), menuImageSize, MenuItemName.StartGame, true));

            menuItemList.Add(new MenuItem(menuImageSheet,
                new Vector2(menuStartPosition.X, menuStartPosition.Y + menuImageSize.Y), menuImageSize, MenuItemName.QuitGame, false));
        }


        public override void Initialize()
        {

            menuImageSize = new Vector2(transformX(239),transformY(86)); // match the object size being drawn
            menuStartPosition = new Vector2(transformX(500),transformY(280));
            base.Initialize();
        }


        public override void Update(GameTime gameTime)
        {
            // This index is read once, so the A checks below use the selection from before any Up
            // or Down this frame; pressing Down and A together on Start still starts the game.
            int selectedMenuItemIndex = GetSelectedMenuItemIndex(menuItemList);

            // The bounds checks stop the selection at the ends of the list rather than wrapping.
            if (InputHelper.GamePads[((BattleWormsGame)Game).pi].DownPressed && selectedMenuItemIndex != menuItemList.Count - 1)
            {
                menuItemList[selectedMenuItemIndex].selected = false;
                menuItemList[selectedMenuItemIndex + 1].selected = true;
            }
            if (InputHelper.GamePads[((BattleWormsGame)Game).pi].UpPressed && selectedMenuItemIndex != 0)
            {
                menuItemList[selectedMenuItemIndex].selected = false;
                menuItemList[selectedMenuItemIndex - 1].selected = true;
            }

            // Start is matched by its name, while Quit below is matched by its position at index
            // 1.
            if (menuItemList[selectedMenuItemIndex].menuName == MenuItemName.StartGame && InputHelper.GamePads[((BattleWormsGame)Game).pi].APressed)
            {
                BattleWormsGame.currentGameState = GameState.SetupBoard;
                BattleWormsGame.hasBeenReset = false;

            }
            if (selectedMenuItemIndex == 1 && InputHelper.GamePads[((BattleWormsGame)Game).pi].APressed)
            {
                Game.Exit();
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.FrontToBack
                         , BlendState.AlphaBlend);

            foreach (MenuItem itm in menuItemList)
            {
                itm.Draw(gameTime, spriteBatch);
            }
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Returns the last index whose item is selected, or 0 if none is.
        /// </summary>
        private int GetSelectedMenuItemIndex(List<MenuItem> menuItemList)
        {
            int menuItemIndex = 0;
            for (int i = 0; i < menuItemList.Count; i++)
            {
                if (menuItemList[i].selected == true)
                {
                    menuItemIndex = i;
                }
            }
            return menuItemIndex;
        }


    }
}

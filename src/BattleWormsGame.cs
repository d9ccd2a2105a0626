/*
 * The main game drives a single Update state machine through the stages Started, MenuScreen,
 * SetupBoard, Player1Turn, Player2Turn and GameOver, keyed on the static currentGameState. The
 * board, piece, menu and cursor managers are game components created in the constructor and
 * switched on and off per state. Each frame, base.Update runs the components first, then the
 * attack budgets for both sides are recomputed, then the current state's branch runs. The last
 * step saves the pad and keyboard states so the next frame can detect fresh presses. Draw paints
 * the background and a state-specific overlay, then lets the components draw on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;

namespace BattleWorms
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class BattleWormsGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Its preferred back buffer is set to 1280x720 in the constructor, the space all
        /// hard-coded coordinates in this class are written for.
        /// </summary>
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        // Game Object Managers
        public static GameBoardManager gameBoardManager;
        /// <summary>
        /// Being public static, the board and piece managers can be reached from other code without
        /// a reference to this game instance.
        /// </summary>
        public static GamePieceManager gamePieceManager;
        /// <summary>
        /// The menu and cursor managers stay private and are enabled or made visible only by the
        /// state branches in Update.
        /// </summary>
        MenuManager menuManager;
        CursorManager cursorManager;
        

        Texture2D backgroundTexture;
        Texture2D demoWatermark;
        Texture2D titleScreenTexture;
        Texture2D startGameButtonTexture;
        Texture2D launchAttackButtonTexture;
        Texture2D textBackground;
        /// <summary>
        /// These two rectangles serve both as draw destinations and as the hit areas tested against
        /// the cursor when A is pressed.
        /// </summary>
        Rectangle startGameButtonRectangle;
        Rectangle launchAttackButtonRectangle;

        /// <summary>
        /// Copied from cursorManager.cursorPosition at the start of each Update, after the
        /// components have updated.
        /// </summary>
        public static Vector2 gameCursorPosition;
        /// <summary>
        /// Mirrored onto cursorManager.Enabled and Visible before the state switch runs each frame;
        /// this class only ever assigns it true, in SetupBoard.
        /// </summary>
        public static bool cursorOn = false;
        string debugText;
        string debugTextP1;
        string p2PieceState;

        /// <summary>
        /// Set once in Initialize from TransformXForTitleSafe(50), which yields 50.
        /// </summary>
        public int baseTileSize { get; set; }

        /// <summary>
        /// The previous frame's pad state, compared with the current one so that a held button
        /// counts as a single press.
        /// </summary>
        GamePadState oldGPState;
        KeyboardState oldKBState;

        /// <summary>
        /// The pad whose Start press left the title screen; until then it holds the enum default,
        /// PlayerIndex.One.
        /// </summary>
        public PlayerIndex pi;
        public SoundEffect titleSound;
        public static SoundEffect squishieSound;
        public static SoundEffect splatSound;
        public static SoundEffect bonkSound;
        public static Song themeSound;
        bool songStart = false;

        InputHelper inputHelper;

        SpriteFont generalFont;
        SpriteFont FoF36;
        SpriteFont FoF20;
        SpriteFont bigGeneral;

        /// <summary>
        /// Draw compares this with the literals "CPU" and "Player" to choose the game-over message;
        /// any other value shows no message.
        /// </summary>
        public static string winningPlayer = "";
        /// <summary>
        /// Starts on the title screen state.
        /// </summary>
        public static GameState currentGameState = GameState.Started;
        public static Rectangle player1BoardRectangle;
        public static Rectangle player2BoardRectangle;

        Random rnd = new Random();



        /// <summary>
        /// Makes SetupBoard call ResetGame only on its first frame; this class sets it true and
        /// never clears it.
        /// </summary>
        public static bool hasBeenReset = false;

        /// <summary>
        /// Recomputed every frame in Update as the lesser of the player's surviving worms and the
        /// opponent's unhit tiles.
        /// </summary>
        public int P1NumOfAttacks;
        public int P2NumOfAttacks;
        /// <summary>
        /// Counts the opponent tiles currently targeted this turn; it is compared against
        /// P1NumOfAttacks to decide whether more targets may be added and whether the launch button
        /// is active.
        /// </summary>
        public int P1ShotFired;
        /// <summary>
        /// When true, the next Player1Turn frame zeroes P1ShotFired; CPUAttack and the X shortcut
        /// set it true to open a new turn.
        /// </summary>
        public bool P1TurnStart = true;
        public bool P1TurnEnd;

        // debug stuff
        private int totalShotsFired = 0;


        /// <summary>
        /// Sets the screen size and content root, then registers the components whose order and
        /// enabled flags the state machine depends on.
        /// </summary>
        public BattleWormsGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            inputHelper = new InputHelper(this);
            // Int32.MinValue makes the input helper update before every other component, so
            // InputHelper.GamePads already reflects this frame when the managers and this class
            // read it.
            inputHelper.UpdateOrder = Int32.MinValue;
            Components.Add(inputHelper);

            // instantiate and add to the compononets list the battle worms menu components
            gameBoardManager = new GameBoardManager(this);
            Components.Add(gameBoardManager);
            gamePieceManager = new GamePieceManager(this);
            Components.Add(gamePieceManager);
            menuManager = new MenuManager(this);
            Components.Add(menuManager);
            cursorManager = new CursorManager(this);
            Components.Add(cursorManager);
            // Guide and Gamer.SignedInGamers, used for trial mode and purchase, need this gamer
            // services component to be registered.
            Components.Add(new GamerServicesComponent(this));

        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The transform returns its argument unchanged, so the tile size is 50.
            baseTileSize = TransformXForTitleSafe(50);
            // Turn these guys off until they are needed

            gameBoardManager.Enabled = false;
            // In XNA, a disabled component skips Update and an invisible one skips Draw, so all
            // four managers stay dormant on the title screen.
            gameBoardManager.Visible = false;
            gamePieceManager.Enabled = false;
            gamePieceManager.Visible = false;

            menuManager.Enabled = false;
            menuManager.Visible = false;

            cursorManager.Enabled = false;
            cursorManager.Visible = false;

            // base.Initialize initializes the registered components, after their flags have been
            // set above.
            base.Initialize();
        }



        /// <summary>
        /// Returns both players' pieces and boards to a fresh state, then lets the CPU lay out its
        /// worms and rebuilds tile occupancy from the new piece positions.
        /// </summary>
        public void ResetGame()
        {
            // reset the pieces
            gamePieceManager.ResetPieces();
            // The player's worms go back to the dock unrotated with no tiles; a rotated piece has
            // RotatePiece called while isRotated is still true, and then the flag is cleared
            // explicitly.
            foreach (GamePiece piece in gamePieceManager.P1gamePieceArray)
            {
                if (piece.isRotated == true)
                {
                    piece.RotatePiece();
                }
                piece.isDestroyed = false;
                piece.isRotated = false;
                piece.isDocked = true;
                piece.isSetOnBoard = false;
                piece.isSelected = false;
                piece.tileList.Clear();
            }

            // The CPU's worms are marked as already on the board rather than docked, because
            // setupCPUBoard places them directly.
            foreach (GamePiece piece in gamePieceManager.P2gamePieceArray)
            {
                piece.isDestroyed = false;
                piece.isSelected = false;
                piece.isSetOnBoard = true;
                piece.isDocked = false;
                piece.tileList.Clear();
            }

            foreach (Tile tile in gameBoardManager.gameBoardPlayer1.tileArray)
            {
                tile.isHit = false;
                tile.isOccupied = false;
                tile.hitChanged = false;
            }

            // Only the opponent's board has isTargeted cleared, since this class sets targeting
            // only on that board.
            foreach (Tile tile in gameBoardManager.gameBoardPlayer2.tileArray)
            {
                tile.isHit = false;
                tile.isTargeted = false;
                tile.isOccupied = false;
                tile.hitChanged = false;
            }

            // Both boards are cleared before this call, so the occupancy marked for the new CPU
            // layout is not wiped afterwards.
            CPUPlayer.setupCPUBoard(gamePieceManager, gameBoardManager.gameBoardPlayer2);
            gameBoardManager.setTileIsOccupied(gamePieceManager);

        }


        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Asset names are relative to the "Content" root set in the constructor.
            generalFont = Content.Load<SpriteFont>(@"Fonts\Arial");
            FoF36 = Content.Load<SpriteFont>(@"Fonts\FoF36");
            FoF20 = Content.Load<SpriteFont>(@"Fonts\FoF20");
            bigGeneral = Content.Load<SpriteFont>(@"Fonts\bigArial");
            backgroundTexture = Content.Load<Texture2D>(@"Images\background");
            demoWatermark = Content.Load<Texture2D>(@"Images\DemoWatermark");
            titleScreenTexture = Content.Load<Texture2D>(@"Images\titleScreen");
            textBackground = Content.Load<Texture2D>(@"Images\textBackground");
            startGameButtonTexture = Content.Load<Texture2D>(@"Images\startButton");
            // The start button's 115x60 area sits at (700,194) in the 1280x720 layout.
            startGameButtonRectangle = new Rectangle(TransformXForTitleSafe(700), TransformYForTitleSafe(194), TransformXForTitleSafe(115), TransformYForTitleSafe(60));
            launchAttackButtonTexture = Content.Load<Texture2D>(@"Images\attackButton");
            launchAttackButtonRectangle = new Rectangle(TransformXForTitleSafe(680), TransformYForTitleSafe(94), TransformXForTitleSafe(145), TransformYForTitleSafe(60));

            titleSound = Content.Load<SoundEffect>(@"Sounds\TitleSound");
            squishieSound = Content.Load<SoundEffect>(@"Sounds\Squishie");
            splatSound = Content.Load<SoundEffect>(@"Sounds\Splat");
            bonkSound = Content.Load<SoundEffect>(@"Sounds\bonk");
            themeSound = Content.Load<Song>(@"Sounds\BattleWormsTheme");
            // Makes the theme song loop once MediaPlayer.Play starts it on the title screen.
            MediaPlayer.IsRepeating = true;

        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Calling this first means every enabled component, including the input helper and
            // cursor manager, has updated before the state logic reads their results.
            base.Update(gameTime);

            // Read from the selected pad; the comparison with oldGPState gives edge-triggered
            // presses.
            GamePadState newGPState = GamePad.GetState(pi);

            gameCursorPosition = cursorManager.cursorPosition;

            Vector2 checkCursorPosition = gameCursorPosition;






            cursorManager.Enabled = cursorOn;
            cursorManager.Visible = cursorOn;

            // Only feeds the debug strings built below.
            Tile tileAtCursor = gameBoardManager.getTileAtCurrentPosition(gameBoardManager.gameBoardPlayer2, gameCursorPosition);
            debugText = "Total Shots Fires: " + totalShotsFired + "GameState:"+ currentGameState.ToString()+ "; current tile:" + tileAtCursor.gridCoordinate.X.ToString() + ", " + tileAtCursor.gridCoordinate.Y.ToString() +
                "\n Tile hit:" + tileAtCursor.isHit.ToString() + "; Tile Occupied:" + tileAtCursor.isOccupied.ToString()+ " attacks = " + P2NumOfAttacks.ToString() ;

            GamePiece pieceToCheck = gameBoardManager.getPieceAtCurrentPosition(gamePieceManager, gameCursorPosition);

            p2PieceState = "\n" + pieceToCheck.pieceName + " is Destroyed = " + pieceToCheck.isDestroyed.ToString();

            debugTextP1 = "X:" + checkCursorPosition.X.ToString() + "Y:" + checkCursorPosition.Y.ToString();

            // The budget is one shot per surviving worm, capped by the unhit tiles left to shoot.
            // For example, 4 surviving worms against 2 unhit opponent tiles gives 2 attacks.
            P1NumOfAttacks = Math.Min(gameBoardManager.countNonDestroyedPieces(gamePieceManager.P1gamePieceArray), gameBoardManager.countNonHitTiles(gameBoardManager.gameBoardPlayer2.tileArray));
            P2NumOfAttacks = Math.Min(gameBoardManager.countNonDestroyedPieces(gamePieceManager.P2gamePieceArray), gameBoardManager.countNonHitTiles(gameBoardManager.gameBoardPlayer1.tileArray));

            switch (currentGameState)
            {
                // songStart makes the theme start only once, on the first title-screen frame.
                case GameState.Started:
                    if (!songStart)
                    {

                        SoundEffect.MasterVolume = .5f;
                        MediaPlayer.Volume = .5f;
                        MediaPlayer.Play(themeSound);
                        songStart = true;

                    }
                    // The four pads are checked in order and each press overwrites pi. If pads Two
                    // and Four both press Start in the same frame, pi ends as Four and
                    // switchToMenu runs twice.
                    if (InputHelper.GamePads[PlayerIndex.One].StartPressed)
                    {
                        pi = PlayerIndex.One;

                        switchToMenu();
                    }

                    if (InputHelper.GamePads[PlayerIndex.Two].StartPressed)
                    {
                        pi = PlayerIndex.Two;

                        switchToMenu();
                    }
                    if (InputHelper.GamePads[PlayerIndex.Three].StartPressed)
                    {
                        pi = PlayerIndex.Three;

                        switchToMenu();
                    }
                    if (InputHelper.GamePads[PlayerIndex.Four].StartPressed)
                    {
                        pi = PlayerIndex.Four;

                        switchToMenu();
                    }
                    break;
                // The menu stays active until the chosen pad presses Start, which moves play to
                // board setup.
                case GameState.MenuScreen:
                    menuManager.Enabled = true;
                    menuManager.Visible = true;

                    if (InputHelper.GamePads[pi].StartPressed)
                    {

                        currentGameState = GameState.SetupBoard;
                        oldGPState = GamePad.GetState(pi);
                    }
                    break;

                // On the first setup frame the game is reset and the cursor is turned on; the
                // board and piece managers are then enabled every frame while this state lasts.
                case GameState.SetupBoard:

                    catchBuyGameButtonPress();
                    if (!hasBeenReset)
                    {
                        ResetGame();
                        hasBeenReset = true;
                        cursorManager.Enabled = true;
                        cursorManager.Visible = true;
                    }

                    gameBoardManager.Enabled = true;
                    gameBoardManager.Visible = true;

                    gamePieceManager.Enabled = true;
                    gamePieceManager.Visible = true;


                    cursorOn = true;

                    menuManager.Visible = false;
                    menuManager.Enabled = false;


                    KeyboardState stateA = Keyboard.GetState();

                    // The keyboard A is level-triggered here, true on every frame it is held,
                    // while the pad A counts only on the frame it goes from released to pressed.
                    if (stateA.IsKeyDown(Keys.A) || oldGPState.Buttons.A != ButtonState.Pressed && newGPState.Buttons.A == ButtonState.Pressed)
                    {
                        // The bounds test is inclusive on all four edges and also requires every
                        // player worm to be set. Occupancy is then rebuilt from the final
                        // positions before the first turn.
                        if (checkCursorPosition.X <= startGameButtonRectangle.X + startGameButtonRectangle.Width && checkCursorPosition.X >= startGameButtonRectangle.X && checkCursorPosition.Y <= startGameButtonRectangle.Y + startGameButtonRectangle.Height && checkCursorPosition.Y >= startGameButtonRectangle.Y && areAllPiecesSet())
                        {
                            gameBoardManager.setTileIsOccupied(gamePieceManager);
                            currentGameState = GameState.Player1Turn;
                        }


                    }

                    break;
                // During a player turn the cursor is shown only once both boards report
                // finishedDrawing.
                case GameState.Player1Turn:

                    catchBuyGameButtonPress();

                    cursorManager.Enabled = gameBoardManager.gameBoardPlayer1.finishedDrawing && gameBoardManager.gameBoardPlayer2.finishedDrawing;
                    cursorManager.Visible = cursorManager.Enabled;

                    gamePieceManager.Visible = true;
                    // Pieces stay drawn but stop updating, so worms cannot be moved once attacks
                    // begin.
                    gamePieceManager.Enabled = false;


                    // Runs once per turn: it zeroes the shot count and clears the end flag raised
                    // by the previous launch.
                    if (P1TurnStart)
                    {
                        P1ShotFired = 0;

                        P1TurnStart = false;
                        P1TurnEnd = false;
                    }

                    // In the full game, a fresh A press on the pad or keyboard toggles the target
                    // under the cursor.
                    if (!Guide.IsTrialMode)
                    {
                        if (oldGPState.Buttons.A != ButtonState.Pressed && newGPState.Buttons.A == ButtonState.Pressed ||
                            Keyboard.GetState().IsKeyDown(Keys.A) && oldKBState.IsKeyUp(Keys.A))
                        {
                            ClickOpponentsTile();
                        }
                    }


                    // In trial mode the targets are picked at random once both boards have
                    // finished drawing. P1TrialAttack sets P1ShotFired to the budget, so it does
                    // not run again this turn.
                    if (Guide.IsTrialMode && P1ShotFired != P1NumOfAttacks && gameBoardManager.gameBoardPlayer2.finishedDrawing
                        && gameBoardManager.gameBoardPlayer1.finishedDrawing)
                    {
                        P1TrialAttack();
                    }


                    // Once every shot is placed, pressing A inside the launch button's rectangle
                    // ends the turn. With a budget of zero this holds immediately.
                    if (P1ShotFired == P1NumOfAttacks)
                    {
                        if (Guide.IsTrialMode)
                        {
                            cursorManager.Enabled = true;
                            cursorManager.Visible = true;
                        }


                                KeyboardState state = Keyboard.GetState();



                        if (state.IsKeyDown(Keys.A) || oldGPState.Buttons.A != ButtonState.Pressed && newGPState.Buttons.A == ButtonState.Pressed)
                        {
                            if (checkCursorPosition.X <= launchAttackButtonRectangle.X + launchAttackButtonRectangle.Width && checkCursorPosition.X >= launchAttackButtonRectangle.X && checkCursorPosition.Y <= launchAttackButtonRectangle.Y + launchAttackButtonRectangle.Height && checkCursorPosition.Y >= launchAttackButtonRectangle.Y)
                            {
                                
                                P1TurnEnd = true;
                            }
                        }
                    }

                    // Targeted tiles are resolved before piece damage is checked, and game over is
                    // tested on the CPU's worms only after the damage is applied.
                    if (P1TurnEnd)
                    {
                        //check for hits and resolve everything
                        gameBoardManager.resolveTargetedTiles();
                        gameBoardManager.checkPieceDamage(gamePieceManager.P2gamePieceArray);
                        if (gameBoardManager.checkGameOver(gamePieceManager.P2gamePieceArray))
                        {
                            menuManager.Enabled = false;
                            menuManager.Visible = false;
                            winningPlayer = "Player";
                            currentGameState = GameState.GameOver;
                        }
                        else
                        {
                            currentGameState = GameState.Player2Turn;
                        }
                    }
                    break;
                // The CPU turn lasts one frame: CPUAttack already switches the state back to
                // Player1Turn and sets P1TurnStart.
                case GameState.Player2Turn:

                    catchBuyGameButtonPress();

                    cursorManager.Enabled = gameBoardManager.gameBoardPlayer1.finishedDrawing && gameBoardManager.gameBoardPlayer2.finishedDrawing;
                    cursorManager.Visible = cursorManager.Enabled;

                    CPUAttack();

                    if (Keyboard.GetState().IsKeyDown(Keys.X) || (oldGPState.Buttons.X != ButtonState.Pressed && newGPState.Buttons.X == ButtonState.Pressed))
                    {
                        currentGameState = GameState.Player1Turn;
                        P1TurnStart = true;
                    }
                    // This check still runs after CPUAttack has changed the state. If every player
                    // worm is destroyed, it overrides the switch with GameOver.
                    gameBoardManager.checkPieceDamage(gamePieceManager.P1gamePieceArray);
                    if (gameBoardManager.checkGameOver(gamePieceManager.P1gamePieceArray))
                    {
                        winningPlayer = "CPU";
                        currentGameState = GameState.GameOver;
                    }


                    break;
                // Boards, pieces and cursor are hidden. Start re-enables the menu, but this branch
                // leaves currentGameState at GameOver.
                case GameState.GameOver:

                    catchBuyGameButtonPress();

                    gameBoardManager.Enabled = false;
                    gameBoardManager.Visible = false;

                    gamePieceManager.Enabled = false;
                    gamePieceManager.Visible = false;

                    if (InputHelper.GamePads[pi].StartPressed)
                    {
                        menuManager.Enabled = true;
                        menuManager.Visible = true;
                    }
                    
                    cursorManager.Enabled = false;
                    cursorManager.Visible = false;
                    
                    break;

            }

            // The current pad and keyboard states are saved last so the next frame can detect
            // newly pressed buttons.
            oldGPState = newGPState;
            oldKBState = Keyboard.GetState();
        }

        /// <summary>
        /// Only in trial mode, pressing Back on the chosen pad opens the purchase screen when the
        /// signed-in profile on that pad may buy content. Otherwise it shows a one-pane sign-in
        /// prompt limited to online profiles.
        /// </summary>
        private void catchBuyGameButtonPress()
        {
            if (Guide.IsTrialMode)
            {
                if (InputHelper.GamePads[pi].BackPressed)
                {
                    SignedInGamer p1Gamer = Gamer.SignedInGamers[pi];

                    if (p1Gamer != null && p1Gamer.Privileges.AllowPurchaseContent)
                    {
                        Guide.ShowMarketplace(pi);
                    }
                    else
                    {
                        Guide.ShowSignIn(1, true);
                    }
                }
            }
        }

        /// <summary>
        /// Plays the title sound at half volume with no pitch shift or pan before entering the menu
        /// state.
        /// </summary>
        private void switchToMenu()
        {

            SoundEffect.MasterVolume = .5f;
            titleSound.Play(.5f, 0f, 0f);
            currentGameState = GameState.MenuScreen;
        }

        /// <summary>
        /// Returns true only when every player worm has isSetOnBoard; an empty piece array also
        /// yields true.
        /// </summary>
        public bool areAllPiecesSet()
        {
            bool isSet = true;
            foreach (GamePiece piece in gamePieceManager.P1gamePieceArray)
            {
                if (!piece.isSetOnBoard)
                {
                    isSet = false;
                }
            }

            return isSet;
        }


        /// <summary>
        /// Chooses the CPU's shots by scoring each unhit tile on the player's board, sorting from
        /// highest to lowest, and marking the first P2NumOfAttacks tiles as hit.
        /// </summary>
        public void CPUAttack()
        {



            List<Tile> nonHitTiles = getNonHitTiles(gameBoardManager.gameBoardPlayer1.tileArray);

            // Each score is a random fraction below 1 plus 1 for every neighbour that is a live
            // hit. Because the random part never reaches 1, neighbour count decides the order and
            // the fraction only breaks ties; for example, 2.3 beats 1.9, which beats any isolated
            // 0.x.
            scoreTiles(nonHitTiles);
            // Comparing t2 to t1 sorts in descending order of score.
            nonHitTiles.Sort((t1, t2) => t2.hitScore.CompareTo(t1.hitScore));

            // P2NumOfAttacks is capped by the player's unhit tile count in Update, which bounds
            // how far this loop indexes.
            for (int i = 0; i < P2NumOfAttacks; i++)
            {
                nonHitTiles[i].isHit = true;
                nonHitTiles[i].hitChanged = true;
            }
            // Clearing finishedDrawing keeps the cursor hidden in the next turn until the player's
            // board reports that it has finished redrawing.
            gameBoardManager.gameBoardPlayer1.finishedDrawing = false;


            P1TurnStart = true;
            currentGameState = GameState.Player1Turn;
        }

        /// <summary>
        /// Trial-mode replacement for manual targeting: it marks up to P1NumOfAttacks random unhit
        /// opponent tiles as targeted, then treats the whole budget as spent.
        /// </summary>
        public void P1TrialAttack()
        {
            List<Tile> nonHitTiles = getNonHitTiles(gameBoardManager.gameBoardPlayer2.tileArray);
            Random rand = new Random();
            // A tile already targeted is drawn again, so each shot targets a tile of its own.
            for (int i = 0; i < (Math.Min(P1NumOfAttacks, nonHitTiles.Count)); i++)
            {
                int randomTile = rand.Next(nonHitTiles.Count);
                while (nonHitTiles[randomTile].isTargeted)
                    randomTile = rand.Next(nonHitTiles.Count);
                nonHitTiles[randomTile].isTargeted = true;
            }
            P1ShotFired = P1NumOfAttacks;
        }

        /// <summary>
        /// Walks a fixed 10x10 grid and collects references to the unhit tiles, so changes made
        /// through the list reach the board itself.
        /// </summary>
        public List<Tile> getNonHitTiles(Tile[,] ta)
        {
            List<Tile> nonHitTiles = new List<Tile>();

            for (int x = 0; x < 10; x++)
            {
                for (int y = 0; y < 10; y++)
                {
                    Tile t = ta[x, y];
                    if (t.isHit == false)
                    {
                        nonHitTiles.Add(t);
                    }
                }
            }

            return nonHitTiles;
        }

        /// <summary>
        /// Mutates hitScore on each tile in place; CPUAttack reads the scores straight after this
        /// call.
        /// </summary>
        public void scoreTiles(List<Tile> tiles)
        {
            Random rnd = new Random();
            foreach (Tile t in tiles)
            {
                // NextDouble gives a value in [0, 1), converted to decimal because hitScore is
                // incremented and compared as a decimal.
                t.hitScore = (decimal)rnd.NextDouble();

                List<Tile> adjTiles = getAdjacentTiles(t);
                foreach (Tile adjT in adjTiles)
                {
                    if (IsTileLiveHit(adjT))
                    {
                        t.hitScore++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the up-to-four orthogonal neighbours, looked up on the player's board by the
        /// tile's grid coordinate. A corner has 2, an edge tile 3 and an interior tile 4; for
        /// example, (0,5) yields (1,5), (0,4) and (0,6).
        /// </summary>
        public List<Tile> getAdjacentTiles(Tile t)
        {
            List<Tile> adjTiless = new List<Tile>();
            Tile[,] trueBoard = gameBoardManager.gameBoardPlayer1.tileArray;
            int x = t.gridCoordinate.X;
            int y = t.gridCoordinate.Y;

            if (x != 0)
            {
                adjTiless.Add(trueBoard[x - 1, y]);
            }

            if (x != 9)
            {
                adjTiless.Add(trueBoard[x + 1, y]);
            }

            if (y != 0)
            {
                adjTiless.Add(trueBoard[x, y - 1]);
            }

            if (y != 9)
            {
                adjTiless.Add(trueBoard[x, y + 1]);
            }

            return adjTiless;

        }

        /// <summary>
        /// A live hit is a tile that has been hit and holds a worm that is not yet destroyed;
        /// scoreTiles rewards neighbours of such tiles.
        /// </summary>
        public bool IsTileLiveHit(Tile tile)
        {
            if (tile.isHit && tile.isOccupied && !(gameBoardManager.getPieceAtCurrentPosition(gamePieceManager, tile.position).isDestroyed))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Toggles targeting on the opponent tile under the cursor and keeps P1ShotFired equal to
        /// the number of targets placed.
        /// </summary>
        protected void ClickOpponentsTile()
        {

            Tile tileAtCursor = gameBoardManager.getTileAtCurrentPosition(gameBoardManager.gameBoardPlayer2, gameCursorPosition);



            // Tiles that are not initialized or have already been hit ignore clicks.
            if (tileAtCursor.isInitialized && !tileAtCursor.isHit)
            {
                // Removing a target always refunds a shot. Adding one needs spare budget: with a
                // budget of 3 and 3 tiles targeted, clicking a new tile does nothing until one is
                // un-targeted.
                if (tileAtCursor.isTargeted)
                {
                    tileAtCursor.isTargeted = false;
                    P1ShotFired -= 1;
                }

                else if (P1ShotFired < P1NumOfAttacks)
                {
                    tileAtCursor.isTargeted = true;
                    P1ShotFired += 1;
                }
            }


        }

        /// <summary>
        /// Returns x unchanged, so every coordinate passed through it stays in the 1280x720 layout;
        /// the Y and size variants behave the same way.
        /// </summary>
        public int TransformXForTitleSafe(int x)
        {
            return x;    // back to basics
        }

        public int TransformYForTitleSafe(int y)
        {
            return y;    // back to basics
        }

        public int TransformSizeForTitleSafe(int size)
        {
            // all sizes are given for 1280 x 720
            return size;    // back to basics

        }

        /// <summary>
        /// In trial mode, draws the purchase hint centred horizontally near the bottom of the
        /// screen.
        /// </summary>
        protected void drawBuyNow()
        {

            if (Guide.IsTrialMode)
            {
                String drawString = "Press the Back button at any time to purchase the full game.";
                // Centring on 640, half of 1280: a string 1000 pixels wide starts at 140, and its
                // backing box starts 50 pixels further left.
                int drawX = (int)(640 - (FoF36.MeasureString(drawString).X / 2));


                spriteBatch.Draw(textBackground, new Rectangle(drawX - 50, 640, 1220, 55), Color.White);
                spriteBatch.DrawString(FoF36, drawString, new Vector2(drawX, 640), Color.Black);
            }


        }


        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // A single Begin with the default deferred sort draws sprites in call order, so the
            // layer depths passed below do not change stacking.
            spriteBatch.Begin();

            spriteBatch.Draw(backgroundTexture, new Rectangle(TransformXForTitleSafe(0), TransformYForTitleSafe(0), TransformXForTitleSafe(1280), TransformYForTitleSafe(720)), null, Color.White);

            if (Guide.IsTrialMode)
            {
                // In trial mode the watermark is tinted with DarkKhaki and laid over the
                // background.
                spriteBatch.Draw(demoWatermark, new Rectangle(TransformXForTitleSafe(0), TransformYForTitleSafe(0), TransformXForTitleSafe(1280), TransformYForTitleSafe(720)), null, 
                    Color.DarkKhaki);
            }

            switch (currentGameState)
            {
                    // "Press Start" screen
                case GameState.Started:
                    // draw the cover page

                    spriteBatch.Draw(titleScreenTexture, new Rectangle(TransformXForTitleSafe(0), TransformYForTitleSafe(0), TransformXForTitleSafe(1280), 
                        TransformYForTitleSafe(720)), null, Color.White, 0, Vector2.Zero, SpriteEffects.None, .9f);
                    String message = "Squish All Your Opponent's Worms Before He Squishes Yours.";

                    String message2 = "Press Start To Play.  Happy Stomping!";

                    // The 0.9 factor matches the scale passed to DrawString, so the scaled text is
                    // still centred on 640.
                    int drawPointA = (int)(640 - (.9 * FoF36.MeasureString(message).X / 2));
                    int drawPointB = (int)(640 - (.9 * FoF36.MeasureString(message2).X / 2));


                    spriteBatch.Draw(textBackground, new Rectangle(drawPointA - 50, TransformYForTitleSafe(580), TransformXForTitleSafe(1120), TransformYForTitleSafe(125)), Color.White);
                    spriteBatch.DrawString(FoF36, message, new Vector2(drawPointA, TransformYForTitleSafe(600)), Color.Black, 0, Vector2.Zero, .9f, SpriteEffects.None, 1);
                    spriteBatch.DrawString(FoF36, message2, new Vector2(drawPointB, TransformYForTitleSafe(650)), Color.Black, 0, Vector2.Zero, .9f, SpriteEffects.None, 1);


                    break;


                case GameState.MenuScreen:
                    spriteBatch.Draw(titleScreenTexture, new Rectangle(TransformXForTitleSafe(0), TransformYForTitleSafe(0), TransformXForTitleSafe(1280), TransformYForTitleSafe(720)), null, Color.White, 0, Vector2.Zero, SpriteEffects.None, .9f);
                    break;
                    // setup translation
                case GameState.SetupBoard:

                    drawBuyNow();
                    string placeShipInstructions = "Move the cursor with the left thumbstick.\n";
                    placeShipInstructions += "Place the cursor on a worm and \n";
                    placeShipInstructions += "click the A button to set it on the board.\n";
                    placeShipInstructions += "Rotate the worm with the B button.\n";
                    placeShipInstructions += "Move the worm with the D-pad or Thumbstick.\n";
                    placeShipInstructions += "Click the A button to finish setting the worm.\n ";
                    placeShipInstructions += "If you want to move a worm after setting it,\n";
                    placeShipInstructions += "place the cursor on it and click A to reactivate it.\n ";
                    placeShipInstructions += "Once all worms are set, click Start to begin.\n ";
                    // Draw changes board state here: the opponent grid is hidden during setup and
                    // switched back on in Player1Turn.
                    gameBoardManager.gameBoardPlayer2.gridOn = false;
                    spriteBatch.Draw(textBackground, new Rectangle(95, 70, 550, 270), Color.White);
                    spriteBatch.DrawString(FoF20, placeShipInstructions, new Vector2(105, 75), Color.Black);

                    // code to show button only if all pieces are set
                    if (areAllPiecesSet())
                    {
                        spriteBatch.Draw(startGameButtonTexture, startGameButtonRectangle, Color.White);
                    }

                    break;
                    // player one's play
                    
                case GameState.Player1Turn:
                    drawBuyNow();
                    drawPlayInstructions();

                    gameBoardManager.gameBoardPlayer2.gridOn = true;

                    // Shown under the same shots-placed condition that Update uses to accept the
                    // launch press, plus the requirement that both boards have finished drawing.
                    if (P1NumOfAttacks == P1ShotFired && gameBoardManager.gameBoardPlayer1.finishedDrawing && gameBoardManager.gameBoardPlayer2.finishedDrawing)
                    {
                        spriteBatch.Draw(launchAttackButtonTexture, launchAttackButtonRectangle, Color.White);
                    }



                    break;
                    // player 2's play 
                    
                case GameState.Player2Turn:

                    drawBuyNow();
                    drawPlayInstructions();

                    break;

                case GameState.GameOver:

                    drawBuyNow();

                    if (winningPlayer == "CPU")
                    {
                        String losemessage = "Sorry, the computer squished all your worms.";
                        string loseDisplayString = "You lose. Press start to play again.";
                        int drawPointC = (int)(640 - (FoF36.MeasureString(losemessage).X / 2));
                        int drawPointD = (int)(640 - (FoF36.MeasureString(loseDisplayString).X / 2));

                        spriteBatch.Draw(textBackground, new Rectangle(drawPointC - 20, 290, (int)FoF36.MeasureString(losemessage).X + 40, 125), Color.White);
                        spriteBatch.DrawString(FoF36, losemessage, new Vector2(drawPointC, 300), Color.Black);
                        spriteBatch.DrawString(FoF36, loseDisplayString, new Vector2(drawPointD, 350), Color.Black);
                        // Disables board updates again from within Draw, on top of the GameOver
                        // branch in Update.
                        gameBoardManager.Enabled = false;
                    }
                    else if (winningPlayer == "Player")
                    {
                        String winmessage = "Congratulations! You squished all the worms.";
                        string winPlayAgain = "You win! Press start to play again.";

                        int drawPointE = (int)(640 - (FoF36.MeasureString(winmessage).X / 2));
                        int drawPointF = (int)(640 - (FoF36.MeasureString(winPlayAgain).X / 2));

                        spriteBatch.Draw(textBackground, new Rectangle(drawPointE - 20, 290, (int)FoF36.MeasureString(winmessage).X + 40, 125), Color.White);
                        spriteBatch.DrawString(FoF36, winmessage, new Vector2(drawPointE, 300), Color.Black);
                        spriteBatch.DrawString(FoF36, winPlayAgain, new Vector2(drawPointF, 350), Color.Black);
                        gameBoardManager.Enabled = false;
                    }
                    break;
            }

            // Ending the batch before base.Draw makes the components draw after, and on top of,
            // the background and overlays.
            spriteBatch.End();
           
            base.Draw(gameTime);


        }

        /// <summary>
        /// Shows the targeting rules in the full game and the random-targeting notice in trial
        /// mode, drawn at 0.85 scale over a fixed box at the top right.
        /// </summary>
        private void drawPlayInstructions()
        {
            string instructions = "";
            

            if (!Guide.IsTrialMode)
            {
                instructions +=
                                    "Click on an opponent's square to target\n it. " +
                                    "You have as many attacks as you have\nworms. " +
                                    "You can un-target\na square by clicking on it again. " +
                                    "\nOnce you're finished targeting, a Stomp\nbutton will appear. " +
                                    "Click the Stomp\nbutton to launch your attacks.";
            }
            else
            {
                instructions +=
                                    "Click the Stomp button to launch your\nattacks.\n\n" +
                                    "In the demo, your attacks are\nplaced at random.\n\n" +
                                    "Purchase the full version to\nbe able " +
                                    "to pick your own targets.";
            }

            spriteBatch.Draw(textBackground, new Rectangle(835, 24, 380, 210), Color.White);
            spriteBatch.DrawString(FoF20, instructions, new Vector2(840, 30), Color.Black, 0f, Vector2.Zero, .85f, SpriteEffects.None, 1f);

        }
    }
}

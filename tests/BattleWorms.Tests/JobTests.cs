/*
 * Plays each job through a whole BattleWormsGame run. A test builds a Script of per-frame actions
 * with NewGame, adds presses, cursor moves and direct state edits, and then Run blocks until the
 * game exits, after which the assertions read the game's static state. Script's constructor queues
 * three idle frames and each Press spends four (down, up, two idle), so all timing is counted in
 * frames. Tests that change Guide.IsTrialMode or Console.Out restore them in finally blocks, since
 * both are process-wide and the tests run one after another.
 */
using System;
using System.IO;
using System.Linq;
using BattleWorms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;
using static BattleWorms.Tests.Script;

namespace BattleWorms.Tests
{
	/// <summary>
	/// One test a job of shared/jobs.md, through the running game and the virtual gamepad.
	/// </summary>
	public class JobTests
	{
		[Fact]
		public void Job1_StartOpensTheTitleScreenAndPlaysTheThemeOnRepeat()
		{
			// Three idle frames on top of the constructor's three give the game time to load and
			// start the theme before Script.Update calls Exit.
			Script s = NewGame().Wait(3).Run();
			Assert.Equal(1280, s.game.GraphicsDevice.PresentationParameters.BackBufferWidth);
			Assert.Equal(720, s.game.GraphicsDevice.PresentationParameters.BackBufferHeight);
			Assert.Equal(GameState.Started, BattleWormsGame.currentGameState);
			Assert.Same(BattleWormsGame.themeSound, MediaPlayer.Queue.ActiveSong);
			Assert.Equal(MediaState.Playing, MediaPlayer.State);
			Assert.True(MediaPlayer.IsRepeating);
		}

		[Fact]
		public void Job2_StartOnThePadShowsTheMenuAndMakesThatPadTheGamesPad()
		{
			Script s = NewGame();
			// It is set to a pad other than One first, so the later check shows that Start on the
			// virtual pad reassigned it rather than leaving it as it was.
			s.game.pi = PlayerIndex.Four;
			s.Press("Start").Run();
			Assert.Equal(GameState.MenuScreen, BattleWormsGame.currentGameState);
			Assert.Equal(PlayerIndex.One, s.game.pi);
		}

		[Fact]
		public void Job3_MenuMovesWithoutWrappingStartsSetupAndQuits()
		{
			// Up on the first item and Down on the last stay put; A on Start Game begins setup.
			NewGame().Press("Start").Press("Up").Press("Down").Press("Down").Press("Up").Press("A").Run();
			Assert.Equal(GameState.SetupBoard, BattleWormsGame.currentGameState);

			// Down then A selects the second item. Wait(5) leaves frames unrun after A, so
			// Finished staying false shows the game exited on its own rather than through
			// Script.Update running out of frames.
			Script quit = NewGame().Press("Start").Press("Down").Press("A").Wait(5).Run();
			Assert.False(quit.Finished);
			Assert.Equal(GameState.MenuScreen, BattleWormsGame.currentGameState);

			// Start on the menu is expected to begin setup just as A on Start Game does.
			NewGame().Press("Start").Press("Start").Run();
			Assert.Equal(GameState.SetupBoard, BattleWormsGame.currentGameState);
		}

		[Fact]
		public void Job4_SetupDocksThePlayersWormsAndHidesTheComputersOnItsBoard()
		{
			// These edits run in the first frame, before setup, so the reset that entering setup
			// performs has to undo them.
			Script s = NewGame().Then(() =>
			{
				P1[1].position = new Vector2(900, 400);
				P1[1].RotatePiece();
				P1[1].isDocked = false;
				P1[1].isSetOnBoard = true;
			}).ToSetup().Run();
			Assert.True(BattleWormsGame.hasBeenReset);
			Assert.Equal(new Vector2(915, 35), P1[1].position);
			Assert.All(P1, piece => Assert.True(piece.isDocked && !piece.isRotated && !piece.isSetOnBoard && !piece.isSelected));
			// The computer's placement is random: check it over many resets.
			for (int round = 0; round < 30; round++)
			{
				// Round 0 checks the placement made on entering setup; each later round places the
				// worms afresh through ResetGame.
				if (round > 0)
					s.game.ResetGame();
				Assert.All(P2, piece => Assert.True(piece.isSetOnBoard && piece.IsPieceOnBoard()));
				for (int i = 0; i < P2.Length; i++)
					for (int j = i + 1; j < P2.Length; j++)
						Assert.False(P2[i].getCollisionRectangle().Intersects(P2[j].getCollisionRectangle()));
				// 17 = 2 + 3 + 3 + 4 + 5, so with no overlaps every worm tile marks a tile of its
				// own.
				Assert.Equal(17, Board2.Cast<Tile>().Count(tile => tile.isOccupied));
				Assert.Equal(new[] { 2, 3, 3, 4, 5 }, P2.Select(piece => piece.tileList.Count));
			}
			// The computer's 5-unit worm at its board's right edge has no room there to turn.
			P2[4].position = Board2[9, 0].position;
			// This first brings the worm to unrotated, so the next RotatePiece is a real turn
			// attempt at the edge.
			if (P2[4].isRotated)
				P2[4].RotatePiece();
			P2[4].RotatePiece();
			Assert.False(P2[4].isRotated);
		}

		[Fact]
		public void Job5_AWormIsPickedMovedRotatedSetAndPickedAgain()
		{
			Script s = NewGame();
			// One frame of full right stick followed by a centred stick is expected to move the
			// cursor one step of 15 px, from 835 to 850. Right and Down each move the picked worm
			// 38 px, so 845 becomes 883 and 255 becomes 293.
			s.ToSetup().Cursor(835, 60).Then(() => StartupHook.Stick(1, 0)).Then(() => StartupHook.Stick(0, 0)).Wait(1)
				.Then(() => Assert.Equal(new Vector2(850, 60), s.CursorManager.cursorPosition))
				.Press("A").Then(() => Assert.True(P1[0].isSelected && !P1[0].isDocked && P1[0].position == new Vector2(845, 255)))
				.Press("Right").Press("Down").Then(() => Assert.Equal(new Vector2(883, 293), P1[0].position))
				.Press("B").Then(() => Assert.True(P1[0].isRotated))
				.Press("A").Then(() => Assert.True(P1[0].isSetOnBoard && !P1[0].isSelected))
				.Cursor(900, 300).Press("A").Then(() => Assert.True(P1[0].isSelected))
				.Run();
		}

		[Fact]
		public void Job6_StartButtonBeginsPlayOnceEveryWormIsSet()
		{
			// The first A is refused because one worm is unset. The second A, at x 690, is off the
			// button and is refused even with all worms set. Only the third A, at 750, 220, begins
			// play.
			NewGame().ToSetup().SetWorms().Then(() => P1[4].isSetOnBoard = false).Cursor(750, 220).Press("A")
				.Then(() => Assert.Equal(GameState.SetupBoard, BattleWormsGame.currentGameState))
				.Then(() => P1[4].isSetOnBoard = true).Cursor(690, 220).Press("A")
				.Then(() => Assert.Equal(GameState.SetupBoard, BattleWormsGame.currentGameState))
				.Cursor(750, 220).Press("A").Run();
			Assert.Equal(GameState.Player1Turn, BattleWormsGame.currentGameState);
			Assert.Equal(17, Board1.Cast<Tile>().Count(tile => tile.isOccupied));
			Assert.Equal(new[] { 2, 3, 3, 4, 5 }, P1.Select(piece => piece.tileList.Count));
			Assert.Equal(new[] { 2, 3, 3, 4, 5 }, P2.Select(piece => piece.tileList.Count));
			// SetWorms put this worm at x 845 + 76 × 4 = 1149, and every one of its tiles must be
			// in column 8.
			Assert.All(P1[4].tileList, tile => Assert.Equal(8, tile.gridCoordinate.X));
		}

		[Fact]
		public void Job7_TrialShotsFallOnDistinctTilesAndStompSquishesToTheWinScreen()
		{
			Script s = NewGame();
			// Only the five tiles of the computer's last worm are left: the player has five shots.
			s.ToPlay(() => HitAllBut(Board2, P2[4].tileList))
				.Then(() =>
				{
					// With five unhit tiles left, the test expects trial mode to have fired and
					// targeted all five without any press.
					Assert.Equal(5, s.game.P1ShotFired);
					Assert.All(P2[4].tileList, tile => Assert.True(tile.isTargeted));
				})
				.Cursor(750, 120).Press("A").Wait(12).Run();
			Assert.Equal(GameState.GameOver, BattleWormsGame.currentGameState);
			Assert.Equal("Player", BattleWormsGame.winningPlayer);
			Assert.All(P2, piece => Assert.True(piece.isDestroyed));
		}

		[Fact]
		public void Job8_FullVersionTargetsByHandThenStomps()
		{
			// IsTrialMode is static and shared by every test, so the finally block restores its
			// default of true.
			Guide.IsTrialMode = false;
			try
			{
				Script s = NewGame();
				// first and second are only filled in when the beforeStart frame runs, so the
				// cursor moves take a Func and read them in their own later frame.
				Tile first = null, second = null;
				s.ToPlay(() =>
				{
					// Two living worms on each side: two shots each.
					HitAllBut(Board1, new[] { Board1[0, 0], Board1[0, 1], Board1[2, 0], Board1[2, 1], Board1[2, 2] });
					HitAllBut(Board2, P2[0].tileList.Concat(P2[1].tileList));
					first = P2[0].tileList[0];
					second = P2[1].tileList[0];
				})
					.Cursor(() => Centre(first)).Press("A")
					.Then(() => Assert.True(first.isTargeted && s.game.P1ShotFired == 1))
					.Cursor(() => Centre(second)).Press("A")
					.Then(() => Assert.Equal(2, s.game.P1ShotFired))
					.Cursor(750, 120).Press("A").Wait(8).Run();
				Assert.True(first.isHit && second.isHit);
				Assert.False(first.isTargeted || second.isTargeted);
			}
			finally
			{
				Guide.IsTrialMode = true;
			}
		}

		[Fact]
		public void Job9_ComputerHitsThePlayersLastWormToTheLoseScreen()
		{
			// All three tiles of P1[1] in column 2 are hit, so its dead image is expected before
			// any turn is taken.
			Script s = NewGame();
			// Only the two tiles of the player's first worm are left unhit.
			s.ToPlay(() => HitAllBut(Board1, new[] { Board1[0, 0], Board1[0, 1] }))
				.Then(() => Assert.Same(s.game.Content.Load<Texture2D>("Images\\3-unitDead"), P1[1].pieceImage))
				.Cursor(750, 120).Press("A").Wait(12).Run();
			Assert.Equal(GameState.GameOver, BattleWormsGame.currentGameState);
			Assert.Equal("CPU", BattleWormsGame.winningPlayer);
			Assert.True(Board1[0, 0].isHit && Board1[0, 1].isHit);
		}

		[Fact]
		public void Job10_GameOverStartShowsTheMenuAndStartGameSetsUpAfresh()
		{
			Script s = NewGame();
			// These statics are set after MakeGame has reset them, so the game starts directly on
			// the GameOver screen.
			BattleWormsGame.currentGameState = GameState.GameOver;
			BattleWormsGame.hasBeenReset = true;
			BattleWormsGame.winningPlayer = "CPU";
			s.Then(() =>
			{
				P1[0].position = new Vector2(845, 255);
				P1[0].isDocked = false;
				Board1[0, 0].isHit = true;
			}).Press("Start")
				.Then(() => Assert.True(s.game.Components.OfType<MenuManager>().Single().Visible))
				.Press("A").Run();
			Assert.Equal(GameState.SetupBoard, BattleWormsGame.currentGameState);
			Assert.True(P1[0].isDocked);
			Assert.Equal(new Vector2(845, 35), P1[0].position);
			Assert.False(Board1[0, 0].isHit);
		}

		[Fact]
		public void Job11_BackInTrialModeAsksForSignInWithNoGamerSignedIn()
		{
			// Guide writes each call to standard output, so capturing Console.Out shows which call
			// Back triggered. The finally block restores the writer even if the run throws.
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				NewGame().ToSetup().Press("Back").Run();
			}
			finally
			{
				Console.SetOut(console);
			}
			// SignedInGamers has no gamer on any pad, so Back in trial mode is expected to ask for
			// sign-in and never to reach the marketplace.
			Assert.Contains("Guide.ShowSignIn", output.ToString());
			Assert.DoesNotContain("Guide.ShowMarketplace", output.ToString());
		}
	}
}

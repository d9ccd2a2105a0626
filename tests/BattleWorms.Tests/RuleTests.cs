/*
 * Checks the single rules one at a time. Some tests use a short scripted run of the game, while
 * others call GameBoardManager directly on hand-built Tiles with no game at all. The scripted
 * tests drive the virtual pad frame by frame with StartupHook.SetButton, which lets them hold a
 * button for an exact span of frames or keep Draw from running. They edit the boards between
 * frames with HitAllBut.
 */
using System.Collections.Generic;
using System.Linq;
using BattleWorms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;
using static BattleWorms.Tests.Script;

namespace BattleWorms.Tests
{
	/// <summary>
	/// The rules that the jobs rest on, each on its own path.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void HeldButtonActsOnlyOnTheFrameItGoesDown()
		{
			int presses = 0;
			Script s = NewGame();
			for (int frame = 0; frame < 16; frame++)
			{
				// down is declared inside the loop, so each closure keeps its own value. A is held
				// for frames 0 to 9, released for 10 and 11, and held again from 12. That gives
				// two down edges, so two presses are expected however long each hold lasts.
				bool down = frame < 10 || frame >= 12;
				s.Then(() =>
				{
					// Each frame reads the button before setting it, so it sees the button as the
					// earlier frames left it.
					if (InputHelper.GamePads[PlayerIndex.One].APressed)
						presses++;
					StartupHook.SetButton("A", down);
				});
			}
			s.Run();
			Assert.Equal(2, presses);
		}

		[Fact]
		public void AttacksAreOnePerLivingWormCappedByTheUnhitTiles()
		{
			Script s = NewGame();
			s.Then(() =>
			{
				P1[0].isDestroyed = true;
				HitAllBut(Board2, new[] { Board2[0, 0], Board2[5, 5], Board2[9, 9] });
				P2[0].isDestroyed = P2[1].isDestroyed = true;
			}).Then(() =>
			{
				// Player 1 has 4 living worms but only 3 unhit tiles on Board2, which gives 3
				// attacks. The computer has 3 living worms against 100 unhit tiles, which also
				// gives 3.
				Assert.Equal(3, s.game.P1NumOfAttacks);
				Assert.Equal(3, s.game.P2NumOfAttacks);
				HitAllBut(Board2, Board2.Cast<Tile>());
				HitAllBut(Board1, new[] { Board1[4, 4] });
			}).Then(() =>
			{
				// Board2 is now entirely unhit, so player 1 gets one attack per living worm, which
				// is 4. Board1 has a single unhit tile, which caps the computer at 1.
				Assert.Equal(4, s.game.P1NumOfAttacks);
				Assert.Equal(1, s.game.P2NumOfAttacks);
			}).Run();
		}

		[Fact]
		public void NextTrialShotsWaitForTheNewHitsAndNumberTheLivingWorms()
		{
			Script s = NewGame();
			// The player's two living worms against the computer's 5-unit worm; the computer's one
			// attack can only squish the player's first worm, at Board1[0, 1].
			s.ToPlay(() =>
			{
				// P1[0] keeps one unhit tile and P1[1] keeps all three, so the player starts with
				// two living worms.
				HitAllBut(Board1, new[] { Board1[0, 1], Board1[2, 0], Board1[2, 1], Board1[2, 2] });
				HitAllBut(Board2, P2[4].tileList);
			}).Cursor(750, 120);
			// No Draw from the stomp through the next turn's first Update, as on a slow machine.
			for (int frame = 0; frame < 6; frame++)
			{
				// A goes down only in the first of these frames. SuppressDraw in every frame holds
				// off Draw across the stomp and the start of the next turn.
				bool down = frame == 0;
				s.Then(() => { StartupHook.SetButton("A", down); s.game.SuppressDraw(); });
			}
			s.Wait(12).Run();
			// With P1[0] squished, one living worm is left, so the next trial turn is expected to
			// target exactly one tile.
			Assert.Equal(GameState.Player1Turn, BattleWormsGame.currentGameState);
			Assert.True(P1[0].isDestroyed && !P1[1].isDestroyed);
			Assert.Equal(1, Board2.Cast<Tile>().Count(tile => tile.isTargeted));
		}

		/// <summary>
		/// Builds a 50 × 50 tile at pixel (x × 50, y × 50) with grid coordinate (x, y). The null
		/// arguments give it nothing to draw.
		/// </summary>
		static Tile NewTile(int x, int y)
		{
			return new Tile(null, null, null, null, new Vector2(x * 50, y * 50), new Point(50, 50), Point.Zero, Point.Zero, new Point(x, y));
		}

		[Fact]
		public void WormIsSquishedOnlyOnceEveryHitHasBeenShown()
		{
			// The manager is built with a null game, because the damage and game-over checks need
			// only the pieces passed in.
			GameBoardManager manager = new GameBoardManager(null);
			GamePiece worm = new GamePiece("worm", null, Vector2.Zero, new Vector2(50, 100), Rectangle.Empty);
			worm.tileList = new List<Tile> { NewTile(0, 0), NewTile(0, 1) };
			worm.tileList.ForEach(tile => tile.isHit = true);
			// Both tiles are hit, but one hit is still flagged as changed, so the worm must stay
			// alive.
			worm.tileList[1].hitChanged = true;
			manager.checkPieceDamage(new[] { worm });
			Assert.False(worm.isDestroyed);
			Assert.False(manager.checkGameOver(new[] { worm }));

			worm.tileList[1].hitChanged = false;
			manager.checkPieceDamage(new[] { worm });
			Assert.True(worm.isDestroyed);
			Assert.True(manager.checkGameOver(new[] { worm }));
		}

		[Fact]
		public void PointOnATileBorderFindsNoTile()
		{
			GameBoard board = new GameBoard(Point.Zero, true, 1f, GameBoard.PlayerIndicator.player1, 50);
			board.tileArray = new Tile[10, 10];
			for (int x = 0; x < 10; x++)
				for (int y = 0; y < 10; y++)
					board.tileArray[x, y] = NewTile(x, y);
			GameBoardManager manager = new GameBoardManager(null);
			// Tile [1, 2] spans x 50 to 100 and y 100 to 150, so (75, 125) lies inside it. A point
			// at x 100 or y 100 lies on a border, and the lookup then returns a tile whose
			// isInitialized is false.
			Assert.Same(board.tileArray[1, 2], manager.getTileAtCurrentPosition(board, new Vector2(75, 125)));
			Assert.False(manager.getTileAtCurrentPosition(board, new Vector2(100, 125)).isInitialized);
			Assert.False(manager.getTileAtCurrentPosition(board, new Vector2(75, 100)).isInitialized);
		}

		[Fact]
		public void ComputerScoresTilesByTheirHitNeighboursOnLivingWorms()
		{
			Script s = NewGame();
			s.Then(() =>
			{
				BattleWormsGame game = s.game;
				// Corner tiles have 2 neighbours, edge tiles have 3 and inner tiles have 4.
				Assert.Equal(new[] { 2, 3, 4, 3, 2 }, new[] { Board1[0, 0], Board1[0, 5], Board1[5, 5], Board1[9, 4], Board1[9, 9] }.Select(tile => game.getAdjacentTiles(tile).Count));

				// Player 1's first worm on column 0, hit at its top tile.
				P1[0].position = new Vector2(845, 255);
				Board1[0, 0].isHit = Board1[0, 0].isOccupied = Board1[0, 1].isOccupied = true;
				game.scoreTiles(new List<Tile> { Board1[1, 0], Board1[5, 5] });
				// Board1[1, 0] touches the hit [0, 0] on a living worm, so its score is at least
				// 1. [5, 5] touches no hit and stays below 1.
				Assert.True(Board1[1, 0].hitScore >= 1 && Board1[1, 0].hitScore < 2);
				Assert.True(Board1[5, 5].hitScore >= 0 && Board1[5, 5].hitScore < 1);

				game.P2NumOfAttacks = 1;
				// One attack adds one hit to the preset one, making 2 in all, and it must land on
				// one of the two tiles next to that hit.
				game.CPUAttack();
				BattleWormsGame.currentGameState = GameState.Started;
				Assert.Equal(2, Board1.Cast<Tile>().Count(tile => tile.isHit));
				Assert.True(Board1[1, 0].isHit || Board1[0, 1].isHit);

				P1[0].isDestroyed = true;
				Board1[1, 0].isHit = Board1[0, 1].isHit = false;
				game.scoreTiles(new List<Tile> { Board1[1, 0] });
				// Once the worm is destroyed, its hit no longer raises a neighbour's score.
				Assert.True(Board1[1, 0].hitScore < 1);
			}).Run();
		}

		[Fact]
		public void TargetingIsRefusedOnHitTilesAndWithoutShotsAndRefundedOnUntargeting()
		{
			Guide.IsTrialMode = false;
			try
			{
				// The hit [3, 3] is refused first. The cursor then stays on Board2[4, 4] for three
				// presses of A: target, untarget (which must refund the shot back to 0), and
				// target again. [5, 5] then spends the second shot, and [6, 6] finds no shot left.
				Script s = NewGame();
				// Two living worms for player 1: two shots.
				s.ToPlay(() => HitAllBut(Board1, new[] { Board1[0, 0], Board1[0, 1], Board1[2, 0], Board1[2, 1], Board1[2, 2] }))
					.Then(() => Board2[3, 3].isHit = true)
					.Cursor(() => Centre(Board2[3, 3])).Press("A")
					.Then(() => Assert.False(Board2[3, 3].isTargeted))
					.Cursor(() => Centre(Board2[4, 4])).Press("A").Press("A")
					.Then(() => Assert.True(!Board2[4, 4].isTargeted && s.game.P1ShotFired == 0))
					.Press("A").Cursor(() => Centre(Board2[5, 5])).Press("A")
					.Cursor(() => Centre(Board2[6, 6])).Press("A")
					.Run();
				Assert.True(Board2[4, 4].isTargeted && Board2[5, 5].isTargeted);
				Assert.False(Board2[6, 6].isTargeted);
				Assert.Equal(2, s.game.P1ShotFired);
			}
			finally
			{
				Guide.IsTrialMode = true;
			}
		}

		[Fact]
		public void WormMovesOffTheBoardRotationsWithoutRoomAndOverlapsAreRefused()
		{
			// P1[0] lands at the board's top-left, 845, 255, where Left and Up must be refused.
			// P1[1] lands on the same spot, so setting it is refused for the overlap. Eight Right
			// steps of 38 px carry it from 845 toward column 8, where turning is expected to find
			// no room.
			NewGame().ToSetup().Cursor(860, 60).Press("A").Press("Left").Press("Up")
				.Then(() => Assert.Equal(new Vector2(845, 255), P1[0].position))
				.Press("A").Cursor(930, 60).Press("A")
				.Then(() => Assert.Equal(new Vector2(845, 255), P1[1].position))
				.Press("A")
				.Then(() => Assert.True(P1[1].isSelected && !P1[1].isSetOnBoard))
				.Press("Right").Press("Right").Press("Right").Press("Right").Press("Right").Press("Right").Press("Right").Press("Right").Press("B")
				.Then(() => Assert.False(P1[1].isRotated))
				.Run();
		}
	}
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using BattleWorms;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BattleWorms.Tests
{
	/// <summary>
	/// Runs a real BattleWormsGame under Game.Run, one scripted action per frame, pressing buttons
	/// through the virtual gamepad stand-in; exits the game when the script ends.
	/// </summary>
	public class Script : GameComponent
	{
		static bool attached;
		/// <summary>
		/// Games are never disposed, and kept from the finalizers, which would call SDL from their own thread.
		/// </summary>
		static readonly List<Game> games = new List<Game>();
		static readonly BlockingCollection<Action> gameThreadWork = new BlockingCollection<Action>();
		readonly List<Action> frames = new List<Action>();
		int frame;
		public BattleWormsGame game;
		public bool Finished { get { return frame >= frames.Count; } }

		Script(BattleWormsGame game) : base(game)
		{
			this.game = game;
			game.Components.Add(this);
			Wait(3);
		}

		static Script()
		{
			new Thread(() => { foreach (Action action in gameThreadWork.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
		}

		/// <summary>
		/// SDL's windows want one thread: every game is made and run on this one.
		/// </summary>
		static void OnGameThread(Action action)
		{
			ExceptionDispatchInfo error = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				gameThreadWork.Add(() =>
				{
					try { action(); }
					catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
					done.Set();
				});
				done.Wait();
			}
			error?.Throw();
		}

		public static Script NewGame()
		{
			Script script = null;
			OnGameThread(() => script = MakeGame());
			return script;
		}

		static Script MakeGame()
		{
			BattleWormsGame.currentGameState = GameState.Started;
			BattleWormsGame.hasBeenReset = false;
			BattleWormsGame.winningPlayer = "";
			BattleWormsGame.cursorOn = false;
			BattleWormsGame game = new BattleWormsGame();
			games.Add(game);
			// One Update per Tick, so SDL's events are pumped between every two frames.
			game.IsFixedTimeStep = false;
			if (!attached)
			{
				StartupHook.Attach();
				attached = true;
			}
			return new Script(game);
		}

		public Script Then(Action action) { frames.Add(action); return this; }
		public Script Wait(int count) { for (int i = 0; i < count; i++) Then(() => { }); return this; }
		public Script Press(string button)
		{
			return Then(() => StartupHook.SetButton(button, true)).Then(() => StartupHook.SetButton(button, false)).Wait(2);
		}
		public CursorManager CursorManager { get { return game.Components.OfType<CursorManager>().Single(); } }
		public Script Cursor(float x, float y) { return Cursor(() => new Vector2(x, y)); }
		public Script Cursor(Func<Vector2> at) { return Then(() => CursorManager.cursorPosition = at()); }
		public Script ToSetup() { return Press("Start").Press("A").Wait(2); }

		/// <summary>
		/// Sets player 1's worms in columns 0, 2, 4, 6 and 8 of the top row of the player's board.
		/// </summary>
		public Script SetWorms()
		{
			return Then(() =>
			{
				for (int i = 0; i < P1.Length; i++)
				{
					P1[i].position = new Vector2(845 + 76 * i, 255);
					P1[i].isDocked = false;
					P1[i].isSetOnBoard = true;
				}
			});
		}

		/// <summary>
		/// From the title to the player's first turn: setup, worms set, then A on the Start button.
		/// </summary>
		public Script ToPlay(Action beforeStart)
		{
			return ToSetup().SetWorms().Then(beforeStart).Cursor(750, 220).Press("A").Wait(2);
		}

		public Script Run()
		{
			try
			{
				OnGameThread(game.Run);
			}
			finally
			{
				foreach (string button in new[] { "A", "B", "Back", "Start", "Up", "Down", "Left", "Right" })
					StartupHook.SetButton(button, false);
				StartupHook.Stick(0, 0);
			}
			return this;
		}

		public static Vector2 Centre(Tile tile) { return tile.position + new Vector2(20, 20); }

		public static void HitAllBut(Tile[,] board, IEnumerable<Tile> keep)
		{
			foreach (Tile tile in board)
				tile.isHit = !keep.Contains(tile);
		}

		public override void Update(GameTime gameTime)
		{
			if (frame < frames.Count)
				frames[frame++]();
			else
				Game.Exit();
		}

		public static Tile[,] Board1 { get { return BattleWormsGame.gameBoardManager.gameBoardPlayer1.tileArray; } }
		public static Tile[,] Board2 { get { return BattleWormsGame.gameBoardManager.gameBoardPlayer2.tileArray; } }
		public static GamePiece[] P1 { get { return BattleWormsGame.gamePieceManager.P1gamePieceArray; } }
		public static GamePiece[] P2 { get { return BattleWormsGame.gamePieceManager.P2gamePieceArray; } }
	}
}

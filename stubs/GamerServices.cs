// Stand-in for the Xbox LIVE gamer services (sign-in and billing), which are not rebuilt here.
// The game is unpaid: Guide.IsTrialMode answers true, and only a test's own call may set it false.
// No gamer is ever signed in, and the Guide shows no UI: each call writes one line to standard output.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
	public class GamerServicesComponent : GameComponent
	{
		public GamerServicesComponent(Game game) : base(game) { }
	}

	public static class Guide
	{
		public static bool IsTrialMode { get; set; } = true;
		public static void ShowMarketplace(PlayerIndex player)
		{
			Console.WriteLine("Guide.ShowMarketplace asked for " + player);
		}
		public static void ShowSignIn(int paneCount, bool onlineOnly)
		{
			Console.WriteLine("Guide.ShowSignIn asked for " + paneCount + " pane(s), online only: " + onlineOnly);
		}
	}

	public abstract class Gamer
	{
		public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
	}

	public class SignedInGamerCollection
	{
		/// <summary>
		/// No gamer is signed in on any pad.
		/// </summary>
		public SignedInGamer this[PlayerIndex player] { get { return null; } }
	}

	public class SignedInGamer : Gamer
	{
		public GamerPrivileges Privileges { get; } = new GamerPrivileges();
	}

	public class GamerPrivileges
	{
		public bool AllowPurchaseContent { get { return false; } }
	}
}

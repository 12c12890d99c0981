// Part of the stand-in for the game's server (see GameServer.cs): what the server keeps, for the run
// only, about a user, about the game two friends share and about a mail it would send.
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace ServerStandIn
{
	internal class UserRecord
	{
		public string Uuid;
		public string Nick;
		public string Email;
		public string Password;
		public string Fbid;
		public string Language;

		/// <summary>
		/// The player info the user's client last sent (null until then).
		/// </summary>
		public SFSObject PlayerInfo;

		/// <summary>
		/// Other option values the client synchronized (push settings, random-match consent), by key.
		/// </summary>
		public SFSObject Options = new SFSObject();

		public readonly List<string> Friends = new List<string>();

		/// <summary>
		/// Facebook ids this user invited that belong to no user of the run (yet).
		/// </summary>
		public readonly List<string> InvitedFbids = new List<string>();

		/// <summary>
		/// Nicks of friends who removed this user while they were offline, told at the next lobby.
		/// </summary>
		public readonly List<string> RemovedBy = new List<string>();

		public bool AllowsRandom
		{
			get { return !Options.ContainsKey(Keys.ALLOW_RANDOM) || Options.GetBool(Keys.ALLOW_RANDOM); }
		}
	}

	internal class GameRecord
	{
		/// <summary>
		/// The game state the players' clients last sent (null until the first move).
		/// </summary>
		public SFSObject GameState;

		/// <summary>
		/// The uuid of the player who started the game and has not moved yet, or null.
		/// </summary>
		public string StartedBy;
	}

	/// <summary>
	/// A mail the server would send: a password reset's new password, to the address it names
	/// (null when the account has none and the client named none).
	/// </summary>
	public class Mail
	{
		public string To;
		public string Password;
	}
}

// Part of the stand-in for the game's server (see GameServer.cs): the extension commands the game
// sends after login, each answered under the reply command the client listens for:
// - synch_options: applies nick, email, password, Facebook id, language and other options; "d"
//   holds 0 for each value taken, 1 for a nick, email or Facebook id another user has;
// - reset_password, poke: answer with what was sent (poke: "s" 0 for a friend, 1 otherwise);
// - load_lobby: the user's player info, friends (with their player info and the shared game), the
//   Facebook ids they invited, and the nicks of friends who removed them meanwhile; Facebook ids
//   sent along that belong to users of the run make them friends;
// - invite: by nick, email or Facebook id finds a user of the run ("s" 0 new friend with "d", 1
//   already a friend, 2 not found, as Lobby.OnInviteError reads them), random picks a user who is
//   not a friend yet, preview lists such users without befriending them; the invited user, if
//   logged in, is told (status 7);
// - del_friend: ends the friendship and the shared game; the other user is told (status 1) now or at
//   their next lobby;
// - game_handler: start ("m" 1 unless the friend started and has not moved yet), move (keeps the
//   game state and player info sent; the friend is told), player info (kept; "m" 2 and the server
//   time), balance (the table held for the asked version, see GameServer.GameplayBalances; a version
//   not held goes unanswered), server time (this machine's clock).
// Commands this server does not know go unanswered.
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace ServerStandIn
{
	internal static class ExtensionHandler
	{
		private const byte INVITE_OK = 0;
		private const byte INVITE_ALREADY_FRIENDS = 1;
		private const byte INVITE_NOT_FOUND = 2;
		private const byte INVITE_RECEIVED = 7;
		private const byte DELETE_OK = 0;
		private const byte DELETED_BY_FRIEND = 1;
		private const byte DELETE_NOT_A_FRIEND = 3;
		private const byte OPTION_TAKEN = 0;
		private const byte OPTION_REFUSED = 1;
		private const byte PLAYER_INFO_KEPT = 2;

		public static void Handle(Session session, string command, SFSObject p)
		{
			UserRecord user = session.User;
			switch (command)
			{
				case Keys.CMD_OPTIONS:
					SynchronizeOptions(session, user, p);
					break;
				case Keys.CMD_RESET_PASSWORD:
					session.Reply(Keys.CMD_RESET_PASSWORD, p);
					break;
				case Keys.CMD_LOBBY:
					LoadLobby(session, user, p);
					break;
				case Keys.CMD_INVITE:
					Invite(session, user, p);
					break;
				case Keys.CMD_DELETE_FRIEND:
					DeleteFriend(session, user, p);
					break;
				case Keys.CMD_POKE:
					Poke(session, user, p);
					break;
				case Keys.CMD_GAME:
					Game(session, user, p);
					break;
			}
		}

		#region Options
		private static void SynchronizeOptions(Session session, UserRecord user, SFSObject p)
		{
			SFSObject result = new SFSObject();
			foreach (KeyValuePair<string, object> entry in p.Entries)
			{
				string value = entry.Value as string;
				byte status = OPTION_TAKEN;
				switch (entry.Key)
				{
					case Keys.ACTION:
						continue;
					case Keys.NICK:
						if (string.IsNullOrEmpty(value) || IsOtherUser(GameServer.FindByNick(value), user))
							status = OPTION_REFUSED;
						else
							user.Nick = value;
						break;
					case Keys.EMAIL:
						if (string.IsNullOrEmpty(value) || IsOtherUser(GameServer.FindByEmail(value), user))
							status = OPTION_REFUSED;
						else
							user.Email = value;
						break;
					case Keys.PASSWORD:
						user.Password = value ?? string.Empty;
						break;
					case Keys.FBID:
						if (IsOtherUser(GameServer.FindByFbid(value), user))
							status = OPTION_REFUSED;
						else
							user.Fbid = string.IsNullOrEmpty(value) ? null : value;
						break;
					case Keys.LANGUAGE:
						user.Language = value;
						break;
					default:
						user.Options.PutValue(entry.Key, entry.Value);
						break;
				}
				result.PutByte(entry.Key, status);
			}

			SFSObject reply = new SFSObject();
			reply.PutByte(Keys.ACTION, p.GetByte(Keys.ACTION));
			reply.PutSFSObject(Keys.DATA, result);
			session.Reply(Keys.CMD_OPTIONS, reply);
		}

		private static bool IsOtherUser(UserRecord found, UserRecord user)
		{
			return found != null && found != user;
		}
		#endregion

		#region Friends
		/// <summary>
		/// A user as one of the viewer's friends: uuid, nick, Facebook id, player info (under the
		/// given key) and the game the two share.
		/// </summary>
		private static SFSObject FriendData(UserRecord viewer, UserRecord friend, string playerInfoKey)
		{
			SFSObject data = new SFSObject();
			data.PutUtfString(Keys.UUID, friend.Uuid);
			data.PutUtfString(Keys.NICK, friend.Nick);
			if (friend.Fbid != null)
			{
				data.PutUtfString(Keys.FBID, friend.Fbid);
			}
			if (friend.PlayerInfo != null)
			{
				data.PutSFSObject(playerInfoKey, friend.PlayerInfo);
			}
			GameRecord game = GameServer.FindGame(viewer, friend);
			if (game != null && game.GameState != null)
			{
				data.PutSFSObject(Keys.GAME_STATE, game.GameState);
			}
			return data;
		}

		private static void LoadLobby(Session session, UserRecord user, SFSObject p)
		{
			// The client sends its Facebook friends' ids: those who play become friends.
			if (p.ContainsKey(Keys.FBID))
			{
				SFSArray list = p.GetSFSArray(Keys.FBID);
				string[] fbids = list != null && list.Size() > 0 ? list.GetUtfStringArray(0) : null;
				foreach (string fbid in fbids ?? new string[0])
				{
					UserRecord other = GameServer.FindByFbid(fbid);
					if (other != null && GameServer.MakeFriends(user, other))
					{
						TellInvited(other, user, Keys.INVITE_FACEBOOK);
					}
				}
			}

			SFSObject reply = new SFSObject();
			reply.PutLong(Keys.SERVER_TIME, GameServer.Now());
			if (user.PlayerInfo != null)
			{
				reply.PutSFSObject(Keys.PLAYER_INFO, user.PlayerInfo);
			}

			SFSArray friends = new SFSArray();
			foreach (string uuid in user.Friends)
			{
				UserRecord friend = GameServer.FindByUuid(uuid);
				if (friend != null)
				{
					friends.AddSFSObject(FriendData(user, friend, Keys.FRIEND_INFO));
				}
			}
			reply.PutSFSArray(Keys.FRIEND_LIST, friends);

			SFSArray invited = new SFSArray();
			invited.AddUtfStringArray(user.InvitedFbids.ToArray());
			reply.PutSFSArray(Keys.INVITED_FBIDS, invited);

			SFSArray removedBy = new SFSArray();
			foreach (string nick in user.RemovedBy)
			{
				removedBy.AddUtfString(nick);
			}
			user.RemovedBy.Clear();
			reply.PutSFSArray(Keys.DELETED_FRIENDS, removedBy);

			session.Reply(Keys.CMD_LOBBY, reply);
		}

		private static void Invite(Session session, UserRecord user, SFSObject p)
		{
			byte action = p.GetByte(Keys.ACTION);
			SFSObject reply = new SFSObject();
			reply.PutByte(Keys.ACTION, action);
			UserRecord other = null;

			switch (action)
			{
				case Keys.INVITE_NICK:
					other = GameServer.FindByNick(p.GetUtfString(Keys.NICK));
					break;
				case Keys.INVITE_EMAIL:
					other = GameServer.FindByEmail(p.GetUtfString(Keys.EMAIL));
					break;
				case Keys.INVITE_FACEBOOK:
				{
					string fbid = p.GetUtfString(Keys.FBID);
					other = GameServer.FindByFbid(fbid);
					if (other == null)
					{
						// Not playing yet: the invitation is remembered for the lobby.
						if (!string.IsNullOrEmpty(fbid) && !user.InvitedFbids.Contains(fbid))
						{
							user.InvitedFbids.Add(fbid);
						}
						reply.PutByte(Keys.FRIEND_INVITE_STATUS, INVITE_OK);
						reply.PutByte(Keys.FACEBOOK_INVITATION_STATUS, 0);
						session.Reply(Keys.CMD_INVITE, reply);
						return;
					}
					break;
				}
				case Keys.INVITE_RANDOM:
				{
					List<UserRecord> candidates = RandomCandidates(user);
					other = candidates.Count > 0 ? candidates[GameServer.Random.Next(candidates.Count)] : null;
					break;
				}
				case Keys.INVITE_PREVIEW_RANDOM:
					PreviewRandom(session, user, p, reply);
					return;
				case Keys.INVITE_TWITTER:
				case Keys.INVITE_SMS:
					// The client posts the invitation itself; there is no one to find.
					reply.PutByte(Keys.FRIEND_INVITE_STATUS, INVITE_OK);
					session.Reply(Keys.CMD_INVITE, reply);
					return;
			}

			byte status;
			if (other == null || other == user)
			{
				status = INVITE_NOT_FOUND;
			}
			else if (!GameServer.MakeFriends(user, other))
			{
				status = INVITE_ALREADY_FRIENDS;
			}
			else
			{
				status = INVITE_OK;
				reply.PutSFSObject(Keys.DATA, FriendData(user, other, Keys.PLAYER_INFO));
				TellInvited(other, user, action);
			}
			reply.PutByte(Keys.FRIEND_INVITE_STATUS, status);
			if (action == Keys.INVITE_FACEBOOK)
			{
				reply.PutByte(Keys.FACEBOOK_INVITATION_STATUS, status == INVITE_OK ? (byte)0 : (byte)1);
			}
			session.Reply(Keys.CMD_INVITE, reply);
		}

		/// <summary>
		/// Tells a user, if logged in, that the inviter made them friends.
		/// </summary>
		private static void TellInvited(UserRecord invited, UserRecord inviter, byte action)
		{
			SFSObject push = new SFSObject();
			push.PutByte(Keys.ACTION, action);
			push.PutByte(Keys.FRIEND_INVITE_STATUS, INVITE_RECEIVED);
			push.PutSFSObject(Keys.DATA, FriendData(invited, inviter, Keys.PLAYER_INFO));
			Session.Push(invited, Keys.CMD_INVITE, push);
		}

		/// <summary>
		/// Users of the run who are not the user, not yet friends, and allow random matches.
		/// </summary>
		private static List<UserRecord> RandomCandidates(UserRecord user)
		{
			return GameServer.Users.FindAll(u => u != user && !GameServer.AreFriends(user, u) && u.AllowsRandom);
		}

		private static void PreviewRandom(Session session, UserRecord user, SFSObject p, SFSObject reply)
		{
			int count = p.GetInt(Keys.PREVIEW_COUNT);
			List<UserRecord> candidates = RandomCandidates(user);
			SFSArray found = new SFSArray();
			while (found.Size() < count && candidates.Count > 0)
			{
				int index = GameServer.Random.Next(candidates.Count);
				SFSObject item = new SFSObject();
				item.PutSFSObject(Keys.DATA, FriendData(user, candidates[index], Keys.PLAYER_INFO));
				found.AddSFSObject(item);
				candidates.RemoveAt(index);
			}
			reply.PutInt(Keys.PREVIEW_COUNT, count);
			reply.PutByte(Keys.PREVIEW_STATUS, found.Size() > 0 ? Keys.PREVIEW_FOUND : Keys.PREVIEW_NOT_FOUND);
			if (found.Size() > 0)
			{
				reply.PutSFSArray(Keys.PREVIEW_FRIENDS, found);
			}
			session.Reply(Keys.CMD_INVITE, reply);
		}

		private static void DeleteFriend(Session session, UserRecord user, SFSObject p)
		{
			UserRecord other = GameServer.FindByUuid(p.GetUtfString(Keys.UUID));
			SFSObject reply = SFSObject.CopyOf(p);
			reply.PutUtfString(Keys.NICK, other != null ? other.Nick : string.Empty);

			if (other == null || !GameServer.AreFriends(user, other))
			{
				reply.PutByte(Keys.STATUS, DELETE_NOT_A_FRIEND);
				session.Reply(Keys.CMD_DELETE_FRIEND, reply);
				return;
			}

			GameServer.Unfriend(user, other);
			reply.PutByte(Keys.STATUS, DELETE_OK);
			session.Reply(Keys.CMD_DELETE_FRIEND, reply);

			SFSObject push = new SFSObject();
			push.PutByte(Keys.ACTION, p.GetByte(Keys.ACTION));
			push.PutByte(Keys.STATUS, DELETED_BY_FRIEND);
			push.PutUtfString(Keys.UUID, user.Uuid);
			push.PutUtfString(Keys.NICK, user.Nick);
			if (!Session.Push(other, Keys.CMD_DELETE_FRIEND, push))
			{
				other.RemovedBy.Add(user.Nick);
			}
		}

		private static void Poke(Session session, UserRecord user, SFSObject p)
		{
			UserRecord other = GameServer.FindByUuid(p.GetUtfString(Keys.UUID));
			SFSObject reply = SFSObject.CopyOf(p);
			reply.PutByte(Keys.STATUS, other != null && GameServer.AreFriends(user, other) ? (byte)0 : (byte)1);
			session.Reply(Keys.CMD_POKE, reply);
		}
		#endregion

		#region Games
		private static void Game(Session session, UserRecord user, SFSObject p)
		{
			byte action = p.GetByte(Keys.ACTION);
			switch (action)
			{
				case Keys.GAME_START:
					StartGame(session, user, p);
					break;
				case Keys.GAME_MOVE:
					MakeMove(session, user, p);
					break;
				case Keys.GAME_PLAYER_INFO:
				{
					SFSObject reply = new SFSObject();
					reply.PutByte(Keys.ACTION, action);
					reply.PutUtfString(Keys.UUID, user.Uuid);
					if (p.ContainsKey(Keys.PLAYER_INFO))
					{
						user.PlayerInfo = p.GetSFSObject(Keys.PLAYER_INFO);
						reply.PutByte(Keys.MOVE_STATUS, PLAYER_INFO_KEPT);
					}
					reply.PutLong(Keys.SERVER_TIME, GameServer.Now());
					session.Reply(Keys.REPLY_PLAYER_INFO, reply);
					break;
				}
				case Keys.GAME_BALANCE:
				{
					// A version not held is not answered: the client takes any answer as the table
					// it asked for, and knows no error for this request but its timeout, after
					// which the game shows its failure dialog.
					int version;
					SFSObject table;
					if (int.TryParse(p.GetUtfString(Keys.GAMEPLAY_BALANCE_VERSION), out version) && GameServer.GameplayBalances.TryGetValue(version, out table))
					{
						SFSObject reply = new SFSObject();
						reply.PutByte(Keys.ACTION, action);
						reply.PutSFSObject(Keys.GAMEPLAY_BALANCE, GameServer.BalanceTable(version, table));
						session.Reply(Keys.REPLY_BALANCE, reply);
					}
					break;
				}
				case Keys.GAME_SERVER_TIME:
				{
					SFSObject reply = new SFSObject();
					reply.PutByte(Keys.ACTION, action);
					reply.PutLong(Keys.SERVER_TIME, GameServer.Now());
					session.Reply(Keys.REPLY_SERVER_TIME, reply);
					break;
				}
			}
		}

		/// <summary>
		/// "m" 1: the user may play their turn now; 0: not a friend, or the friend started the game
		/// and has not moved yet.
		/// </summary>
		private static void StartGame(Session session, UserRecord user, SFSObject p)
		{
			UserRecord other = GameServer.FindByUuid(p.GetUtfString(Keys.UUID));
			SFSObject reply = new SFSObject();
			reply.PutByte(Keys.ACTION, Keys.GAME_START);
			reply.PutUtfString(Keys.UUID, p.GetUtfString(Keys.UUID));

			if (other == null || !GameServer.AreFriends(user, other))
			{
				reply.PutByte(Keys.MOVE_STATUS, 0);
				session.Reply(Keys.REPLY_START, reply);
				return;
			}

			GameRecord game = GameServer.GameOf(user, other);
			if (game.StartedBy == other.Uuid)
			{
				reply.PutByte(Keys.MOVE_STATUS, 0);
				session.Reply(Keys.REPLY_START, reply);
				return;
			}

			bool newlyStarted = game.StartedBy == null;
			game.StartedBy = user.Uuid;
			reply.PutByte(Keys.MOVE_STATUS, 1);
			session.Reply(Keys.REPLY_START, reply);

			if (newlyStarted)
			{
				Session.Push(other, Keys.PUSH_START, GameUpdate(user, game));
			}
		}

		private static void MakeMove(Session session, UserRecord user, SFSObject p)
		{
			UserRecord other = GameServer.FindByUuid(p.GetUtfString(Keys.UUID));
			SFSObject reply = new SFSObject();
			reply.PutByte(Keys.ACTION, Keys.GAME_MOVE);
			reply.PutUtfString(Keys.UUID, p.GetUtfString(Keys.UUID));

			if (other == null || !GameServer.AreFriends(user, other) || !p.ContainsKey(Keys.GAME_STATE))
			{
				reply.PutByte(Keys.MOVE_STATUS, 0);
				session.Reply(Keys.REPLY_MOVE, reply);
				return;
			}

			GameRecord game = GameServer.GameOf(user, other);
			game.GameState = p.GetSFSObject(Keys.GAME_STATE);
			game.StartedBy = null;
			if (p.ContainsKey(Keys.PLAYER_INFO))
			{
				user.PlayerInfo = p.GetSFSObject(Keys.PLAYER_INFO);
			}
			reply.PutByte(Keys.MOVE_STATUS, 1);
			session.Reply(Keys.REPLY_MOVE, reply);

			Session.Push(other, Keys.PUSH_MOVE, GameUpdate(user, game));
		}

		/// <summary>
		/// What the friend is told of the mover's game: who, their player info and the game state.
		/// </summary>
		private static SFSObject GameUpdate(UserRecord mover, GameRecord game)
		{
			SFSObject update = new SFSObject();
			update.PutUtfString(Keys.UUID, mover.Uuid);
			if (mover.PlayerInfo != null)
			{
				update.PutSFSObject(Keys.PLAYER_INFO, mover.PlayerInfo);
			}
			if (game.GameState != null)
			{
				update.PutSFSObject(Keys.GAME_STATE, game.GameState);
			}
			return update;
		}
		#endregion
	}
}

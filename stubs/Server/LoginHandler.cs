// Part of the stand-in for the game's server (see GameServer.cs): the login. By its action ("a") a
// login registers a new user (automatic), finds or registers the user of a device uuid, finds the
// user of a Facebook id, nick or email (registering them when the client forces it), or only checks
// whether a nick or email is taken. It answers LOGIN with the user's uuid, nick, email, login status
// and version status (the login's "v" against GameServer.ClientVersion), with the newest balance
// tables held when they are newer than the client's ("ev", "gv"), or LOGIN_ERROR with the codes
// the client handles: 2 no such user (for the check: the user exists), 3 wrong password (for the
// check: no such user), 28 password reset sent (the account gets a new password, kept in
// GameServer.Mails).
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

namespace ServerStandIn
{
	internal static class LoginHandler
	{
		private const byte LOGGED_IN = 0;
		private const byte REGISTERED = 1;
		private const byte NICK_AS_ASKED = 0;
		private const byte NICK_CHANGED = 1;

		public static void Handle(Session session, string userName, string password, string zone, SFSObject p)
		{
			if (zone != GameServer.Zone)
			{
				session.LoginFailed(1, "Zone " + zone + " does not exist");
				return;
			}
			password = password ?? string.Empty;
			byte action = p.GetByte(Keys.ACTION);
			bool force = p.GetBool(Keys.FORCE_REGISTER);
			UserRecord user;

			switch (action)
			{
				case Keys.CHECK_USER_EXIST:
					CheckUserExists(session, userName, p.GetUtfString(Keys.CHECK_NICK_OR_EMAIL));
					return;

				case Keys.LOGIN_AUTOMATIC:
				{
					string newPassword = GameServer.NewPassword();
					user = GameServer.Register(null, null, null, newPassword, null);
					Succeed(session, user, p, REGISTERED, null, newPassword);
					return;
				}

				case Keys.LOGIN_UUID:
					user = GameServer.FindByUuid(userName);
					if (user == null)
					{
						// A device uuid this run has not seen registers under that uuid.
						string newPassword = GameServer.NewPassword();
						user = GameServer.Register(string.IsNullOrEmpty(userName) ? null : userName, null, null, newPassword, null);
						Succeed(session, user, p, REGISTERED, null, newPassword);
						return;
					}
					Succeed(session, user, p, LOGGED_IN, null, null);
					return;

				case Keys.LOGIN_FACEBOOK:
					LoginByFacebook(session, userName, force, p);
					return;

				case Keys.LOGIN_EMAIL:
				case Keys.LOGIN_NICK:
					LoginByName(session, action, userName, password, force, p);
					return;

				default:
					session.LoginFailed(1, "Unknown login action " + action);
					return;
			}
		}

		private static void LoginByFacebook(Session session, string fbid, bool force, SFSObject p)
		{
			if (string.IsNullOrEmpty(fbid))
			{
				session.LoginFailed(Keys.ERROR_BAD_USERNAME, "No Facebook id");
				return;
			}
			UserRecord user = GameServer.FindByFbid(fbid);
			if (user != null)
			{
				Succeed(session, user, p, LOGGED_IN, null, null);
				return;
			}

			// A user of the run with the same email gets the Facebook id linked.
			string email = p.GetUtfString(Keys.EMAIL);
			user = GameServer.FindByEmail(email);
			if (user != null && user.Fbid == null)
			{
				user.Fbid = fbid;
				Succeed(session, user, p, LOGGED_IN, null, null);
				return;
			}
			if (!force)
			{
				session.LoginFailed(Keys.ERROR_BAD_USERNAME, "No user with this Facebook id");
				return;
			}
			string wantedNick = p.GetUtfString(Keys.NICK);
			string newPassword = GameServer.NewPassword();
			user = GameServer.Register(null, wantedNick, GameServer.FindByEmail(email) == null ? email : null, newPassword, fbid);
			Succeed(session, user, p, REGISTERED, wantedNick, newPassword);
		}

		/// <summary>
		/// Email and nick logins: the user name is the email or the nick; the password must match.
		/// </summary>
		private static void LoginByName(Session session, byte action, string name, string password, bool force, SFSObject p)
		{
			bool byEmail = action == Keys.LOGIN_EMAIL;
			UserRecord user = byEmail ? GameServer.FindByEmail(name) : GameServer.FindByNick(name);

			if (p.GetBool(Keys.FORCE_RESET_PASSWORD))
			{
				if (user == null)
				{
					session.LoginFailed(Keys.ERROR_BAD_USERNAME, "No user " + name);
				}
				else
				{
					// The account gets a new password, mailed to the address the client named, else
					// to the account's.
					Mail mail = new Mail();
					mail.To = p.GetUtfString(Keys.EMAIL_FOR_RESET_PASSWORD) ?? user.Email;
					mail.Password = user.Password = GameServer.NewPassword();
					GameServer.Mails.Add(mail);
					session.LoginFailed(Keys.ERROR_PASSWORD_RESET_SENT, "A new password was sent to " + mail.To);
				}
				return;
			}

			if (user == null)
			{
				if (!force || string.IsNullOrEmpty(name))
				{
					session.LoginFailed(Keys.ERROR_BAD_USERNAME, "No user " + name);
					return;
				}
				string wantedNick = byEmail ? NickFromEmail(name) : name;
				string newPassword = password.Length == 0 ? GameServer.NewPassword() : null;
				user = GameServer.Register(null, wantedNick, byEmail ? name : null, newPassword ?? password, null);
				Succeed(session, user, p, REGISTERED, wantedNick, newPassword);
				return;
			}

			if (user.Password != password)
			{
				session.LoginFailed(Keys.ERROR_BAD_PASSWORD, "Wrong password for " + name);
				return;
			}
			Succeed(session, user, p, LOGGED_IN, null, null);
		}

		/// <summary>
		/// The client takes error 2 as "the nick or email is taken" and any other handled code as
		/// "free". For a nick whose user has an email, the message holds that email, masked.
		/// </summary>
		private static void CheckUserExists(Session session, string nickOrEmail, string kind)
		{
			bool byEmail = kind == Keys.EMAIL;
			UserRecord user = byEmail ? GameServer.FindByEmail(nickOrEmail) : GameServer.FindByNick(nickOrEmail);
			if (user == null)
			{
				session.LoginFailed(Keys.ERROR_BAD_PASSWORD, "No user " + nickOrEmail);
				return;
			}
			string message = !byEmail && user.Email != null ? MaskEmail(user.Email) : "User " + nickOrEmail + " exists";
			session.LoginFailed(Keys.ERROR_BAD_USERNAME, message);
		}

		/// <param name="wantedNick">The nick the client asked for on a registration, else null.</param>
		/// <param name="newPassword">The password the server chose for a new user, else null.</param>
		private static void Succeed(Session session, UserRecord user, SFSObject p, byte loginStatus, string wantedNick, string newPassword)
		{
			string language = p.GetUtfString(Keys.LANGUAGE);
			if (!string.IsNullOrEmpty(language))
			{
				user.Language = language;
			}

			SFSObject data = new SFSObject();
			data.PutUtfString(Keys.UUID, user.Uuid);
			data.PutUtfString(Keys.NICK, user.Nick);
			if (user.Email != null)
			{
				data.PutUtfString(Keys.EMAIL, user.Email);
			}
			if (user.Fbid != null)
			{
				data.PutUtfString(Keys.FBID, user.Fbid);
			}
			if (newPassword != null)
			{
				data.PutUtfString(Keys.PASSWORD, newPassword);
			}
			data.PutByte(Keys.LOGIN_STATUS, loginStatus);
			data.PutByte(Keys.VERSION_STATUS, VersionStatus(p.GetUtfString(Keys.APP_VERSION)));
			PutNewerBalance(data, Keys.ECONOMIC_BALANCE, GameServer.EconomicBalances, p.GetUtfString(Keys.ECONOMIC_BALANCE_VERSION));
			PutNewerBalance(data, Keys.GAMEPLAY_BALANCE, GameServer.GameplayBalances, p.GetUtfString(Keys.GAMEPLAY_BALANCE_VERSION));
			if (wantedNick != null)
			{
				data.PutByte(Keys.NICK_STATUS, string.Equals(wantedNick, user.Nick, StringComparison.OrdinalIgnoreCase) ? NICK_AS_ASKED : NICK_CHANGED);
			}
			session.LoginSucceeded(user, data);
		}

		/// <summary>
		/// The client's version against GameServer.ClientVersion: by their numbers ("1.10" is newer
		/// than "1.9"), or as text where either is not a version number.
		/// </summary>
		private static byte VersionStatus(string clientVersion)
		{
			Version client, current;
			int order = Version.TryParse(clientVersion, out client) && Version.TryParse(GameServer.ClientVersion, out current)
				? client.CompareTo(current) : string.CompareOrdinal(clientVersion, GameServer.ClientVersion);
			return order < 0 ? Keys.VERSION_OLDER : order > 0 ? Keys.VERSION_NEWER : Keys.VERSION_CURRENT;
		}

		/// <summary>
		/// Puts the newest table held under the key when it is newer than the client's version.
		/// </summary>
		private static void PutNewerBalance(SFSObject data, string key, Dictionary<int, SFSObject> tables, string clientVersion)
		{
			int client;
			int.TryParse(clientVersion, out client);
			int held = tables.Count > 0 ? tables.Keys.Max() : 0;
			if (held > client)
			{
				data.PutSFSObject(key, GameServer.BalanceTable(held, tables[held]));
			}
		}

		private static string NickFromEmail(string email)
		{
			int at = email.IndexOf('@');
			return at > 0 ? email.Substring(0, at) : email;
		}

		private static string MaskEmail(string email)
		{
			int at = email.IndexOf('@');
			return at > 0 ? email.Substring(0, 1) + "***" + email.Substring(at) : email;
		}
	}
}

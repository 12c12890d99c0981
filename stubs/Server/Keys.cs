// Part of the stand-in for the game's server (see GameServer.cs): the command names, keys and
// values the game's client code sends and reads (src/SFSAPIExtensionInternal.cs,
// SFSAPICoreInternal.cs, SFSAPIData.cs, SFSAPIDataInternal.cs, SFSAPIBalanceInternal.cs, Lobby.cs,
// GameManager.cs, FinalScreen.cs). The stubs cannot see the game, so they are repeated here.
namespace ServerStandIn
{
	internal static class Keys
	{
		// Request and reply keys.
		public const string ACTION = "a";
		public const string UUID = "u";
		public const string NICK = "n";
		public const string EMAIL = "e";
		public const string PASSWORD = "p";
		public const string FBID = "f";
		public const string FORCE_REGISTER = "f";
		public const string LANGUAGE = "l";
		public const string FORCE_RESET_PASSWORD = "rp";
		public const string EMAIL_FOR_RESET_PASSWORD = "erp";
		public const string CHECK_NICK_OR_EMAIL = "ne";
		public const string PLAYER_INFO = "pi";
		public const string FRIEND_INFO = "fi";
		public const string GAME_STATE = "g";
		public const string DATA = "d";
		public const string STATUS = "s";
		public const string MOVE_STATUS = "m";
		public const string FRIEND_LIST = "fr";
		public const string INVITED_FBIDS = "inv";
		public const string DELETED_FRIENDS = "del";
		public const string FACEBOOK_INVITATION_STATUS = "i";
		public const string PREVIEW_STATUS = "p";
		public const string PREVIEW_COUNT = "pn";
		public const string PREVIEW_FRIENDS = "pf";
		public const string ALLOW_RANDOM = "r";
		public const string GAMEPLAY_BALANCE_VERSION = "gv";
		public const string APP_VERSION = "v";
		public const string ECONOMIC_BALANCE_VERSION = "ev";
		public const string ECONOMIC_BALANCE = "eb";
		public const string GAMEPLAY_BALANCE = "gb";
		public const string BALANCE_VERSION = "version";
		public const string BALANCE_DATA = "data";

		// Keys of the game's SFSAPIExtensionResponses (LOGIN_STATUS, VERSION_STATUS, NICK_STATUS,
		// SERVER_TIME, FRIEND_INVITE_STATUS); the game's class must use the same strings.
		public const string LOGIN_STATUS = "ls";
		public const string VERSION_STATUS = "vs";
		public const string NICK_STATUS = "ns";
		public const string SERVER_TIME = "st";
		public const string FRIEND_INVITE_STATUS = "s";

		// Commands (request command -> reply command).
		public const string CMD_OPTIONS = "synch_options";
		public const string CMD_RESET_PASSWORD = "reset_password";
		public const string CMD_LOBBY = "load_lobby";
		public const string CMD_INVITE = "invite";
		public const string CMD_DELETE_FRIEND = "del_friend";
		public const string CMD_POKE = "poke";
		public const string CMD_GAME = "game_handler";
		public const string REPLY_START = "start_handler";
		public const string REPLY_MOVE = "move_handler";
		public const string PUSH_START = "start_update_handler";
		public const string PUSH_MOVE = "move_update_handler";
		public const string REPLY_PLAYER_INFO = "player_info_synch_handler";
		public const string REPLY_BALANCE = "balance_synch_handler";
		public const string REPLY_SERVER_TIME = "get_server_time";

		// Login actions ("a" of a login).
		public const byte LOGIN_FACEBOOK = 0;
		public const byte LOGIN_EMAIL = 1;
		public const byte LOGIN_NICK = 2;
		public const byte LOGIN_AUTOMATIC = 3;
		public const byte LOGIN_UUID = 4;
		public const byte CHECK_USER_EXIST = 5;

		// Login error codes the client handles.
		public const short ERROR_BAD_USERNAME = 2;
		public const short ERROR_BAD_PASSWORD = 3;
		public const short ERROR_PASSWORD_RESET_SENT = 28;

		// game_handler actions.
		public const byte GAME_START = 0;
		public const byte GAME_MOVE = 1;
		public const byte GAME_PLAYER_INFO = 2;
		public const byte GAME_BALANCE = 3;
		public const byte GAME_SERVER_TIME = 4;

		// invite actions.
		public const byte INVITE_NICK = 0;
		public const byte INVITE_EMAIL = 1;
		public const byte INVITE_FACEBOOK = 2;
		public const byte INVITE_RANDOM = 3;
		public const byte INVITE_PREVIEW_RANDOM = 4;
		public const byte INVITE_TWITTER = 5;
		public const byte INVITE_SMS = 6;

		// Reply values.
		public const byte VERSION_OLDER = 0;
		public const byte VERSION_CURRENT = 1;
		public const byte VERSION_NEWER = 2;
		public const byte PREVIEW_NOT_FOUND = 5;
		public const byte PREVIEW_FOUND = 6;
	}
}

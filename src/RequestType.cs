/// <summary>
/// Request codes with explicit values 1 through 18, so reordering members keeps each number;
/// MESSAGE_UNRECOGNIZED is 9999, outside that range, and no member has the default value 0.
/// </summary>
public enum RequestType
{
    REQUEST_CONNECT = 1,
    REQUEST_LOGIN = 2,
    REQUEST_LOGOUT = 3,
    REQUEST_SYNCHRONIZE_OPTIONS = 4,
    REQUEST_SYNCHRONIZE_FRIEND_LIST = 5,
    REQUEST_INVITE_FRIEND = 6,
    REQUEST_DELETE_FRIEND = 7,
    REQUEST_START_GAME = 8,
    REQUEST_MAKE_MOVE = 9,
    REQUEST_START_UPDATE = 10,
    REQUEST_GAME_UPDATE = 11,
    REQUEST_SYNCHRONIZE_PLAYER_INFO = 12,
    REQUEST_PREVIEW_RANDOM = 13,
    REQUEST_POKE = 14,
    REQUEST_RESET_PASSWORD = 15,
    REQUEST_SYNCHRONIZE_BALANCE = 16,
    REQUEST_CHECK_USER_EXIST = 17,
    REQUEST_GET_SERVER_TIME = 18,

    MESSAGE_UNRECOGNIZED = 9999,
}

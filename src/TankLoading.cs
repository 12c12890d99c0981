/*
 * Defines the loading screen type ids, and the lock objects that callers pass to Show and Hide to
 * mark which task holds a loading screen.
 */
using UnityEngine;

public class TankLoading : Loading{
	/// <summary>
	/// Type ids are passed as the second argument of Loading.Show; for example, logging in uses
	/// Fullscreen and a lost connection uses NoInternet.
	/// </summary>
	public const int NoInternet = 0;
	public const int Fullscreen = 1;
	public const int Small = 2;
    public const int Invisible = 3;
	
	#region static initialization
	public static LoadingLockObject SceneLoading = new LoadingLockObject();
	public static LoadingLockObject Logging = new LoadingLockObject();
    public static LoadingLockObject FriendInviting = new LoadingLockObject();
    public static LoadingLockObject LobbyLoading = new LoadingLockObject();
    public static LoadingLockObject MenuSlider = new LoadingLockObject();
	public static LoadingLockObject FacebookSynchronize = new LoadingLockObject();
	public static LoadingLockObject StartGame = new LoadingLockObject();
	public static LoadingLockObject SynchronizeGameState = new LoadingLockObject();
	public static LoadingLockObject SynchronizeOptions = new LoadingLockObject();
	public static LoadingLockObject LoggingOut = new LoadingLockObject();
	public static LoadingLockObject CheckIfUserExists = new LoadingLockObject();
	public static LoadingLockObject CheckLoginBonus = new LoadingLockObject();
	#endregion
	
	
	
	/// <summary>
	/// Has no members; the static instances are told apart only by reference.
	/// </summary>
	public class LoadingLockObject{
	}
}

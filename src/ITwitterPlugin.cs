/// <summary>
/// Twitter contract: Init takes a key and secret, then login, logout, login check and status
/// posting.
/// </summary>
public interface ITwitterPlugin {
	void Init(string twitterKey, string twitterSecret);

	void Login();

	void Logout();

	bool IsLoggedIn();

	void PostStatusUpdate(string msg);
}

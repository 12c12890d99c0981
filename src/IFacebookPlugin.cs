/// <summary>
/// Facebook contract: initialise, log in or out, check the session, request publish permissions,
/// and post text, links with images, or wall messages.
/// </summary>
public interface IFacebookPlugin {
	void Init();

	void Login();

	void Logout();

	bool IsSessionValid();

	void ReauthorizeWithPublishPermissions();

	void Post(string message);

	void Post(string urlName, string urlLink, string urlCaption, string urlDescription, string imagePath, string imageURL);
    void PostOnWall(string fbid, string name, string link, string message);
}

// Stands in for the native Facebook plug-in (FacebookPlugin, the game's IFacebookPlugin plus the
// calls the game makes beyond it). No one is logged in to Facebook here and a login does not
// succeed: every request is answered on a later frame, as the native side answers, through the
// callback slots the game sets (SFSAPICoreInternal.AddSocialEventListeners), with a failure, so
// the game's own failure paths run.
using System;
using System.Collections;
using UnityEngine;

public class FacebookPlugin : LaterAnswers, IFacebookPlugin
{
    private const string NotLoggedIn = "No Facebook session: Facebook is not available here";

    public static Action<bool, string> OnFBLogin;
    public static Action<string, string, string> OnUserDataReceivedSuccess;
    public static Action<string> OnUserDataReceivedFailed;
    public static Action OnFBReauthorizationSuccess;
    public static Action<string> OnFBReauthorizationFailed;
    public static Action<string> OnFBPostSuccess;
    public static Action<string> OnFBPostWithUrlSuccess;
    public static Action<string> OnFBPostFail;
    public static Action<IList> OnGetFBFriendsListSuccess;
    public static Action<string> OnGetFBFriendsListFail;

    private static FacebookPlugin instance;

    public static FacebookPlugin Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject holder = new GameObject("FacebookPlugin");
                DontDestroyOnLoad(holder);
                instance = holder.AddComponent<FacebookPlugin>();
            }
            return instance;
        }
    }

    public void Init()
    {
    }

    public void Login()
    {
        Answer(() => { if (OnFBLogin != null) OnFBLogin(false, NotLoggedIn); });
    }

    public void Logout()
    {
    }

    public bool IsSessionValid()
    {
        return false;
    }

    public bool IsPublishingAllowed()
    {
        return false;
    }

    public void ReauthorizeWithPublishPermissions()
    {
        Answer(() => { if (OnFBReauthorizationFailed != null) OnFBReauthorizationFailed(NotLoggedIn); });
    }

    public void Post(string message)
    {
        AnswerPostFailed();
    }

    public void Post(string urlName, string urlLink, string urlCaption, string urlDescription, string imagePath, string imageURL)
    {
        AnswerPostFailed();
    }

    public void PostOnWall(string fbid, string name, string link, string message)
    {
        AnswerPostFailed();
    }

    public void GetLoggedUserData()
    {
        AnswerUserDataFailed();
    }

    public void GetUserData(string fbid)
    {
        AnswerUserDataFailed();
    }

    public void GetFBFriends()
    {
        Answer(() => { if (OnGetFBFriendsListFail != null) OnGetFBFriendsListFail(NotLoggedIn); });
    }

    private void AnswerPostFailed()
    {
        Answer(() => { if (OnFBPostFail != null) OnFBPostFail(NotLoggedIn); });
    }

    private void AnswerUserDataFailed()
    {
        Answer(() => { if (OnUserDataReceivedFailed != null) OnUserDataReceivedFailed(NotLoggedIn); });
    }
}

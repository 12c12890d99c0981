// Stands in for the native Twitter plug-in (TwitterPlugin, the game's ITwitterPlugin). No one is
// logged in to Twitter here and a login does not succeed: every request is answered on a later
// frame, as the native side answers, through the callback slots the game sets
// (SFSAPICoreInternal.AddSocialEventListeners), with a failure, so the game's own failure paths
// run.
using System;
using UnityEngine;

public class TwitterPlugin : LaterAnswers, ITwitterPlugin
{
    private const string NotLoggedIn = "No Twitter session: Twitter is not available here";

    public static Action<string> OnLoginSuccess;
    public static Action<string> OnLoginFail;
    public static Action<object> OnPostSucceeded;
    public static Action<string> OnPostFailed;
    public static Action<object> RequestDidFinishEvent;
    public static Action<string> RequestDidFailEvent;

    private static TwitterPlugin instance;

    public static TwitterPlugin Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject holder = new GameObject("TwitterPlugin");
                DontDestroyOnLoad(holder);
                instance = holder.AddComponent<TwitterPlugin>();
            }
            return instance;
        }
    }

    public void Init(string twitterKey, string twitterSecret)
    {
    }

    public void Login()
    {
        Answer(() => { if (OnLoginFail != null) OnLoginFail(NotLoggedIn); });
    }

    public void Logout()
    {
    }

    public bool IsLoggedIn()
    {
        return false;
    }

    public void PostStatusUpdate(string msg)
    {
        Answer(() => { if (OnPostFailed != null) OnPostFailed(NotLoggedIn); });
    }
}

// Stands in for the Facebook avatar downloader plug-in (FBAvatarDownloader), which fetches profile
// pictures from the web. No one is logged in to Facebook here and nothing is downloaded, so
// OnAvatarLoaded is never raised; each request is only logged.
using System.Collections.Generic;
using UnityEngine;

public class FBAvatarDownloader
{
    public delegate void AvatarLoadedDelegate(string fbid, Texture2D avatar);

    /// <summary>Raised by the real plug-in once an avatar has arrived.</summary>
    public static AvatarLoadedDelegate OnAvatarLoaded;

    private static FBAvatarDownloader instance;

    public static FBAvatarDownloader Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FBAvatarDownloader();
            }
            return instance;
        }
    }

    public void GetAvatar(string fbid, int width, int height)
    {
        Debug.Log("FBAvatarDownloader: no avatar is downloaded here (" + fbid + ")");
    }

    public void GetAvatars(List<string> fbids, int width, int height)
    {
        Debug.Log("FBAvatarDownloader: no avatars are downloaded here (" + fbids.Count + " asked)");
    }

    public void GetAvatarsConcurrently(List<string> fbids, int width, int height)
    {
        GetAvatars(fbids, width, height);
    }

    public void CancelDownloading()
    {
    }
}

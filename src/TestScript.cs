/*
 * Unity test harness that draws an immediate-mode button panel driving Facebook and Twitter plugin
 * calls and logging what comes back. A dictionary keyed by Facebook id is shared by everything.
 * OnFBFriendsObtained fills it with friend ids paired with null textures, and OnAvatarLoaded later
 * stores the downloaded images. The avatar buttons pass its keys to the downloader, and the third
 * GUI column renders each entry. The dictionary is created only in Start, so any callback or GUI
 * pass before Start would find it null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestScript : MonoBehaviour {

    /// <summary>
    /// Maps a Facebook id to its avatar texture; a null value means the id is known but no avatar
    /// has been stored yet.
    /// </summary>
    private Dictionary<string, Texture2D> fbids2Texture;

	// Use this for initialization
	void Start () {
        fbids2Texture = new Dictionary<string, Texture2D>();
	}

    void OnAvatarLoaded(string fbid, Texture2D avatar) {
        // The indexer adds or overwrites, so an avatar for an id never seen in the friends list
        // still gets an entry, and a repeated download replaces the earlier texture.
        fbids2Texture[fbid] = avatar;
    }

    void OnFBFriendsObtained(IList fbFriendsList) {
        foreach (IDictionary fbFriendEntry in fbFriendsList) {
            // Entries without an "id" key are skipped. Ids already present are left untouched, so
            // a loaded texture is not reset to null and Add never sees a duplicate key, which
            // would throw.
            if (fbFriendEntry.Contains("id") && !fbids2Texture.ContainsKey(fbFriendEntry["id"].ToString())) {
                fbids2Texture.Add(fbFriendEntry["id"].ToString(), null);
            }
        }
    }

    void OnFBFriendsNotObtained(string error) {
    
    }

    void OnTwitterLoginOk(string obj) {
        Debug.Log("-=- TestScene OnTwitterLoginOk obj=" + obj);
    }

    void OnTwitterLoginFail(string obj) {
        Debug.Log("-=- TestScene OnTwitterLoginFail obj=" + obj);
    }

    void OnTwitterPostFail(string obj) {
        Debug.Log("-=- TestScene OnTwitterPostFail obj=" + obj);
    }

    void OnTwitterPostOk(object obj) {
        Debug.Log("-=- TestScene OnTwitterPostOk obj=" + obj);
    }

	// Update is called once per frame
	void Update () {
	
	}

    public void OnFbidSuccess(string fbid, string name) {
        // Null checks are logged separately because string concatenation prints a null string as
        // empty text, indistinguishable from an empty value.
        Debug.Log("-=- OnFbidSuccess=" + fbid + " isNull=" + (fbid == null) + " name=" + name + " name.isNull=" + (name == null));
    }

    public void OnFbidFailed(string error) {
        Debug.Log("-=- OnFbidFailed error=" + error);
    }

    void OnGUI() {
        // One horizontal row holds three vertical columns; every Begin call here is closed by its
        // matching End in reverse nesting order.
        GUILayout.BeginHorizontal();

        GUILayout.BeginVertical();

        if (GUILayout.Button("Login")) {
            FacebookPlugin.Instance.Login();
        }

        if (GUILayout.Button("Logout")) {
            FacebookPlugin.Instance.Logout();
        }

        if (GUILayout.Button("IsSessionValid")) {
            Debug.Log("-=- IsSessionValid=" + FacebookPlugin.Instance.IsSessionValid());
        }

        if (GUILayout.Button("ReauthPublishPerms")) {
            FacebookPlugin.Instance.ReauthorizeWithPublishPermissions();
        }

        if (GUILayout.Button("ShowDialog")) {
            FacebookPlugin.Instance.PostOnWall("100000000000001", "Testin123", "http://google.pl", "Message");
        }
        
        if (GUILayout.Button("GetUserData")) {
            FacebookPlugin.Instance.GetLoggedUserData();
        }
        
        if (GUILayout.Button("GetJJData")) {
            FacebookPlugin.Instance.GetUserData("100000000000001");
        }
        
        if (GUILayout.Button("CanPublish?")) {
            Debug.Log("-=- CanPublish=" + FacebookPlugin.Instance.IsPublishingAllowed());
        }
        
        if (GUILayout.Button("DownloadAvatar")) {
            FBAvatarDownloader.Instance.GetAvatar("100000000000001", 100, 100);
        }

        if (GUILayout.Button("DownloadAvatars")) {
            // Collects every id currently in the dictionary, including ids that already have a
            // texture.
            List<string> fbids = new List<string>();
            foreach (string fbid in fbids2Texture.Keys) {
                fbids.Add(fbid);
            }

            FBAvatarDownloader.Instance.GetAvatars(fbids, 100, 100);
        }

        if (GUILayout.Button("CancelDownload")) {
            FBAvatarDownloader.Instance.CancelDownloading();
        }
        
        if (GUILayout.Button("DownloadAvatarsALL")) {
            List<string> fbids = new List<string>();
            foreach (string fbid in fbids2Texture.Keys) {
                fbids.Add(fbid);
            }
            
            FBAvatarDownloader.Instance.GetAvatarsConcurrently(fbids, 100, 100);
        }
        
        if (GUILayout.Button(" GetFriends")) {
            FacebookPlugin.Instance.GetFBFriends();
        }

        if (GUILayout.Button("ClearFriends")) {
            // Removes ids and textures alike, so the display column shows a count of 0 until
            // friends are fetched again.
            fbids2Texture.Clear();
        }
        
        GUILayout.EndVertical();

        GUILayout.BeginVertical();

        if (GUILayout.Button("Twitter login")) {
            TwitterPlugin.Instance.Login();
        }

        if (GUILayout.Button("Twitter logout")) {
            TwitterPlugin.Instance.Logout();
        }

        if (GUILayout.Button("Twitter is logged in?")) {
            Debug.Log("-=- Twitter is logged in=" + (TwitterPlugin.Instance.IsLoggedIn()));
        }

        if (GUILayout.Button("Post something")) {
            TwitterPlugin.Instance.PostStatusUpdate("Unity Time.deltaTime=" + Time.deltaTime);
        }

        GUILayout.EndVertical();

        GUILayout.BeginVertical();

        GUILayout.Label("FB avatars " + fbids2Texture.Count);
        if (fbids2Texture.Count > 0) {
            foreach (string key in fbids2Texture.Keys) {
                // Ids still waiting for an avatar print as the id followed by a flag, e.g. key
                // "123" gives "123null=True".
                if (fbids2Texture[key] != null) {
                    GUILayout.Label(fbids2Texture[key]);
                } else {
                    GUILayout.Label(key + "null=" + (fbids2Texture[key] == null));
                }
            }
        }
        
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();
    }
}

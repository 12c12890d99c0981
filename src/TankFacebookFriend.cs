/*
 * Wraps an SFSAPIFacebookFriend and reads names, avatars, invite state and deletion state from it.
 * The static constructor subscribes OnAvatarLoaded to the social API's avatar-loaded delegate.
 * Every loaded avatar id is then recorded in a shared set, which WasAvatarLoaded queries after
 * LoadAvatar makes a request. Random builds friends with generated ids.
 */
using System;
using UnityEngine;

public class TankFacebookFriend
{
    private SFSAPIFacebookFriend data;

    public TankFacebookFriend(SFSAPIFacebookFriend data)
    {
        this.data = data;
    }

private static int randomCount = 0;

    static private Set<string> loadedAvatarFbids = new Set<string>();

    public static TankFacebookFriend Random()
    {
        // The counter is incremented before use, so ids run FBID1, FBID2 and so on, and no id
        // repeats while the process runs.
        randomCount ++;
        SFSAPIFacebookFriend data = new SFSAPIFacebookFriend( "FBID" + randomCount, RandomName() );
        TankFacebookFriend result = new TankFacebookFriend( data );
return result;
    }

    static TankFacebookFriend()
    {
        // C# runs this constructor before the type is first used. Avatars that finish loading
        // earlier than that are never added to the set.
        SFSAPISocialRequestsAndResponses.onFacebookAvatarLoadedDelegate += OnAvatarLoaded;
    }
    private static string RandomName()
    {
        string[] names = new []
        {
            "Kaczka dziwaczka",
            "Koziolek Matolek",
            "Bolek Bolek",
            "Lolek Lolek",
            "Smok Wawelski",
            "Filemon Kotek",
            "Papa smurf",
            "Mis Uszatek",
            "Baltazar Gabka",
            "Tosia Tosia",
            "Ambrozy Kleks",
            "Reksio Piesek",
            "Szewczyk Dratewka",
            "Czesio C",
            "Kapitan Bomba"
        };
        // Range with int arguments excludes the maximum, so the index falls between 0 and 14.
        return names[UnityEngine.Random.Range(0, names.Length)];
    }

    public static bool WasAvatarLoaded(string fbid)
    {
        return loadedAvatarFbids.Contains(fbid);
    }

    public static void LoadAvatar(string fbid)
    {
        SFSAPISocialRequestsAndResponses.FacebookLoadAvatar(fbid);
    }

    public string Name 
    {
        get { return data.Name; }
    }

    public Texture2D Avatar 
    {
        get { return data.Avatar; }
    }

    public bool WasInvitedAnyTime
    {
        get { return data.IsAlreadyInvited(); }
    }

    public bool WasInvitedLast24Hours
    {
        // The value is inverted: a friend who cannot be reminded yet counts as invited within the
        // last 24 hours.
        get { return !data.CanBeRemindedAboutInvitation(); }
    }

    public bool WasDeleted
    {
        get
        {
            return data.WasDeleted();
        }
    }

    public string FbId
    {
        get
        {
            return data.FBID;
        }
    }

    public TimeSpan TimeToNextInvite
    {
        get
        {
            // Only the Hours, Minutes and Seconds of the formatted value are copied into the new
            // TimeSpan.
            return new TimeSpan( data.TimeToNextInviteFormatted().Hours, data.TimeToNextInviteFormatted().Minutes, data.TimeToNextInviteFormatted().Seconds );
        }
    }

    public static void OnAvatarLoaded(string fbid, Texture2D avatar)
    {
        loadedAvatarFbids.Add(fbid);
    }
}

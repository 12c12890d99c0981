// Stands in for the support-form plug-in (IXMEROSupport), which opens the support web form in a
// web view with the player's details posted to it. No web view opens here; the request is only
// logged.
using UnityEngine;

public class IXMEROSupport
{
    public static string supportUrl = "http://studio.example/support/";

    public static string supportCloseUrl = "http://studio.example/support/close";

    private static IXMEROSupport instance;

    public static IXMEROSupport Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new IXMEROSupport();
            }
            return instance;
        }
    }

    /// <summary>The details the form is posted with; none are gathered here.</summary>
    public string CreatePOSTFormContents()
    {
        return string.Empty;
    }

    public void OpenSupportForm(string postContents, string url, string closeUrl)
    {
        Debug.Log("IXMEROSupport: the support form is not opened here (" + url + ")");
    }
}

// Stands in for the Android device-info plug-in (PingAND), which reads the device's country and
// the installed package's version name. Here the country is this machine's (empty when its
// culture names none) and the version is the one the game's own code names as its version
// (SFSAPICoreInternal.GetAppVersionName's "1.0.0"), since no package is installed.
using System.Globalization;

public class PingAND
{
    private const string VersionName = "1.0.0";

    private static PingAND instance;

    public static PingAND Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PingAND();
            }
            return instance;
        }
    }

    /// <summary>Two-letter country code, as the device locale gives it.</summary>
    public string GetCountry()
    {
        if (string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name))
        {
            return string.Empty;
        }
        try
        {
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
        catch (System.ArgumentException)
        {
            return string.Empty;
        }
    }

    public string GetVersionName()
    {
        return VersionName;
    }
}

// Stands in for the cross-promotion plug-in (InstalledGames) that tells which of the studio's apps
// are installed on the device. Only what SetInstalledGame recorded in this run counts as
// installed: no other app is installed here.
using System.Collections.Generic;

public class InstalledGames
{
    private static readonly HashSet<string> installed = new HashSet<string>();

    public static void SetInstalledGame(string id)
    {
        installed.Add(id);
    }

    public static bool IsGameInstalled(string id)
    {
        return installed.Contains(id);
    }
}

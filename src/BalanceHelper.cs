/*
 * Strips # comments from each string value of a balance SFSObject in place, keeping text before
 * the first #; values without # stay unchanged.
 */
using Sfs2X.Entities.Data;

public static class BalanceHelper
{
    public static void RemoveCommentsFromBalanceSFSObject(SFSObject sfs)
    {
        foreach (string key in sfs.GetKeys())
        {
            string oldValue = sfs.GetUtfString(key);
            int commentPos = oldValue.IndexOf('#');
            if (commentPos != -1)
            {
                sfs.PutUtfString(key, oldValue.Substring(0, commentPos));
            }
        }
    }
}

using System;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

using UnityEngine;

/// <summary>
/// File work for the asset bundles: unpacking the expansion file and naming the assets inside a
/// bundle.
/// </summary>
public static class FileHelper
{
    #region Public methods

    /// <summary>
    /// Unpacks every entry of the zip file into destinationDirectory, keeping the entries' folders
    /// and overwriting files already there. Returns false, after logging, when the file cannot be
    /// read or written; what was unpacked until then stays.
    /// </summary>
    public static bool UnzipFile(string zipPath, string destinationDirectory)
    {
        try
        {
            Directory.CreateDirectory(destinationDirectory);

            using (ZipInputStream zip = new ZipInputStream(File.OpenRead(zipPath)))
            {
                ZipEntry entry;
                byte[] buffer = new byte[64 * 1024];
                while ((entry = zip.GetNextEntry()) != null)
                {
                    string target = Path.Combine(destinationDirectory, entry.Name);

                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (FileStream output = File.Create(target))
                    {
                        int read;
                        while ((read = zip.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                        }
                    }
                }
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Unzip of " + zipPath + " failed: " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// The HD bundle stores its assets under hidden names, a scheme this method does not work out:
    /// only a bundle that sets EncryptFullPaths reaches it, and it throws.
    /// </summary>
    public static string EncryptPath(string fullPath)
    {
        throw new NotSupportedException("The HD bundle's name scheme is not supported.");
    }

    #endregion Public methods
}

/*
 * Unpacks a zip archive into a folder, passing both paths through MyUtility.LocalPath first.
 */
using System.IO.Compression;

namespace Utility
{
    public static class Zip
    {
        public static void Extract(string zipFile, string folder)
        {
            ZipFile.ExtractToDirectory(MyUtility.LocalPath(zipFile), MyUtility.LocalPath(folder));
        }
    }
}

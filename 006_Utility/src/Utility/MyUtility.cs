using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Utility
{
    /// <summary>
    /// Small helpers shared by the parts: command-line switches, files and strings.
    /// </summary>
    public static class MyUtility
    {
        /// <summary>
        /// True when one of the arguments is the switch, compared without case.
        /// </summary>
        public static bool ArgHave(string[] args, string name)
        {
            return Array.FindIndex(args, a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase)) >= 0;
        }

        /// <summary>
        /// The argument after the switch, or defaultValue when the switch or its value is missing.
        /// </summary>
        public static string ArgGetString(string[] args, string name, string defaultValue)
        {
            int index = Array.FindIndex(args, a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase));
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : defaultValue;
        }

        /// <summary>
        /// Deletes the file if it is there; errors are ignored.
        /// </summary>
        public static void FileDelete(string file)
        {
            try
            {
                file = LocalPath(file);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch { }
        }

        /// <summary>
        /// Creates the folder and waits up to waitMs until it is there; errors are ignored.
        /// </summary>
        public static void CreateDir(string dir, int waitMs)
        {
            try
            {
                dir = LocalPath(dir);
                Directory.CreateDirectory(dir);
                WaitUntil(() => Directory.Exists(dir), waitMs);
            }
            catch { }
        }

        /// <summary>
        /// Deletes the folder with its contents and waits up to waitMs until it is gone; errors are
        /// ignored.
        /// </summary>
        public static void DeleteDir(string dir, int waitMs)
        {
            try
            {
                dir = LocalPath(dir);
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
                WaitUntil(() => !Directory.Exists(dir), waitMs);
            }
            catch { }
        }

        /// <summary>
        /// Copies the file, overwriting the target; errors are ignored.
        /// </summary>
        public static void CopyFile(string source, string target)
        {
            try
            {
                File.Copy(LocalPath(source), LocalPath(target), true);
            }
            catch { }
        }

        /// <summary>
        /// The text after the first start mark up to the next end mark, or to the end when there is
        /// none; "" when the start mark is missing.
        /// </summary>
        public static string GetStringBetween(string text, string start, string end)
        {
            string after = GetStringAfter(text, start);
            int index = after.IndexOf(end, StringComparison.Ordinal);
            return index >= 0 ? after.Substring(0, index) : after;
        }

        /// <summary>
        /// The text before the first mark; "" when the mark is missing.
        /// </summary>
        public static string GetStringBefore(string text, string mark)
        {
            int index = text.IndexOf(mark, StringComparison.Ordinal);
            return index >= 0 ? text.Substring(0, index) : "";
        }

        /// <summary>
        /// The text after the first mark; "" when the mark is missing.
        /// </summary>
        public static string GetStringAfter(string text, string mark)
        {
            int index = text.IndexOf(mark, StringComparison.Ordinal);
            return index >= 0 ? text.Substring(index + mark.Length) : "";
        }

        /// <summary>
        /// Lowercase hex of the HMAC-SHA512 of the file's bytes under the UTF-8 key; "" on failure.
        /// </summary>
        public static string CalculateHMACSHA512FromFile(string file, string key)
        {
            try
            {
                using (var hmac = new HMACSHA512(Encoding.UTF8.GetBytes(key)))
                using (var stream = File.OpenRead(file))
                {
                    return string.Concat(hmac.ComputeHash(stream).Select(b => b.ToString("x2")));
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// powershell.exe as found on the PATH, else "".
        /// </summary>
        public static string GetPowershellExe()
        {
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            return path.Split(Path.PathSeparator)
                .Where(dir => dir != "")
                .Select(dir => Path.Combine(dir, "powershell.exe"))
                .FirstOrDefault(File.Exists) ?? "";
        }

        /// <summary>
        /// Has the Windows service manager restart the service when it fails. Where sc.exe is not
        /// there or fails, nothing happens.
        /// </summary>
        public static void SetServiceRecoveryOptions(string serviceName)
        {
            try
            {
                var info = new ProcessStartInfo("sc.exe", $"failure \"{serviceName}\" reset= 86400 actions= restart/60000/restart/60000/restart/60000")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };
                using (var process = Process.Start(info))
                {
                    process.WaitForExit(10000);
                }
            }
            catch { }
        }

        /// <summary>
        /// The WMI property as text, or defaultValue when it is missing or empty.
        /// </summary>
        public static string GetProperty(ManagementObject managementObject, string name, string defaultValue)
        {
            try
            {
                string value = managementObject[name]?.ToString();
                return string.IsNullOrEmpty(value) ? defaultValue : value;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The path with this system's separator in place of Windows' backslash.
        /// </summary>
        public static string LocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static void WaitUntil(Func<bool> condition, int waitMs)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < waitMs)
            {
                Thread.Sleep(100);
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;

namespace Utility
{
    /// <summary>
    /// A text log file. Open moves an existing log into PreviousDirectory, where only the newest
    /// LogsToKeep are kept.
    /// </summary>
    public class Log
    {
        private readonly string file;

        public string PreviousDirectory { get; set; }
        public int LogsToKeep { get; set; }

        public Log(string folder, string fileName)
        {
            folder = MyUtility.LocalPath(folder);
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, fileName);
        }

        public void Open()
        {
            try
            {
                if (File.Exists(file) && !string.IsNullOrEmpty(PreviousDirectory))
                {
                    string previous = MyUtility.LocalPath(PreviousDirectory);
                    Directory.CreateDirectory(previous);
                    string name = Path.GetFileNameWithoutExtension(file) + "." + DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetExtension(file);
                    File.Move(file, Path.Combine(previous, name));
                    foreach (var old in new DirectoryInfo(previous).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).Skip(LogsToKeep))
                    {
                        old.Delete();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Appends a line; errors are ignored.
        /// </summary>
        public void Write(string message)
        {
            try
            {
                lock (this)
                {
                    File.AppendAllText(file, message + Environment.NewLine);
                }
            }
            catch { }
        }

        /// <summary>
        /// Nothing is held open between writes, so there is nothing to release.
        /// </summary>
        public void Close()
        {
        }
    }
}

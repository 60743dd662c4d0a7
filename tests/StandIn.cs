using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Security.Tests
{
    /// <summary>
    /// A stand-in of stubs/ started for a test: collects what it prints and is ended on Dispose.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private readonly Process process;
        private readonly List<string> output = new List<string>();

        /// <summary>
        /// Starts the program and waits until it prints a line holding readyText.
        /// </summary>
        public StandIn(string fileName, string arguments, string readyText)
        {
            process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            process.OutputDataReceived += (s, e) => { lock (output) { if (e.Data != null) output.Add(e.Data); } };
            process.BeginOutputReadLine();
            ProgramRunner.WaitFor(() => Output.Any(line => line.Contains(readyText)), 30);
        }

        public List<string> Output
        {
            get { lock (output) { return output.ToList(); } }
        }

        /// <summary>
        /// The build output folder of a project of the repository, in the tests' configuration.
        /// </summary>
        public static string BuildOutput(string project, string targetFramework)
        {
            return Path.Combine(ProgramRunner.RepoDir, project, "bin", new DirectoryInfo(ProgramRunner.BinDir).Parent.Name, targetFramework);
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            try
            {
                process.Kill();
                process.WaitForExit(5000);
            }
            catch (InvalidOperationException) { }
            process.Dispose();
        }
    }
}

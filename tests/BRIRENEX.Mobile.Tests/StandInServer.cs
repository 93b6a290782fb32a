/*
 * Runs a separate server process for tests on a loopback port and publishes its address through
 * BaseAddress and three environment variables. EnsureStarted must run before Post, because Post
 * builds its URI from BaseAddress. The lock and the _process check make every later call return at
 * once. The server process tree is killed when the test process exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace BRIRENEX.Mobile.Tests
{
    /// <summary>
    /// Starts the BRIRENEX service stand-in (stubs/Server) once per test run on a free loopback
    /// port and points the core's settings at it, before anything reads them.
    /// </summary>
    public static class StandInServer
    {
        private static readonly object Gate = new object();
        private static Process _process;

        public static string RepoRoot { get; } = FindRoot();

        public static Uri BaseAddress { get; private set; }

        public static void EnsureStarted()
        {
            lock (Gate)
            {
                if (_process != null) return;
                // Port 0 makes the OS assign a free port. The listener is stopped straight away so
                // the server can bind that port itself.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                BaseAddress = new Uri($"http://127.0.0.1:{port}/");
                Environment.SetEnvironmentVariable("BRIRENEX_SERVICE_URL", $"{BaseAddress}api/v0/");
                Environment.SetEnvironmentVariable("BRIRENEX_VDB_SERVICE_URL", $"{BaseAddress}api/");
                Environment.SetEnvironmentVariable("BRIRENEX_PUSH_SERVICE_URL", BaseAddress.ToString());

                // The parent of the output directory names the build configuration:
                // bin/Debug/net10.0/ gives "Debug". Without trimming the trailing separator,
                // Parent would be net10.0 instead.
                var configuration = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;
                var server = Path.Combine(RepoRoot, "stubs", "Server", "bin", configuration, "net10.0", "BRIRENEX.Server.dll");
                _process = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" --urls {BaseAddress}")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    WorkingDirectory = Path.GetDirectoryName(server)
                });
                // The empty handler keeps reading redirected output, so a full pipe cannot block
                // the server.
                _process.OutputDataReceived += (s, e) => { };
                _process.BeginOutputReadLine();
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { _process.Kill(true); } catch { } };
                // The server counts as ready once a TCP connect to its port succeeds.
                CoreHost.WaitFor(() =>
                {
                    try { using (new TcpClient("127.0.0.1", port)) return true; }
                    catch (SocketException) { return false; }
                }, 30000);
            }
        }

        /// <summary>Calls one of the stand-in's test hooks, e.g. "_stub/reset" or "_stub/expire-tokens".</summary>
        public static void Post(string hook)
        {
            using (var http = new HttpClient())
                http.PostAsync(new Uri(BaseAddress, hook), null).Result.EnsureSuccessStatusCode();
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the output directory to the one holding the solution file. At the
            // filesystem root dir becomes null and the check throws.
            while (!File.Exists(Path.Combine(dir.FullName, "BRIRENEX.Mobile.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}

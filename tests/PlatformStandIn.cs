using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// stubs/iot-platform started by its start script on ports of its own; its output lines are kept for the tests.
    /// </summary>
    public class PlatformStandIn : IDisposable
    {
        /// <summary>
        /// Lines are added from the output event on another thread while tests read them, so every
        /// access locks the list. The list is never cleared, so lines from earlier starts and
        /// earlier tests remain.
        /// </summary>
        private readonly List<string> lines = new List<string>();

        /// <summary>
        /// Each Start replaces this, so Stop and Dispose act only on the latest process.
        /// </summary>
        private Process process;

        public PlatformStandIn()
        {
            ApiPort = FreePort();
            TlsPort = FreePort();
            Start();
            // Routes the default proxy of every WebRequest through the API port; this is
            // process-wide and Dispose does not undo it.
            WebRequest.DefaultWebProxy = new WebProxy("http://localhost:" + ApiPort);
        }

        public int ApiPort { get; }

        public int TlsPort { get; }

        public string Url
        {
            get { return "https://demo.iot-as-http2.cn-shanghai.localhost:" + TlsPort; }
        }

        public static string RepoRoot()
        {
            // Climbs one folder at a time from the test binaries until a folder holding the start
            // script is found.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "iot-platform", "start.sh")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }

        public void Start()
        {
            // The list keeps old output, so Start counts the "listening" lines already present: a
            // first start sees 0 and waits for 2, and a restart after Stop sees 2 and waits for 4.
            int started = Lines().Count(l => l.StartsWith("listening"));
            ProcessStartInfo info = new ProcessStartInfo("bash", Path.Combine(RepoRoot(), "stubs", "iot-platform", "start.sh"));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["API_PORT"] = ApiPort.ToString();
            info.EnvironmentVariables["TLS_PORT"] = TlsPort.ToString();
            process = Process.Start(info);
            // The handler is attached before BeginOutputReadLine starts delivering lines; a null
            // Data marks the end of the stream and is skipped.
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                {
                    lock (lines)
                    {
                        lines.Add(e.Data);
                    }
                }
            };
            process.BeginOutputReadLine();
            Assert.True(WaitFor(() => Lines().Count(l => l.StartsWith("listening")) == started + 2, 20000), "stand-in did not start");
        }

        /// <summary>
        /// SIGTERM: the stand-in sends GOAWAY to every session first; SIGKILL: it just goes away.
        /// </summary>
        public void Stop(string signal)
        {
            Process.Start("kill", "-" + signal + " " + process.Id).WaitForExit();
            process.WaitForExit();
        }

        public List<string> Lines()
        {
            lock (lines)
            {
                // Returns a copy, so callers can enumerate it while output keeps arriving.
                return new List<string>(lines);
            }
        }

        public bool WaitForLine(string line, int milliseconds = 5000)
        {
            // Matches whole lines exactly, not prefixes.
            return WaitFor(() => Lines().Contains(line), milliseconds);
        }

        /// <summary>
        /// Checks the condition first, so a condition that is already true returns at once.
        /// Otherwise each round runs pump, for example Application.DoEvents for a form on this
        /// thread, and then sleeps 20 ms. It returns false only after a failed check once the time
        /// has run out.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds, Action pump = null)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                pump?.Invoke();
                Thread.Sleep(20);
            }
            return true;
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                Stop("TERM");
            }
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}

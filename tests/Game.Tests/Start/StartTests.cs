using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Game.Tests.Start
{
    /// <summary>
    /// The start as README runs it: the server stand-in on a free 127.0.0.1 port, then Player, which puts
    /// DorveRo.Slots.Bootstrap in the scene and runs the engine stand-in's frames until the main view is up.
    /// Both are the solution's own builds (stubs/Server, Player), run as processes beside this test.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void Bootstrap_connects_gets_startup_and_brings_up_the_main_view()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Game.sln")))
                root = Path.GetDirectoryName(root);
            // The same configuration as this test's build, e.g. bin/Debug/net10.0.
            string output = Path.GetRelativePath(Path.Combine(root, "tests", "Game.Tests"), AppContext.BaseDirectory);
            int port = FreePort();
            string prefs = Path.Combine(Path.GetTempPath(), "start-test-prefs-" + port + ".txt");

            var serverLog = new StringBuilder();
            using (var server = Launch(Path.Combine(root, "stubs", "Server", output, "Server.dll"), port.ToString(), serverLog, null))
            {
                try
                {
                    WaitForPort(port);
                    var playerLog = new StringBuilder();
                    using (var player = Launch(Path.Combine(root, "Player", output, "Player.dll"), "3600", playerLog, psi =>
                    {
                        psi.Environment["GAME_SERVER_URL"] = "http://127.0.0.1:" + port + "/mobile/api/";
                        psi.Environment["PLAYERPREFS_PATH"] = prefs;
                        psi.Environment["UNITY_DATA_PATH"] = Path.Combine(root, "001_EvvaRel");
                    }))
                    {
                        Assert.True(player.WaitForExit(180000), "Player did not exit\n" + playerLog);
                        player.WaitForExit();
                        string served;
                        lock (serverLog)
                            served = serverLog.ToString();
                        Assert.True(player.ExitCode == 0, "player:\n" + playerLog + "\nserver:\n" + served);
                        Assert.Contains("GET /mobile/api/startup -> 200", served);
                        Assert.Contains("main view is up", playerLog.ToString());
                    }
                }
                finally
                {
                    server.Kill();
                    File.Delete(prefs);
                }
            }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void WaitForPort(int port)
        {
            for (int i = 0; i < 200; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(50);
                }
            }
            throw new TimeoutException("server stand-in did not listen on " + port);
        }

        static Process Launch(string dll, string argument, StringBuilder log, Action<ProcessStartInfo> setup)
        {
            Assert.True(File.Exists(dll), dll + " is not built");
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            psi.ArgumentList.Add(dll);
            psi.ArgumentList.Add(argument);
            if (setup != null)
                setup(psi);
            var process = new Process { StartInfo = psi };
            process.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }
    }
}

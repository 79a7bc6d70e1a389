using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DorveRo.Network;
using DorveRo.Network.Models;
using UnityEngine;
using Xunit;

namespace Game.Tests.Start
{
    /// <summary>
    /// The start against the server stand-in (the solution's own stubs/Server build, run as a process on a
    /// free 127.0.0.1 port): the client's connection (index, device sign-up, startup) through the game's
    /// NetworkManager on the engine stand-in's frames, and the whole start as README runs it (Player, which
    /// puts DorveRo.Slots.Bootstrap in the scene and runs frames until the main view is up).
    /// </summary>
    [Collection("EngineLoop")]
    public class StartTests
    {
        internal static readonly string Root = FindRoot();
        // The same configuration as this test's build, e.g. bin/Debug/net10.0.
        internal static readonly string Output = Path.GetRelativePath(Path.Combine(Root, "tests", "Game.Tests"), AppContext.BaseDirectory);

        [Fact]
        public void Connect_signs_the_device_up_and_delivers_StartUpInfo()
        {
            WithServer((url, serverLog) =>
            {
                DeviceAuthenticatonProvider.ClearSavedCredentials();
                AuthenticationProviderFactory.RegisterProvider(new DeviceAuthenticatonProvider());
                INetworkManager network = Singleton<INetworkManager, NetworkManager>.Instance;
                network.ClientVersion = "1.0.0.1";
                // The client's own setting points it at the stand-in (LocalNetworkConfig, SlotsNetworkConfig).
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
                network.RootUrl = new SlotsNetworkConfig().GetBaseUrl();
                Assert.Equal(url, network.RootUrl.ToString());
                global::DorveRo.Network.Models.Index index = null;
                StartUpInfo startup = null;
                network.Connect<StartUpInfo>(i => index = i, s => startup = s, ConnectionType.Initial);

                // Frames last at least 1/60 s: 3600 frames give the connection a minute, room for a busy machine.
                Assert.True(EngineLoop.RunUntil(() => startup != null, 3600), "no StartUpInfo\n" + Text(serverLog));
                Assert.NotNull(index.GetPath("Startup"));
                Assert.False(string.IsNullOrEmpty(startup.AccountId));
                Assert.NotNull(startup.Common.Balances);
                // The device password the server issued is kept for the next launch.
                Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("user_password")));
                Assert.True(network.IsConnected);
            });
        }

        [Fact]
        public void Bootstrap_connects_gets_startup_and_brings_up_the_main_view()
        {
            string prefs = Path.Combine(Path.GetTempPath(), "start-test-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
            WithServer((url, serverLog) =>
            {
                var playerLog = new StringBuilder();
                using (var player = Launch(Path.Combine(Root, "Player", Output, "Player.dll"), "7200", playerLog, psi =>
                {
                    psi.Environment["GAME_SERVER_URL"] = url;
                    psi.Environment["PLAYERPREFS_PATH"] = prefs;
                    psi.Environment["UNITY_DATA_PATH"] = Path.Combine(Root, "001_EvvaRel");
                }))
                {
                    Assert.True(player.WaitForExit(300000), "Player did not exit\n" + Text(playerLog));
                    player.WaitForExit();
                    string served = Text(serverLog);
                    Assert.True(player.ExitCode == 0, "player:\n" + Text(playerLog) + "\nserver:\n" + served);
                    Assert.Contains("GET /mobile/api/startup -> 200", served);
                    Assert.Contains("main view is up", Text(playerLog));
                    // ViewManager's own log once the main view has appeared.
                    Assert.Contains("eventId[Load_InitialView]", Text(playerLog));
                }
            });
            File.Delete(prefs);
        }

        static string FindRoot()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Game.sln")))
                root = Path.GetDirectoryName(root);
            return root;
        }

        /// <summary>Runs body with the server stand-in listening; body gets the API URL and the server's log.</summary>
        internal static void WithServer(Action<string, StringBuilder> body)
        {
            int port = FreePort();
            var serverLog = new StringBuilder();
            // No heartbeat: the game's NetworkManager is one per test run, and a heartbeat left running
            // would put requests in the queue of the tests that use it after this one.
            using (var server = Launch(ServerDll, port.ToString(), serverLog,
                psi => psi.Environment["GAME_SERVER_HEARTBEAT_SECONDS"] = "0"))
            {
                try
                {
                    WaitForPort(port);
                    body("http://127.0.0.1:" + port + "/mobile/api/", serverLog);
                }
                finally
                {
                    server.Kill();
                }
            }
        }

        internal static readonly string ServerDll = Path.Combine(Root, "stubs", "Server", Output, "Server.dll");

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static void WaitForPort(int port)
        {
            // Up to a minute: a cold dotnet start of the server can take long on a busy machine. It waits for an
            // answer, not a connect: a connect can land on a listener that the server's start throws away
            // (HttpServer.Start), and a request sent before the new one listens is refused or reset, which the
            // game's NetworkManager does not retry.
            for (int i = 0; i < 1200; i++)
            {
                try
                {
                    using (var http = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                        http.GetAsync("http://127.0.0.1:" + port + "/mobile/api/index").Wait();
                    return;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(50);
                }
            }
            throw new TimeoutException("server stand-in did not answer on " + port);
        }

        /// <summary>A launched process's log as it stands; its output handlers append under the same lock.</summary>
        internal static string Text(StringBuilder log)
        {
            lock (log)
                return log.ToString();
        }

        internal static Process Launch(string dll, string argument, StringBuilder log, Action<ProcessStartInfo> setup)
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

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DorveRo.Network;
using UnityEngine;
using Xunit;

namespace Game.Tests.DorveRo
{
	/// <summary>
	/// NetworkManager against a small HTTP server on 127.0.0.1, with the engine stand-in's frames
	/// driving its coroutines.
	/// </summary>
	[Collection("EngineLoop")]
	public class NetworkManagerTests
	{
		[Fact]
		public void QueuedRequestsGoOutInOrderAndAnOfflineFailureIsRetriedOnceTheServerAnswers()
		{
			Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "dorvero-network-" + Guid.NewGuid() + ".txt"));
			var served = new List<string>();
			int port = FreePort();
			HttpListener listener = Serve(port, "/api/", context =>
			{
				lock (served)
					served.Add(context.Request.Url.AbsolutePath);
				Answer(context, context.Request.Url.AbsolutePath.EndsWith("/refused") ? 500 : 200);
			});

			try
			{
				var network = (NetworkManager)Singleton<INetworkManager, NetworkManager>.Instance;
				network.ClientVersion = "1.0.0";
				var outcome = new List<string>();
				Func<string, Func<Transaction>> get = path => () => new Transaction(RequestBuilder.Get(new Uri(path, UriKind.Relative)), null, false);

				// Three requests at once: one goes out at a time, in the order they were made, and
				// the server's refusal reaches the caller's failure handler.
				network.RootUrl = new Uri("http://127.0.0.1:" + port + "/api/");
				network.StartCoroutine(network.PerformRequest(get("first"), t => outcome.Add("first ok"), t => { outcome.Add("first failed"); return true; }));
				network.StartCoroutine(network.PerformRequest(get("second"), t => outcome.Add("second ok"), t => { outcome.Add("second failed"); return true; }));
				network.StartCoroutine(network.PerformRequest(get("refused"), t => outcome.Add("refused ok"), t => { outcome.Add("refused failed " + t.ErrorCode); return true; }));
				Assert.True(EngineLoop.RunUntil(() => outcome.Count == 3, 3000), string.Join(",", outcome));
				Assert.Equal(new[] { "first ok", "second ok", "refused failed 500" }, outcome);
				lock (served)
					Assert.Equal(new[] { "/api/first", "/api/second", "/api/refused" }, served);

				// No server at the address: the network error handler gets a retry, which succeeds
				// once the address points at the server again.
				outcome.Clear();
				network.RootUrl = new Uri("http://127.0.0.1:" + FreePort() + "/api/");
				Action<Action> retryWhenServerIsBack = retry =>
				{
					outcome.Add("offline");
					network.RootUrl = new Uri("http://127.0.0.1:" + port + "/api/");
					retry();
				};
				network.OnNetworkError += retryWhenServerIsBack;
				try
				{
					network.StartCoroutine(network.PerformRequest(get("again"), t => outcome.Add("again ok"), t => false));
					Assert.True(EngineLoop.RunUntil(() => outcome.Count == 2, 3000), string.Join(",", outcome));
				}
				finally
				{
					network.OnNetworkError -= retryWhenServerIsBack;
				}
				Assert.Equal(new[] { "offline", "again ok" }, outcome);
			}
			finally
			{
				listener.Close();
			}
		}

		// Connect resets the network while a request is still out: the request made after it gets
		// its answer even when that comes back first, and the abandoned one runs no callback.
		[Fact]
		public void ARequestMadeAfterAResetIsAnsweredBeforeTheAbandonedOneComesBack()
		{
			Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "dorvero-network-" + Guid.NewGuid() + ".txt"));
			var slowMayAnswer = new ManualResetEventSlim();
			int port = FreePort();
			HttpListener listener = Serve(port, "/api/", context => ThreadPool.QueueUserWorkItem(_ =>
			{
				if (context.Request.Url.AbsolutePath.EndsWith("/slow"))
					slowMayAnswer.Wait(5000);
				Answer(context, 200);
			}));

			try
			{
				var network = (NetworkManager)Singleton<INetworkManager, NetworkManager>.Instance;
				network.ClientVersion = "1.0.0";
				network.RootUrl = new Uri("http://127.0.0.1:" + port + "/api/");
				var outcome = new List<string>();
				Func<string, Func<Transaction>> get = path => () => new Transaction(RequestBuilder.Get(new Uri(path, UriKind.Relative)), null, false);

				network.StartCoroutine(network.PerformRequest(get("slow"), t => outcome.Add("slow ok"), t => { outcome.Add("slow failed"); return true; }));
				EngineLoop.RunFrames(5);
				network.Reset();
				network.StartCoroutine(network.PerformRequest(get("fast"), t => outcome.Add("fast ok"), t => { outcome.Add("fast failed"); return true; }));
				Assert.True(EngineLoop.RunUntil(() => outcome.Count == 1, 3000), string.Join(",", outcome));
				slowMayAnswer.Set();
				EngineLoop.RunFrames(60);
				Assert.Equal(new[] { "fast ok" }, outcome);
			}
			finally
			{
				slowMayAnswer.Set();
				listener.Close();
			}
		}

		// A slot action's recovery that fails without a request of its own (no game open) restarts the session
		// through the fatal failure, as a failed request of the recovery does, before it reports the failure.
		[Fact]
		public void ASlotActionRecoveryThatFailsWithoutARequestRaisesTheFatalFailure()
		{
			var network = (NetworkManager)Singleton<INetworkManager, NetworkManager>.Instance;
			var outcome = new List<string>();
			Action fatal = () => outcome.Add("fatal");
			network.OnFatalFailure += fatal;
			try
			{
				GameManager.GetInstance().GameID = null;
				DotNetMobileServer.GetInstance().RecoverForSlotGameAction(() => outcome.Add("recovered"), () => outcome.Add("failed"));
				Assert.Equal(new[] { "fatal", "failed" }, outcome);
			}
			finally
			{
				network.OnFatalFailure -= fatal;
			}
		}

		/// <summary>
		/// Serves http://127.0.0.1:port{path} on a thread of its own: each request is handed to answer, until the
		/// listener is closed.
		/// </summary>
		internal static HttpListener Serve(int port, string path, Action<HttpListenerContext> answer)
		{
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + path);
			listener.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
						answer(listener.GetContext());
				}
				catch (HttpListenerException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}) { IsBackground = true }.Start();
			return listener;
		}

		/// <summary>Answers the request with the given status and an empty JSON object.</summary>
		static void Answer(HttpListenerContext context, int status)
		{
			context.Response.StatusCode = status;
			byte[] body = Encoding.UTF8.GetBytes("{}");
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		internal static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}
	}
}

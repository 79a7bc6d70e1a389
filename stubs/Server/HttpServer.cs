// Stands in for the game server's HTTP front (see Program.cs): HttpListener on 127.0.0.1, the client's
// X-HTTP-Method-Override (RequestBuilder.ToUnityCompliant sends every call as POST), JSON in and out, and
// a route table that the *Routes.cs files fill.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public sealed class Request
	{
		public string Method;
		public string Path;
		public NameValueCollection Query;
		public JToken Body;
		public NameValueCollection Headers;
		public Account Account;
		public GroupCollection Args;
		/// <summary>"http://127.0.0.1:port/", the root the server hands out for its own CDN.</summary>
		public string Root;

		public string Arg(string name) { return Args[name].Value; }

		/// <summary>A body field read case-insensitively (the client sends Json.NET's PascalCase).</summary>
		public JToken Field(string name)
		{
			var o = Body as JObject;
			return o == null ? null : o.GetValue(name, StringComparison.OrdinalIgnoreCase);
		}
	}

	public sealed class Response
	{
		public int Status = 200;
		public byte[] Body;
		public string ContentType = "application/json";

		static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			DateTimeZoneHandling = DateTimeZoneHandling.Utc,
			NullValueHandling = NullValueHandling.Ignore,
		};

		public static Response Json(object body, int status = 200)
		{
			return new Response { Status = status, Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body, Settings)) };
		}

		/// <summary>An error in the shape of DorveRo.Network.Models.Error.ErrorResponse plus any flags given.</summary>
		public static Response Error(int status, string message, object flags = null)
		{
			var body = flags == null ? new JObject() : JObject.FromObject(flags);
			body["Message"] = message;
			return Json(body, status);
		}

		public static Response Bytes(byte[] body, string contentType)
		{
			return new Response { Body = body, ContentType = contentType };
		}
	}

	public sealed class Router
	{
		sealed class Route { public string Method; public Regex Pattern; public bool Auth; public Func<Request, Response> Handle; }

		readonly List<Route> routes = new List<Route>();

		/// <summary>pattern: a path with {name} segments, e.g. "mobile/api/games/{game}/spin".</summary>
		public void Add(string method, string pattern, Func<Request, Response> handle, bool auth = true)
		{
			string regex = "^" + Regex.Replace(Regex.Escape(pattern), @"\\\{(\w+)}", "(?<$1>[^/]+)") + "/?$";
			routes.Add(new Route { Method = method, Pattern = new Regex(regex, RegexOptions.IgnoreCase), Auth = auth, Handle = handle });
		}

		public Response Dispatch(Request request, World world)
		{
			bool pathKnown = false;
			foreach (var route in routes)
			{
				var match = route.Pattern.Match(request.Path);
				if (!match.Success) continue;
				pathKnown = true;
				if (!string.Equals(route.Method, request.Method, StringComparison.OrdinalIgnoreCase)) continue;
				request.Args = match.Groups;
				request.Account = world.Authenticate(request.Headers["Authorization"]);
				if (route.Auth && request.Account == null)
					return Response.Error(401, "Not authenticated");
				return route.Handle(request);
			}
			return pathKnown ? Response.Error(405, "Method not allowed") : Response.Error(404, "No route " + request.Path);
		}
	}

	public sealed class HttpServer : IDisposable
	{
		HttpListener listener;
		readonly TextWriter log;
		readonly Router router = new Router();
		public readonly World World = new World();
		public string BaseUrl { get; private set; }

		public HttpServer(int port, TextWriter log)
		{
			this.log = log;
			BaseUrl = "http://127.0.0.1:" + port + "/";
			SessionRoutes.Add(router, World);
			BonusRoutes.Add(router, World);
			MetaRoutes.Add(router, World);
			StoreRoutes.Add(router, World);
			GE2Routes.Add(router, World); // before GameRoutes, whose games/{game}/... routes would take the GE2 games' paths
			GameRoutes.Add(router, World);
			VipRoutes.Add(router, World);
			JackpotRoutes.Add(router, World);
			GambleRoutes.Add(router, World);
			AssetRoutes.Add(router, World);
		}

		/// <summary>
		/// On Linux, HttpListener.Start throws ArgumentNullException when a client connects while it starts (its endpoint
		/// listener accepts that connection before it is set up). The failed listener's socket stays bound and listening,
		/// accepting nothing, until it is collected, which closes it (resetting what queued on it) and lets a new listener
		/// bind the port: so it is collected and a new listener started, which serves every request from then on. A client
		/// whose connect landed on the failed socket took the port for open too early: what it sends before the new
		/// listener is up is refused or reset, so a client waits for an answer, not a connect (StartTests.WaitForPort).
		/// </summary>
		public void Start()
		{
			for (int attempt = 1; ; attempt++)
			{
				listener = new HttpListener();
				listener.Prefixes.Add(BaseUrl);
				try { listener.Start(); break; }
				catch (ArgumentNullException) when (attempt < 10)
				{
					if (log != null) lock (log) log.WriteLine("[server] a client connected while the listener started; starting it again");
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
			}
			new Thread(Loop) { IsBackground = true, Name = "server" }.Start();
		}

		void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			var http = context.Request;
			Response response;
			string method = http.Headers["X-HTTP-Method-Override"] ?? http.HttpMethod;
			string path = http.Url.AbsolutePath.Trim('/');
			try
			{
				string text = new StreamReader(http.InputStream, Encoding.UTF8).ReadToEnd();
				var request = new Request
				{
					Method = method,
					Path = path,
					Query = HttpUtility.ParseQueryString(http.Url.Query),
					Headers = http.Headers,
					Root = BaseUrl,
					Body = string.IsNullOrWhiteSpace(text) || "{[\"".IndexOf(text.TrimStart()[0]) < 0 ? null : JToken.Parse(text),
				};
				lock (World)
					response = router.Dispatch(request, World);
			}
			catch (Exception e)
			{
				response = Response.Error(500, e.GetType().Name + ": " + e.Message);
			}
			try
			{
				context.Response.StatusCode = response.Status;
				context.Response.ContentType = response.ContentType;
				context.Response.Headers["Date"] = DateTime.UtcNow.ToString("R");
				context.Response.ContentLength64 = response.Body.Length;
				context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
				context.Response.Close();
			}
			catch (Exception) { }
			if (log != null)
				lock (log) log.WriteLine("[server] {0} /{1} -> {2}", method.ToUpperInvariant(), path, response.Status);
		}

		public void Dispose()
		{
			if (listener.IsListening) listener.Stop();
			listener.Close();
		}
	}
}

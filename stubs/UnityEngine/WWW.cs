// Stands in for the Unity engine's WWW and WWWForm: a real HTTP request (System.Net.Http) to the URL, GET or
// POST with a form or bytes and headers; the coroutine that yields it resumes when the answer is in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		AssetBundle m_Bundle;
		internal string m_CacheKey;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			Uri uri;
			if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri)) { Fail("<url> malformed"); return; }
			if (uri.IsFile) { Task.Run(() => ReadFile(uri.LocalPath)); return; }
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
				foreach (var h in headers)
				{
					if (postData != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			if (postData != null && request.Content.Headers.ContentType == null)
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			Send(request);
		}

		async void Send(HttpRequestMessage request)
		{
			try
			{
				using (var response = await s_Client.SendAsync(request).ConfigureAwait(false))
				{
					var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					var headers = new Dictionary<string, string>();
					headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_ResponseHeaders = headers;
					m_Bytes = bytes;
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
			m_Done = true;
		}

		void ReadFile(string path)
		{
			try { m_Bytes = File.ReadAllBytes(path); }
			catch (Exception e) { m_Error = "Couldn't open file " + path + ": " + e.Message; }
			m_Done = true;
		}

		void Fail(string error) { m_Error = error; m_Done = true; }

		public override bool keepWaiting { get { return !m_Done; } }
		public string url { get { return m_Url; } }
		public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Only 0 before the answer and 1 after; Unity's WWW reports the fraction downloaded in
		/// between.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF') : ""; } }
		public Dictionary<string, string> responseHeaders { get { return m_ResponseHeaders; } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		/// <summary>
		/// Gives an empty clip named by the URL without decoding the bytes, whereas Unity builds
		/// the clip from the downloaded audio.
		/// </summary>
		public AudioClip audioClip { get { return new AudioClip { name = m_Url }; } }
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bundle == null && m_Done && m_Error == null)
				{
					m_Bundle = AssetBundle.Open(Path.GetFileNameWithoutExtension(new Uri(m_Url).AbsolutePath));
					if (m_CacheKey != null) Caching.s_Cached.Add(m_CacheKey);
				}
				return m_Bundle;
			}
		}
		/// <summary>
		/// Does nothing here: a running request keeps going and still sets its result. Unity's
		/// Dispose aborts a download in progress and frees it.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
		/// <summary>
		/// The encoding is ignored here and UTF-8 is always used, unlike Unity, which escapes the
		/// bytes of the given encoding.
		/// </summary>
		public static string EscapeURL(string s, Encoding e) { return EscapeURL(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
		public static string UnEscapeURL(string s, Encoding e) { return UnEscapeURL(s); }
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url) { m_CacheKey = url + "#" + version }; }
		/// <summary>
		/// The crc is ignored here; Unity checks a non-zero crc against the downloaded bundle and
		/// fails on a mismatch.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return LoadFromCacheOrDownload(url, version); }
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url) { m_CacheKey = url + "#" + hash }; }
		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return LoadFromCacheOrDownload(url, hash); }
	}

	// A form posted as application/x-www-form-urlencoded, or multipart/form-data once it holds binary data.
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, byte[]>> m_Fields = new List<KeyValuePair<string, byte[]>>();
		readonly List<string[]> m_Files = new List<string[]>();
		readonly string m_Boundary = "----" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e) { m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? ""))); m_Files.Add(null); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType = "application/octet-stream")
		{
			m_Fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
			m_Files.Add(new[] { fileName ?? "file.dat", mimeType ?? "application/octet-stream" });
		}

		bool Multipart { get { return m_Files.Any(f => f != null); } }

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> { { "Content-Type", Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded" } };
			}
		}

		public byte[] data
		{
			get
			{
				var ms = new MemoryStream();
				Action<string> write = s => { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
				for (int i = 0; i < m_Fields.Count; i++)
				{
					var entry = m_Fields[i];
					if (!Multipart)
					{
						if (i > 0) write("&");
						write(WWW.EscapeURL(entry.Key) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(entry.Value)));
						continue;
					}
					write("--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + entry.Key + "\"");
					write(m_Files[i] != null ? "; filename=\"" + m_Files[i][0] + "\"\r\nContent-Type: " + m_Files[i][1] + "\r\n\r\n" : "\r\n\r\n");
					ms.Write(entry.Value, 0, entry.Value.Length);
					write("\r\n");
				}
				if (Multipart) write("--" + m_Boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}
}

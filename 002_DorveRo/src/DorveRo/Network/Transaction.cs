/*
 * Wraps one HTTP request, tracks the WWW it runs on, logs its lifecycle through Trace, and reads
 * status, headers and body from it. The constructor subscribes to the builder's Initiated event,
 * so whoever calls OnInitiated with a WWW hands that request to this transaction. Await is a
 * coroutine that yields until that request exists and finishes, then logs failures. GetResponse
 * turns the body into an object through IJsonParser or Newtonsoft.Json. Transaction<TResponse>
 * caches that object and also requires a JSON Content-Type before it counts the call as
 * successful.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;
using UnityEngine;

namespace DorveRo.Network
{
	/// <summary>
	/// Transaction without deserialization.
	/// </summary>
	/// <remarks>Used purely to log requests that are not deserialized.</remarks>
	public class Transaction
	{
		public delegate void CustomRecoveryDelegate(Action onSuccess, Action onFailure);

		public CustomRecoveryDelegate CustomRecovery { get; set; }
		public bool IsAuthenticationRequired { get; set; }
		public IAuthenticationProvider AuthenticationProviderOverride { get; set; }
		public RequestBuilder RequestBuilder { get; private set; }

		protected WWW Request{ get; set; }

		/// <summary>
		/// Takes the first run of three digits in the STATUS header, e.g. "HTTP/1.1 404 Not Found"
		/// gives 404, since "1.1" has no three digits in a row.
		/// </summary>
		private static readonly Regex StatusParser = new Regex(@"(\d\d\d)");
		private static readonly byte[] EmptyBytes = new byte[0];

		public Transaction(RequestBuilder request, CustomRecoveryDelegate customRecovery = null, bool isAuthenticationRequired = true)
		{
			IsAuthenticationRequired = isAuthenticationRequired;
			this.RequestBuilder = request;
			// Builders later derived through ToOverloadedPost, ToUnityCompliant or
			// ToUniWebCompliant copy this handler, so initiating any of them also sets Request
			// here.
			this.RequestBuilder.Initiated += OnRequestStart;
			CustomRecovery = customRecovery;
		}

		/// <summary>
		/// For endpoints that want their path to end in a slash ("strip/", "journey/?journey=X");
		/// the slash is added when the request is sent.
		/// </summary>
		public Transaction(RequestBuilder request, bool useTrailingSlash) : this(request)
		{
			UseTrailingSlash = useTrailingSlash;
		}

		public bool UseTrailingSlash { get; private set; }

		public IEnumerator Await()
		{
			// Waits until OnRequestStart has stored a request; if the builder is never initiated,
			// this coroutine never ends.
			while (Request == null)
			{
				yield return null;
			}
			while (!Request.isDone)
			{
				yield return null;
			}

			// Success is virtual, so for Transaction<TResponse> a finished response without a JSON
			// Content-Type is also logged as a failure.
			if (!Success)
			{
				var method = RequestBuilder.Method.ToString().ToUpper();
				var path = RequestBuilder.Uri.OriginalString;
				if (!Complete)
				{
					Trace.Write(string.Empty, string.Format("network/response/timeout/{0}/{1}", method, path));
					if (Request != null && !string.IsNullOrEmpty(Request.error))
					{
						Trace.Write(Request.error, string.Format("network/response/exception/{0}/{1}", method, path));
					}
				}
				else
				{
					// The failure log gets the raw response bytes, or an empty array when there
					// are none.
					Trace.Write(GetResponseBody() ?? EmptyBytes, string.Format("network/response/failure/{0}/{1}",method, path));
				}
			}
		}

	    public bool IsResponseJson()
	    {
            // Contains lets values with parameters match, e.g. "application/json; charset=utf-8";
            // a missing header counts as not JSON.
            return (GetResponseHeaderValue("Content-Type") ?? String.Empty).Contains("application/json");
	    }

		public virtual TResponse GetResponse<TResponse>() where TResponse : new()
		{
			Trace.Write("start", "perf/Network/Deserialize");

			TResponse result;
			
			// GetResponseBody is null until the request is Complete, so call this only after the
			// request is done.
			var responseBody = GetResponseBody();
			if (typeof(IJsonParser).IsAssignableFrom(typeof(TResponse)))
			{
				var responseString = Encoding.UTF8.GetString(responseBody);
				var json = JSONWrapper.Deserialize(responseString, JSONWrapper.JSONLibrary.MiniJSON_AOTSafe);
				result = (TResponse)Activator.CreateInstance(typeof(TResponse));
				((IJsonParser)result).FromJson(json);
			}
			else
			{			
				string responseString = Encoding.UTF8.GetString(responseBody);
				try
				{								
					// A parse or conversion failure below is caught and yields a freshly
					// constructed TResponse, so callers get an empty object rather than an
					// exception.
					var o = JToken.Parse(responseString);
					
					// Only a JSON object root casts to IDictionary<string, JToken>; for an array
					// root the second trace is skipped.
					TraceResponse(responseString, o as IDictionary<string, JToken>);				
					JsonSerializerSettings settings = new JsonSerializerSettings();
					// The serializer hands this context to TResponse's serialization callbacks,
					// which can then query the whole parsed document by JSON path.
					settings.Context = new StreamingContext(StreamingContextStates.Persistence, new JsonPathQueryable(o));
					result = o.ToObject<TResponse>(JsonSerializer.Create(settings));
				}
				catch (Exception exception)
				{
					result = (TResponse)Activator.CreateInstance(typeof(TResponse));
					Trace.TraceError(exception.Message);
					Trace.TraceError("Error deserializing {0}", responseString);
				}
			}		
			Trace.Write("end", "perf/Network/Deserialize");
			return result;
		}

		protected void TraceResponse(string response, IDictionary<string, JToken> responseContainer)
		{
			var path = string.Format("network/response/success/{0}/{1}", RequestBuilder.Method.ToString().ToUpper(), RequestBuilder.Uri.OriginalString);
			Trace.Write(response, path);
			if (responseContainer != null)
			{
				Trace.Write(responseContainer, path);
			}
		}

        public DateTime? GetResponseDate()
        {
            // Null when the Date header is missing or DateTime.TryParse cannot read it.
            var date = GetResponseHeaderValue("Date");
            DateTime responseDate;
            if (date != null && DateTime.TryParse(date, out responseDate))
                return responseDate;
            
            return null;
        }
        
        public string GetResponseHeaderValue(string name)
		{
			// Request is set only by OnRequestStart, so this needs the request to have been
			// initiated.
			var headers = Request.responseHeaders;
			if (headers != null)
			{
				foreach (var header in headers)
				{
					// Case-insensitive compare; the first matching header wins.
					if (string.Compare(name, header.Key, true) == 0)
					{
						return header.Value;
					}
				}			
			}
			return null;
		}	

		public bool Complete
		{		
			get { return Request != null && Request.isDone; }
		}

		public int? ErrorCode
		{
			get
			{
				if (Complete && !string.IsNullOrEmpty(Request.error))
				{
					// ErrorCode is null unless there is error text and a STATUS header; a header
					// with no three-digit run gives 500.
					var status = GetResponseHeaderValue("STATUS");
					if (!string.IsNullOrEmpty(status))
					{						
						var match = StatusParser.Match(status);						
						return match.Success
						? Int32.Parse(match.Groups[0].Value)
						: 500;
					}
				}
				return null;
			}
		}

		public string ErrorString
		{
			get
			{
				return Complete && !string.IsNullOrEmpty(Request.error) ? Request.error : null;
			}
		}

		public virtual bool Success
		{
			// A finished request with no error text counts as success.
			get { return Complete && string.IsNullOrEmpty(Request.error);}
		}

		protected byte[] GetResponseBody()
		{

			return Complete ? Request.bytes : null;
		}

		private void OnRequestStart(WWW request)
		{
			Request = request;
			
			// Logs the request body, or an empty array for bodyless requests, under a key built
			// from method and path.
			Trace.Write(RequestBuilder.PostData ?? EmptyBytes, string.Format("network/request/{0}/{1}", RequestBuilder.Method.ToString().ToUpper(), RequestBuilder.Uri.OriginalString));
		}

		protected class JsonPathQueryable: IJsonPathQueryable
		{
			private JToken token;

			public JsonPathQueryable(JToken token)
			{
				this.token = token;
			}

			public IJsonPathQueryable Query(string jsonPath)
			{
				// Query returns null, and Query<T> returns default(T), when there is no token or
				// the path selects nothing.
				if (token == null)
				{
					return null;
				}
				JToken o = token.SelectToken(jsonPath);
				if (o == null)
				{
					return null;
				}
				return new JsonPathQueryable(o);
			}

			public T Query<T>(string jsonPath)
			{
				if (token == null)
				{
					return default(T);
				}

				JToken o = token.SelectToken(jsonPath);
				if (o == null)
				{
					return default(T);
				}

				return o.ToObject<T>();
			}
		}		
	}

	public sealed class Transaction<TResponse> : Transaction where TResponse : new()
	{
		TResponse response;

		public Transaction(RequestBuilder request, CustomRecoveryDelegate customRecovery = null, bool isAuthenticationRequired = true) : base(request, customRecovery, isAuthenticationRequired)
		{
		}

		public Transaction(RequestBuilder request, bool useTrailingSlash) : base(request, useTrailingSlash)
		{
		}

		public TResponse Response
		{
			get
			{
				// Deserialized once on first read and reused; read it only after the request has
				// completed.
				if (response == null)
				{
					response = GetResponse<TResponse>();
				}
				return response;
			}
		}

		public override bool Success
		{
			get
			{
				// Adds the JSON Content-Type check to the base completion and error check.
				return base.Success && IsResponseJson();
			}
		}
	}
}

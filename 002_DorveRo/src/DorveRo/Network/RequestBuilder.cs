using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

namespace DorveRo.Network
{
	/// <summary>
	/// Immutable description of one web request; the To* conversions return new builders and copy
	/// the Initiated handlers across, so listeners stay attached.
	/// </summary>
	public class RequestBuilder
	{	
		public IDictionary<string, string> Headers { get; private set; }
		public HttpMethod Method { get; private set; }
		public Uri Uri { get; private set; }
		public byte[] PostData { get; private set; }

		/// <summary>
		/// Initialised with an empty delegate so raising the event needs no null check.
		/// </summary>
		public event InitiatedEventHandler Initiated = delegate{};

		private const string HTTP_METHOD_OVERRIDE_HEADER = "X-HTTP-Method-Override";

		
		/// <summary>
		/// These shared dictionaries are passed by reference into builders, so adding to a
		/// builder's Headers would change every request that uses them.
		/// </summary>
		public static readonly IDictionary<string, string> JsonTypeHeaders = new Dictionary<string, string>
		{
			{"Content-Type", "application/json"},
			{"Accept-Type", "application/json"}
		};

		public static readonly IDictionary<string, string> NoCacheJsonTypeHeaders = new Dictionary<string, string>
		{
			{"Content-Type", "application/json"},
			{"Accept-Type", "application/json"},
			{"Cache-Control", "no-cache"}
		};
		
		/// <summary>
		/// DELETE requests send no body, so only the Accept-Type header is given.
		/// </summary>
		public static readonly Dictionary<string, string> EmptyBodyHeaders = new Dictionary<string, string>
		{
			{"Accept-Type", "application/json"}
		};

		/// <summary>
		/// A single space sent as the body of an otherwise empty POST.
		/// </summary>
		private static readonly byte[] DUMMY_POST_DATA = {(byte)' '};
		
		
		public RequestBuilder(Uri path, IDictionary<string, string> headers) : this(path, headers, HttpMethod.Get, null)
		{ }

		public RequestBuilder(Uri path, IDictionary<string, string> headers, HttpMethod method, byte[] postData)
		{
			Headers = headers;
			Method = method;
			PostData = postData;
			Uri = path;
		}

		public void OnInitiated(WWW request)
		{
			Initiated(request);
		}
		
		public static RequestBuilder Delete(Uri path)
		{
			return new RequestBuilder(path, EmptyBodyHeaders, HttpMethod.Delete, null);
		}

		public static RequestBuilder Post(Uri path)
		{
			return new RequestBuilder(path, JsonTypeHeaders, HttpMethod.Post, null);
		}
		
		public static RequestBuilder Get(Uri path)
		{
			return new RequestBuilder(path, JsonTypeHeaders, HttpMethod.Get, null);
		}
		
		public static RequestBuilder Get(Uri path, IDictionary<string, string> headers)
		{
			return new RequestBuilder(path, headers);
		}

		/// <summary>
		/// IJsonSerializable bodies write their own JSON; any other type goes through Json.NET.
		/// </summary>
		public static RequestBuilder Post<TBody>(Uri path, TBody body)
		{
			var json = string.Empty;
			if (typeof(IJsonSerializable).IsAssignableFrom(typeof(TBody)))
			{
				json = ((IJsonSerializable)body).ToJson();
			}
			else
			{
				json = JsonConvert.SerializeObject(body);
			}

			var postData = Encoding.UTF8.GetBytes(json);
			return new RequestBuilder(path, JsonTypeHeaders, HttpMethod.Post, postData);
		}

		public static RequestBuilder Post<TBody>(Uri path, TBody body, IDictionary<string, string> headers)
		{
			var json = string.Empty;
			if (typeof(IJsonSerializable).IsAssignableFrom(typeof(TBody)))
			{
				json = ((IJsonSerializable)body).ToJson();
			}
			else
			{
				json = JsonConvert.SerializeObject(body);
			}
			
			var postData = Encoding.UTF8.GetBytes(json);
			// The caller's headers win; JSON headers only fill keys the caller left out.
			return new RequestBuilder(path, headers.SupplementedBy(JsonTypeHeaders), HttpMethod.Post, postData);
		}

		public static RequestBuilder PostRawJson(Uri path, string json)
		{
			var postData = Encoding.UTF8.GetBytes(json);
			return new RequestBuilder(path, JsonTypeHeaders, HttpMethod.Post, postData);
		}
		
		/// <summary>
		/// A caller header that repeats Content-Type or Accept-Type replaces the JSON default, as
		/// in the Post overload.
		/// </summary>
		public static RequestBuilder Put<TBody>(Uri path, TBody body, IDictionary<string, string> headers = null)
		{
			IDictionary<string, string> requestHeaders = new Dictionary<string, string>(JsonTypeHeaders);
			if (headers != null)
			{
				foreach (var kvp in headers)
				{
					requestHeaders[kvp.Key] = kvp.Value;
				}
			}

			var json = string.Empty;
			
			if (typeof(IJsonSerializable).IsAssignableFrom(typeof(TBody)))
			{
				json = ((IJsonSerializable)body).ToJson();
			}
			else
			{
				json = JsonConvert.SerializeObject(body);
			}
			
			var postData = Encoding.UTF8.GetBytes(json);
			return new RequestBuilder(path, requestHeaders, HttpMethod.Put, postData);
		}



		/// <summary>
		/// A non-POST is sent as POST with the real verb in the override header, e.g. PUT becomes
		/// POST plus "X-HTTP-Method-Override: PUT". GET is only converted when convertGet is set; a
		/// POST is only copied.
		/// </summary>
		public RequestBuilder ToOverloadedPost(bool convertGet = false)
		{
			//If the following conditions are met, we want to covert the request into an overloaded post - one that includes an override header.
			//  1. If the given httpMethod is a GET we don't send the body
			if (convertGet || (Method != HttpMethod.Get))
			{
				//  2. If the given httpMethod is a POST THEN we don't need to send the override header
				if (Method != HttpMethod.Post)
				{
					//  3. Copy the existing headers and add the method override
					var newHeaders = new Dictionary<string, string>();
					foreach (var header in Headers)
					{
						newHeaders.Add(header.Key,header.Value);
					}
					// The header value is the enum name upper-cased, e.g. Delete gives "DELETE".
					newHeaders.Add(HTTP_METHOD_OVERRIDE_HEADER, Method.ToString().ToUpper());
					return new RequestBuilder(Uri, newHeaders, HttpMethod.Post, PostData) { Initiated = Initiated};
				}

			}
			return new RequestBuilder(Uri, Headers, Method, PostData) { Initiated = Initiated};
		}

		public RequestBuilder ToUnityCompliant()
		{
			// With convertGet set, a GET comes back as a POST, so the GET branch below only
			// matters if the conversion leaves it a GET.
			var request = ToOverloadedPost(true);
			
			// Unity doesn't support GET with any post data, so we convert it
			if (request.Method == HttpMethod.Get && request.PostData != null)
			{
				return new RequestBuilder(request.Uri, request.Headers, request.Method, null) { Initiated = request.Initiated};
			}

			// For some reason, Unity has problems converting empty POST requests to the overloaded version, so just add a space
			if (request.Method == HttpMethod.Post)
			{
				// This covers converted GET and DELETE requests too, since they arrive here as
				// POSTs with no body.
				if (request.PostData == null || request.PostData.Length == 0)
				{
					return new RequestBuilder(request.Uri, request.Headers, request.Method, DUMMY_POST_DATA) { Initiated = request.Initiated};
				}				
			}
			return request;
		}

		/// <summary>
		/// Pads an empty POST body without adding the override header; repeated calls leave an
		/// existing body alone.
		/// </summary>
		public RequestBuilder ToUniWebCompliant()
		{
			if (Method == HttpMethod.Post)
			{
				//Checking for empty or null postData allows you to call the method over and over without double dummy data!
				if (PostData == null || PostData.Length == 0)
				{
					return new RequestBuilder(Uri, Headers, Method, DUMMY_POST_DATA) { Initiated = Initiated};
				}				
			}
			return new RequestBuilder(Uri, Headers, Method, PostData) { Initiated = Initiated};
		}
	}
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads images by URL for the objects that show them, and keeps each finished download so
/// the same URL is not fetched twice (unless the caller asks for a fresh copy, or the entry is
/// removed). A callback is skipped when its target object is gone by the time the image arrives.
/// </summary>
public class WWWImageGet : MonoBehaviour
{
	public delegate void ImageDataCallback(WWW connection, string imageUrl, Texture2D texture);
	public delegate void ImageDataErrorCallback(string imageUrl, string error);

	private static WWWImageGet _instance;

	private readonly Dictionary<string, WWW> downloads = new Dictionary<string, WWW>();

	public static WWWImageGet instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject holder = new GameObject("WWWImageGet");
				DontDestroyOnLoad(holder);
				_instance = holder.AddComponent<WWWImageGet>();
			}
			return _instance;
		}
	}

	public static void GetDataForImageURL(string url, GameObject target, ImageDataCallback onLoaded, ImageDataErrorCallback onFailed, bool useCache = true)
	{
		instance.StartCoroutine(instance.coGetImage(url, target, onLoaded, onFailed, useCache));
	}

	public void RemoveEntryForKey(string url)
	{
		if (url != null)
		{
			downloads.Remove(url);
		}
	}

	/// <summary>
	/// Drops every kept download whose URL contains the given text, e.g. "/rewards/".
	/// </summary>
	public void RemoveEntriesWithKeySubstring(string substring)
	{
		List<string> keys = new List<string>(downloads.Keys);
		foreach (string key in keys)
		{
			if (key.Contains(substring))
			{
				downloads.Remove(key);
			}
		}
	}

	private IEnumerator coGetImage(string url, GameObject target, ImageDataCallback onLoaded, ImageDataErrorCallback onFailed, bool useCache)
	{
		bool hadTarget = target != null;
		WWW connection;
		if (!useCache || url == null || !downloads.TryGetValue(url, out connection))
		{
			if (string.IsNullOrEmpty(url))
			{
				if (onFailed != null)
				{
					onFailed(url, "no image URL");
				}
				yield break;
			}
			connection = new WWW(url);
			yield return connection;
			if (!string.IsNullOrEmpty(connection.error))
			{
				if (onFailed != null && !(hadTarget && target == null))
				{
					onFailed(url, connection.error);
				}
				yield break;
			}
			downloads[url] = connection;
		}

		if (onLoaded != null && !(hadTarget && target == null))
		{
			onLoaded(connection, url, new Texture2D(2, 2));
		}
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DorveRo.Network;

public class RemoteLoadManager : Manager
{
	public const string ASSET_ROOT_URL_KEY = "rootUrl";
	public const string ASSET_ROUTE_KEY = "route";
	public const string ASSET_FILE_KEY = "file";
	public const string ASSET_CRC_KEY = "crc";

	private string rootUrl;

	protected AssetManifest manifestFile;
	protected bool initilized = false;

	public enum eLoadStage
	{
		eLoading,
		eFailure,
		eSuccess
	}

	/// <summary>
	/// Tracks one request: assetId is the manifest key, assetPath and assetName are filled from the
	/// Config entry, and stage and downloader hold the outcome.
	/// </summary>
	public class fileLoadInfo
	{
		public string assetId; // [REQUIRED] asset ID that was requested.
		public string assetExt; // [OPTIONAL] asset extention
		public string assetName; // Name of file
		public string assetPath; // Where that file sits on the server
        public string assetUrl; // Full URL to where file is located
        public uint currentCrc;
		public eLoadStage stage;
		public int retryAttempts;
		public WWW downloader;
		public string errorString = string.Empty; // Contains error message if stage == eFailure

        public fileLoadInfo(string assetId, string assetExt) {
            this.assetId = assetId;
            this.assetExt = assetExt;
        }
	}

	/// <summary>
	/// An entry stays in loadQueue only while its download is in progress. Successful entries move
	/// to loadedFiles, and failed ones are dropped from both lists.
	/// </summary>
	protected List<fileLoadInfo> loadQueue = new List<fileLoadInfo>(); // Queue of files being loaded
	protected List<fileLoadInfo> loadedFiles = new List<fileLoadInfo>(); // List of files that are being managed by the RemoteLoadManager.
	
	public static RemoteLoadManager instance = null;

	public static RemoteLoadManager GetInstance()
	{
		return Manager.GetInstance<RemoteLoadManager>( ref instance );
	}

	public void initilize()
	{
        this.initilized = true;
    }

    /// <summary>
    /// The manifest may arrive after downloads were requested; StartDownload polls until one is set
    /// here.
    /// </summary>
    public void UpdateAssetManifestFromCdn(string rootUrl, AssetManifest manifestFromCdn)
    {
        if (!this.initilized) {
            this.initilize();
        }

        this.rootUrl = rootUrl;
        manifestFile = manifestFromCdn;
    }

    public void LoadAsset(string assetLocation, string assetExt) {
        StartCoroutine(this.coLoadAsset(assetLocation, assetExt));
	}
	
	protected IEnumerator coLoadAsset(string assetLocation, string assetExt)
	{
		// With caching disabled, the request is ignored and nothing is queued.
		if (Caching.enabled == true)
		{
			bool foundAssetInLoadList = false;
            foreach (fileLoadInfo info in loadQueue)
            {
                if (info.assetPath == assetLocation)
                {
                    foundAssetInLoadList = true;
                    break;
                }
            }

            if (foundAssetInLoadList == false)
            {
                // assetLocation doesn't exist in the load list.

                int loadedIndex = -1;

                // Search by assetLocation.
                for (int infoIdx = 0; infoIdx < this.loadedFiles.Count; infoIdx++)
                {
                    // If several loaded entries share the id, the last match is the one removed,
                    // so the old result is dropped before a fresh download is queued.
                    if (this.loadedFiles[infoIdx].assetId == assetLocation)
                        loadedIndex = infoIdx;
                }

                if (loadedIndex != -1)
                {
                    // It exists. Remove it from the list of items to keep track of
                    this.loadedFiles.RemoveAt(loadedIndex);
                }

                fileLoadInfo fileInfo = new fileLoadInfo(assetLocation, assetExt);

                this.loadQueue.Add(fileInfo);

                yield return StartCoroutine(this.StartDownload(fileInfo));
            }
		}

        yield return null;
	}

	protected IEnumerator StartDownload(fileLoadInfo info)
	{      
		// Polls once per frame until UpdateAssetManifestFromCdn has supplied a manifest.
		while (this.manifestFile == null)
		{
			yield return null;	
		}

        if(this.manifestFile.Configs.ContainsKey(info.assetId))
        {
            AssetManifest.Config asset = this.manifestFile.Configs[info.assetId];
            info.assetPath = asset.Route;
            info.assetName = asset.File;

            if(info.assetPath != null  && info.assetName != null)
            {
                // The URL is plain concatenation with no separators added, so rootUrl and Route
                // must carry their own slashes: root "R/", route "cfg/" and file "a.txt" give
                // "R/cfg/a.txt".
                info.assetUrl = rootUrl + info.assetPath + info.assetName;
            }
        }

        if (info.assetUrl != null)
        {
            info.downloader = new WWW(info.assetUrl);
            info.downloader.threadPriority = ThreadPriority.Low;
        }
        else
        {
            // An id missing from Configs is marked as failed and leaves loadQueue.
            Trace.TraceError("Could not load file: " + info.assetId);
            info.stage = RemoteLoadManager.eLoadStage.eFailure;
            this.loadQueue.Remove(info);
            yield break;
        }

		// Yielding the WWW object suspends until the download completes; a downloader already
		// reporting an error skips the wait.
		if (info.downloader.error == null)
		{
			yield return info.downloader;
		}

        // Check for failure URL.
		if (info.downloader == null || string.IsNullOrEmpty(info.downloader.error) == false)
		{
			// The failed entry leaves loadQueue without entering loadedFiles, so a waiting
			// coGetLoadedAsset stops waiting and yields null.
			info.stage = RemoteLoadManager.eLoadStage.eFailure;
			this.loadQueue.Remove(info);
			info.errorString = info.downloader.error;
		}
		else
		{
			info.stage = RemoteLoadManager.eLoadStage.eSuccess;
			this.loadQueue.Remove(info);
			this.loadedFiles.Add(info);
		}

        yield return null;
	}

    /// <summary>
    /// Requests an already loaded asset. Returns the T.
    /// </summary>
    public Coroutine<T> getLoadedAsset<T>(string AssetName) where T : class
    {
        return this.StartCoroutine<T>(coGetLoadedAsset<T>(AssetName));
    }


	/// <summary>
	/// Requests an already loaded asset. Returns the T.
	/// </summary>
	public IEnumerator coGetLoadedAsset<T>( string AssetName ) where T : class
	{
		int instanceCtr = 0;
		T Asset = null;

		instanceCtr++;

		// Waits one frame at a time while the id is queued. The wait ends after success or
		// failure, because both paths remove the entry from the queue.
		while (isFileInLoadQueue(AssetName) == true)
		{
			// Wait until the file is loaded.
			yield return null;
		}
        
        fileLoadInfo info = getLoadedAsset(AssetName);
        if (info != null)
        {
            while (info.stage != RemoteLoadManager.eLoadStage.eSuccess)
            {
                yield return null;
            }
        }

        if (info != null)
        {
            // Only string, Texture2D, AudioClip and byte[] are converted from the download. Any
            // other T, or an id with no loaded entry, yields null.
            if (typeof(T) == typeof(string))
            {
                Asset = info.downloader.text as T;
            }
            else if (typeof(T) == typeof(Texture2D))
            {
                Asset = info.downloader.texture as T;
            }
            else if (typeof(T) == typeof(AudioClip))
            {
                Asset = info.downloader.audioClip as T;
            }
            else if (typeof(T) == typeof(byte[]))
            {
                Asset = info.downloader.bytes as T;
            }
        }

        // The result is delivered as the coroutine's final yielded value rather than as a return
        // value.
        yield return Asset;
	}
		
	public bool isFileInLoadQueue( string AssetName )
	{
		foreach (fileLoadInfo info in this.loadQueue)
		{
			if (info.assetId == AssetName)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns the first loadedFiles entry with that id, or null if none matches.
	/// </summary>
	public fileLoadInfo getLoadedAsset(string assetId)
	{
		foreach (fileLoadInfo info in this.loadedFiles)
		{
			if (info.assetId == assetId)
			{
				return info;
			}
		}

		return null;
	}
}

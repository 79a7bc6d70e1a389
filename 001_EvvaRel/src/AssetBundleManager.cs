using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DorveRo.Network;
using Debug = UnityEngine.Debug;

public class AssetBundleManager : Manager {
    public delegate void AssetLoadedCallback< T >( T obj );
    public delegate void AssetListLoadedCallback< T >( List< T > list );

    const float DEFAULT_BUNDLE_LOAD_TIMEOUT = 60;

    public const string MANIFEST_META_KEY = "meta";
    public const string MANIFEST_BUNDLES_KEY = "bundles";
    public const string MANIFEST_CONFIGS_KEY = "configs";

    public const string BUNDLE_TYPE_KEY = "type";
    public const string BUNDLE_ROOT_URL_KEY = "rootUrl";
    public const string BUNDLE_ROUTE_KEY = "route";
    public const string BUNDLE_FILE_KEY = "file";
    public const string BUNDLE_CRC_KEY = "crc";
    public const string BUNDLE_FOLDER_CRC_KEY = "folderCrc";
    public const string BUNDLE_FILES_KEY = "files";

    // Bundle types
    public const string BUNDLE_TYPE_RESOURCE	= "resource";
    public const string BUNDLE_TYPE_SYSTEM 		= "system";
    public const string BUNDLE_TYPE_INCLUDED 	= "included";
    public const string BUNDLE_TYPE_CDN 		= "cdn";
    public const string BUNDLE_TYPE_EXCLUDED 	= "excluded";

    class AssetBundleLoadInfo {
        public string bundleName;
        public string bundleUrl;
        public Hash128 bundleHash;
        public bool loadAfterCached;
        public bool persistent;
        public bool bypassLoadQueue;
        public float lastKnownProgress;

        public WWW downloader;
        public AssetBundleCreateRequest creator;

        public AssetBundleLoadInfo( string bundleName, string bundleUrl, Hash128 bundleHash, bool loadAfterCached, bool persistent, bool bypassLoadQueue = false ) {
            this.bundleName = bundleName;
            this.bundleUrl = bundleUrl;
            this.bundleHash = bundleHash;
            this.loadAfterCached = loadAfterCached;
            this.persistent = persistent;
            this.bypassLoadQueue = bypassLoadQueue;
            this.lastKnownProgress = 0f;
        }
    }

    class AssetBundleRef {
        public string url;
        public Hash128 hash;
        public AssetBundle assetBundle;
        public bool persistent;
        public bool shouldUnload;
        public uint loadingCount;

        public AssetBundleRef( string url, Hash128 hash, AssetBundle assetBundle, bool persistent ) {
            this.url = url;
            this.hash = hash;
            this.assetBundle = assetBundle;
            this.persistent = persistent;
        }
    }

    static AssetBundleManager instance;
    Queue< AssetBundleLoadInfo > bundleLoadQueue;
    bool queuedBundleLoadInProgress;
    Dictionary< string , AssetBundleRef > loadedBundles;
    Dictionary< string , AssetBundleLoadInfo > loadingBundles;
    List< string > queuedBundles;
    List< string > failedBundles;

    Dictionary< String , object > manifest = null;
    public string manifestHash { get; private set; }
    public string manifestDate { get; private set; }

    static string BUNDLES_BASE_FOLDER = "Bundles";
    static string MANIFEST_FILENAME_ROOT = "AssetManifest";
    static string PLATFORM_TYPE = "Android";
    static string CLIENT_MANIFEST_PATH = BUNDLES_BASE_FOLDER
                                         + "/" + MANIFEST_FILENAME_ROOT
                                         + "-" + PLATFORM_TYPE;

    static string PLAYER_PREFS_FAILED_BUNDLE_LOADS = "FailedBundleLoads";

    public static AssetBundleManager GetInstance() {
        return GetInstance< AssetBundleManager >( ref instance );
    }

    protected override void Initialize() {
        this.bundleLoadQueue = new Queue< AssetBundleLoadInfo >();
        this.queuedBundles = new List< string >();
        this.loadingBundles = new Dictionary< string , AssetBundleLoadInfo >();
        this.loadedBundles = new Dictionary< string , AssetBundleRef >();
		this.failedBundles = new List<string>();
		
		string failedBundlesString = PlayerPrefs.GetString( PLAYER_PREFS_FAILED_BUNDLE_LOADS, null );
		if( string.IsNullOrEmpty( failedBundlesString ) == false ) {
			List< object > failedBundlesList = (List<object>)JSONWrapper.Deserialize( failedBundlesString, JSONWrapper.JSONLibrary.MiniJSON );
			foreach( object failedBundle in failedBundlesList ) {
				PSLog.LogWarning( this, "Adding previously failed bundle[" + (string)failedBundle + "] from PlayerPrefs to failedBundles" );
				this.failedBundles.Add( (string)failedBundle );
			}
		}

        TextAsset clientManifestText = Resources.Load( CLIENT_MANIFEST_PATH ) as TextAsset;
        if( clientManifestText == null ) {
            PSLog.LogError( this, "Unable to read bundle manifest[" + CLIENT_MANIFEST_PATH + "]!", true );
            return;
        }

        manifest = JSONWrapper.Deserialize( clientManifestText.ToString(), JSONWrapper.JSONLibrary.MiniJSON ) as Dictionary< String , object >;
        Dictionary< String , object > manifestBundles = manifest[ MANIFEST_BUNDLES_KEY ] as Dictionary< String , object >;
        foreach( KeyValuePair< string , object > bundle in manifestBundles ) {
            Dictionary< string , object > bundleData = bundle.Value as Dictionary< string , object >;
            if( ( string )bundleData[ BUNDLE_TYPE_KEY ] == BUNDLE_TYPE_SYSTEM || ( string )bundleData[ BUNDLE_TYPE_KEY ] == BUNDLE_TYPE_INCLUDED ) {
                bundleData[ BUNDLE_ROOT_URL_KEY ] = GetStreamingAssetsBundleFolder();
            }
        }

        if( manifest == null ) {
            PSLog.LogError( this, "Unable to parse bundle manifest!", true );
        }

        this.manifestHash = String.Empty;
        this.manifestDate = String.Empty;
    }

    private bool IsBundleOfType( string bundleName, string bundleType ) {
        Dictionary< String , object > manifestBundles = manifest[ MANIFEST_BUNDLES_KEY ] as Dictionary< String , object >;
        if( manifestBundles == null ) {
            PSLog.LogError( this, "Unable to find 'bundles' tag in manifest!", true );
        } else {
            foreach( KeyValuePair< string , object > bundle in manifestBundles ) {
                if( string.Compare( bundleName, bundle.Key.ToLower(), true ) == 0 ) {
                    Dictionary< string , object > bundleData = bundle.Value as Dictionary< string , object >;
                    return string.Compare( bundleData[ BUNDLE_TYPE_KEY ] as string, bundleType, true ) == 0;
                }
            }
        }

        return false;
    }

    private string GetBundleType( string bundleName ) {
        Dictionary< String , object > manifestBundles = manifest[ MANIFEST_BUNDLES_KEY ] as Dictionary< String , object >;
        if( manifestBundles == null ) {
            PSLog.LogError( this, "Unable to find 'bundles' tag in manifest!", true );
        } else {
            foreach( KeyValuePair< string , object > bundle in manifestBundles ) {
                if( string.Compare( bundleName, bundle.Key.ToLower(), true ) == 0 ) {
                    Dictionary< string , object > bundleData = bundle.Value as Dictionary< string , object >;
                    return bundleData[ BUNDLE_TYPE_KEY ] as string;
                }
            }
        }

        return null;
    }

    private bool IsResourceBundleInternal( string bundleName ) {
        return IsBundleOfType( bundleName, BUNDLE_TYPE_RESOURCE );
    }

    private bool IsSystemBundleInternal( string bundleName ) {
        return IsBundleOfType( bundleName, BUNDLE_TYPE_SYSTEM );
    }

    private bool IsIncludedBundleInternal( string bundleName ) {
        return IsBundleOfType( bundleName, BUNDLE_TYPE_INCLUDED );
    }

    private bool IsLocalBundleInternal( string bundleName ) {
        return IsResourceBundleInternal( bundleName ) || IsSystemBundleInternal( bundleName ) || IsIncludedBundleInternal( bundleName );
    }

    private AssetBundleLoadInfo GetAssetBundleLoadInfo( string bundleName, bool loadAfterCached = false, bool persistent = false, bool bypassLoadQueue = false ) {
        if( manifest == null ) {
            Trace.TraceError("Asset bundle manifest is null, something went really wrong!");
            return null;
        }

        Dictionary< String , object > manifestBundles = manifest[ MANIFEST_BUNDLES_KEY ] as Dictionary< String , object >;
        if( manifestBundles == null ) {
            Trace.TraceError("Unable to find 'bundles' tag in manifest!");
        } else {
            bool requiredKeysAreMissing = true;
            foreach( KeyValuePair< string , object > bundle in manifestBundles ) {
                if( string.Compare (bundleName, bundle.Key, true ) == 0 ) {
                    Dictionary< string , object > bundleData = bundle.Value as Dictionary< string , object >;
                    if( bundleData == null ) {
                        Trace.TraceWarning("Unable to find a bundle object associated with the key: " + bundleName );
                        break;
                    }

                    if( bundleData.ContainsKey( BUNDLE_ROOT_URL_KEY ) && bundleData.ContainsKey( BUNDLE_ROUTE_KEY ) && bundleData.ContainsKey( BUNDLE_FILE_KEY ) ) {
                        if( bundleData.ContainsKey( BUNDLE_CRC_KEY ) || !requiredKeysAreMissing ) {
                            return new AssetBundleLoadInfo( bundleName,
                                                            ( bundleData[ BUNDLE_ROOT_URL_KEY ] as string )
                                                            + ( bundleData[ BUNDLE_ROUTE_KEY ] as string )
                                                            + ( bundleData[ BUNDLE_FILE_KEY ] as string ),
                                                            Hash128.Parse( bundleData.ContainsKey( BUNDLE_CRC_KEY ) ? bundleData[ BUNDLE_CRC_KEY ] as string : "0" ),
                                                            loadAfterCached,
                                                            persistent,
                                                            bypassLoadQueue );
                        }
                    }

                    // If we arrived here, then we had missing keys in our bundle manifest
                    Trace.TraceError("Unable to create AssetBundleLoadInfo for bundle[" + bundleName + "] due to missing key. " + Environment.NewLine +
                                     "  BUNDLE_ROOT_URL_KEY: " + bundleData.ContainsKey( BUNDLE_ROOT_URL_KEY ) + Environment.NewLine +
                                     "  BUNDLE_ROUTE_KEY: " + bundleData.ContainsKey( BUNDLE_ROUTE_KEY ) + Environment.NewLine +
                                     "  BUNDLE_FILE_KEY: " + bundleData.ContainsKey( BUNDLE_FILE_KEY ) + Environment.NewLine +
                                     "  BUNDLE_CRC_KEY: " + bundleData.ContainsKey( BUNDLE_CRC_KEY ) );

                    return null;
                }
            }        
        }

        Trace.TraceWarning("Unable to find AssetBundle load info for bundleName[" + bundleName + "]");

        return null;
    }

    private bool IsBundleInLoadQueue( string bundleName ) {
        foreach( AssetBundleLoadInfo bundle in bundleLoadQueue ) {
            if( string.Compare( bundleName, bundle.bundleName, true ) == 0 ) {
                return true;
            }
        }

        return false;
    }

    Coroutine WaitForBundleCoroutine( string bundleName, bool loadAfterCached, bool persistent, bool bypassLoadQueue, Action< int > progressCallback, Action< bool > loadedCallback, float timeout = DEFAULT_BUNDLE_LOAD_TIMEOUT ) {
        return StartCoroutine( WaitForBundleInternal( bundleName, loadAfterCached, persistent, bypassLoadQueue, progressCallback, loadedCallback, timeout ) );
    }

    IEnumerator WaitForBundleInternal( string bundleName, bool loadAfterCached, bool persistent, bool bypassLoadQueue, Action< int > progressCallback, Action< bool > loadedCallback, float timeout = DEFAULT_BUNDLE_LOAD_TIMEOUT ) {
        while( string.IsNullOrEmpty( manifestHash ) ) {
            yield return null;
        }

        // wait for our bundle to be done
        float startTime = TimeManager.GetInstance().RealTime;
        if( !IsBundleDownloading( bundleName ) ) {
            // not downloading .. start it downloading.
            if( !IsBundleCached( bundleName ) ) {
                StartBundleDownloadIfRequired( bundleName, loadAfterCached, persistent, bypassLoadQueue );
            } else {
                LoadBundleIfRequired( bundleName, persistent, bypassLoadQueue );
            }
            while( queuedBundles.Contains( bundleName ) && (TimeManager.GetInstance().RealTime - startTime) < timeout ) {
                if( Time.timeScale > 0 ) {
                    yield return new WaitForSeconds(0.05f);
                } else {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        int progress = 0;
        int lastProgress = -1;
        bool bundleExists = DoesBundleExist( bundleName );
        bool bundleLoadFail = DidBundleLoadFail( bundleName );
        bool isBundleLoaded = IsBundleLoaded( bundleName );
        bool isBundleCached = IsBundleCached( bundleName );
        float elapsedTime = TimeManager.GetInstance().RealTime - startTime;
        bool isTimedOut = elapsedTime > timeout;
        while( bundleExists && !bundleLoadFail && ( !(loadAfterCached ? isBundleLoaded : isBundleCached) ) && progress >= 0 && !isTimedOut ) {
            yield return null;
            progress = GetBundleDownloadProgress( bundleName );
            if( progress >= 0 && progress != lastProgress && progressCallback != null ) {
                progressCallback( progress );
            }
            bundleLoadFail = DidBundleLoadFail( bundleName );
            isBundleLoaded = IsBundleLoaded( bundleName );
            isBundleCached = IsBundleCached( bundleName );
            elapsedTime = TimeManager.GetInstance().RealTime - startTime;
            isTimedOut = elapsedTime > timeout;
        }

        if( !bundleExists || bundleLoadFail || ( !( loadAfterCached ? isBundleLoaded : isBundleCached ) ) || isTimedOut ) {
            Trace.TraceInformation( String.Format( "WaitForBundleInternal: Bundle load attempt encountered an error: bundleName[{0}] doesBundleExist[{1}] didBundleLoadFail[{2}] loadAfterCached[{3}] isBundleLoaded[{4}] isBundleCached[{5}] timeout[{6}] elapsedTime[{7}]", 
                                   bundleName, bundleExists, bundleLoadFail, loadAfterCached, isBundleLoaded, isBundleCached, timeout, elapsedTime ) );
        }

        if( loadedCallback != null ) {
            loadedCallback( bundleExists && !bundleLoadFail && ( loadAfterCached ? isBundleLoaded : isBundleCached ) && !isTimedOut );
        }
    }

    Coroutine WaitForBundlesCoroutine( List< string > bundleNames, bool loadAfterCached, bool persistent, bool bypassLoadQueue, Action< int > progressCallback, Action< bool > loadedCallback, float timeout = DEFAULT_BUNDLE_LOAD_TIMEOUT ) {
        return StartCoroutine( WaitForBundlesInternal( bundleNames, loadAfterCached, persistent, bypassLoadQueue, progressCallback, loadedCallback, timeout ) );
    }

    IEnumerator WaitForBundlesInternal( List< string > bundleNames, bool loadAfterCached, bool persistent, bool bypassLoadQueue, Action< int > progressCallback, Action< bool > loadedCallback, float timeout = DEFAULT_BUNDLE_LOAD_TIMEOUT ) {
        yield return null;

        if( !AreBundlesDownloading( bundleNames ) ) {
            if( !AreBundlesCached( bundleNames ) ) {
                StartBundleDownloadsIfRequired( bundleNames, loadAfterCached, persistent, bypassLoadQueue );
            } else {
                LoadBundlesIfRequired( bundleNames, persistent, bypassLoadQueue );
            }
        }

        int progress = 0;
        int lastProgress = -1;
        float startTime = TimeManager.GetInstance().RealTime;

        // filter out cached paths to pass into our GetDownloadsProgress
        List < String > uncachedBundles = new List<String>();
        foreach ( string bundle in bundleNames ) {
            if ( !IsBundleCached( bundle ) ) {
                uncachedBundles.Add(bundle);
            }
        }
        while( DoBundlesExist( bundleNames ) && !DidBundleLoadsFail( bundleNames ) && ( !( loadAfterCached ? AreBundlesLoaded( bundleNames ) : AreBundlesCached( bundleNames ) ) ) && progress >= 0 && ( TimeManager.GetInstance().RealTime - startTime ) < timeout ) {
            yield return null;
            progress = GetBundleDownloadsProgress( uncachedBundles );
            if( progress >= 0 && progress != lastProgress && progressCallback != null ) {
                progressCallback( progress );
            }
        }

        bool shouldCallLoadedCallback = loadedCallback != null && ( ( loadedCallback.Target is IDestroyable ) ? ( ( IDestroyable ) loadedCallback.Target ).IsDestroyed() == false : true );
        if( shouldCallLoadedCallback ) {
            loadedCallback( DoBundlesExist( bundleNames ) && !DidBundleLoadsFail( bundleNames ) && ( loadAfterCached ? AreBundlesLoaded( bundleNames ) : AreBundlesCached( bundleNames ) ) && ( TimeManager.GetInstance().RealTime - startTime ) < timeout );
        }
    }

    Coroutine GetAssetsFromBundleCoroutine<T>( string bundleName, List< string > assetLocations, AssetListLoadedCallback< T > callback, bool forceBundleLoad = false, bool persistent = false, bool bypassLoadQueue = false, bool logMissingAssetError = true ) where T: UnityEngine.Object {
        return StartCoroutine( GetInstance().GetAssetsInList< T >( bundleName, assetLocations, callback, forceBundleLoad, persistent, bypassLoadQueue, logMissingAssetError ) );
    }

    IEnumerator GetAssetsInList< T >( string bundleName, List< string > assetLocations, AssetListLoadedCallback< T > callback, bool forceBundleLoad, bool persistent = false, bool bypassLoadQueue = false, bool logMissingAssetError = true ) where T: UnityEngine.Object {
        List< T > loadedAssets = new List< T >();
        foreach( string assetPath in assetLocations ) {
            yield return StartCoroutine( this.GetAssetFromBundleHelper< T >( bundleName, assetPath, ( T obj ) => { loadedAssets.Add( obj ); }, forceBundleLoad, persistent, bypassLoadQueue, logMissingAssetError ) );
        }

        if( callback != null ) {
            callback( loadedAssets );
        }
    }

    Coroutine GetAssetFromBundleCoroutine< T >( string bundleName, string assetPath, AssetLoadedCallback< T > callback, bool forceBundleLoad = false, bool persistent = false, bool bypassLoadQueue = false, bool logMissingAssetError = true ) where T: UnityEngine.Object {
        try {
            return StartCoroutine( GetInstance().GetAssetFromBundleHelper< T >( bundleName, assetPath, callback, forceBundleLoad, persistent, bypassLoadQueue, logMissingAssetError ) );
        } catch( Exception ex ) {
            EventManager.OnAssetBundleError( bundleName, assetPath, "Unable to load asset: bundle[" + bundleName + "] path[" + assetPath + "]: " + ex );
            throw;
        }
    }

    IEnumerator GetAssetFromBundleHelper< T >( string bundleName, string assetPath, AssetLoadedCallback< T > callback, bool forceBundleLoad = false, bool persistent = false, bool bypassLoadQueue = false, bool logMissingAssetError = true ) where T: UnityEngine.Object {
        string assetBasePath = "Bundles/" + bundleName + "/";
        bundleName = bundleName.ToLower();
        string bundleType = GetBundleType( bundleName );

        string assetPathExt = assetPath + GetFileExtention( typeof(T) );

        if( IsResourceBundle( bundleName ) ) {
            yield return null;

            ResourceRequest request = coLoadAssetFromResources< T >( bundleName, assetPath, assetPathExt, assetBasePath );
            yield return request;

            T returnAsset = null;
            if( request.isDone ) {
                returnAsset = request.asset as T;
            }

            ProcessCallback< T >( callback, returnAsset, bundleName, bundleType, assetPath );
        } else {
            assetPathExt = "Assets/Bundles/" + bundleName + "/" + assetPathExt;

            AssetBundleManager abm = GetInstance();
            bool bundleLoaded = IsBundleLoadedInternal( bundleName );
            if( forceBundleLoad ) {
                if( !bundleLoaded ) {
                    yield return WaitForBundleCoroutine( bundleName, true, persistent, bypassLoadQueue, null, delegate( bool success ) { bundleLoaded = success; }, DEFAULT_BUNDLE_LOAD_TIMEOUT );
                } else if( !IsSystemBundleInternal( bundleName ) ) {
                    AssetBundleRef assetRef = abm.loadedBundles[bundleName];
                    assetRef.persistent = persistent;
                }
            }

            if( !bundleLoaded ) {
                EventManager.OnAssetBundleError( bundleName, assetPathExt, "Attempt to load asset prior to bundle being loaded: bundle[" + bundleName + "] bundleType[" + bundleType + "] path[" + assetPathExt + "]" );
                yield break;
            }

            if( abm.IsAssetInBundle( bundleName, assetPathExt ) == false ) {
                EventManager.OnAssetBundleError( bundleName, assetPathExt, "Manifest did not contain entry for asset: bundle[" + bundleName + "] bundleType[" + bundleType + "] path[" + assetPathExt + "]" );
                yield break;
            }

            AssetBundleRef abRef = abm.loadedBundles[bundleName];
            AssetBundle ab = abRef.assetBundle;
            if( ab == null ) {
                EventManager.OnAssetBundleError( bundleName, assetPathExt, "Invalid cached bundle: bundle[" + bundleName + "] bundleType[" + bundleType + "]" );
                yield break;
            }

            if( ab.Contains( assetPathExt ) == false ) {
                if( typeof(T) == typeof(AudioClip) && ab.Contains( assetPathExt = assetPathExt.Replace( ".mp3", ".aif" ) ) ) {
                    // asset has been updated to use "aif"
                } else {
                    if( logMissingAssetError ) {
                        EventManager.OnAssetBundleError( bundleName, assetPathExt, "Bundle does not contain asset: bundle[" + bundleName + "] bundleType[" + bundleType + "] path[" + assetPathExt + "]" );
                    }
                    yield break;
                }
            }

            abRef.loadingCount++;
            T asset = ab.LoadAsset( assetPathExt, typeof(T) ) as T;
            if( asset == null ) {
                EventManager.OnAssetBundleError( bundleName, assetPathExt, string.Format( "Unable to cast asset to type: {0}, bundle[{1}], bundleType[{2}], path[{3}]", typeof(T), bundleName, bundleType, assetPathExt ) );
            } else {
                yield return null;
                ProcessCallback< T >( callback, asset, bundleName, bundleType, assetPath );
            }
            abRef.loadingCount--;

            if( abRef.shouldUnload && abRef.loadingCount == 0 ) {
                AssetBundleManager.UnloadBundle( bundleName );    
            }
        }
    }

    void ProcessCallback< T >( AssetLoadedCallback< T > callback, T returnAsset, string bundleName, string bundleType, string assetPath ) where T : UnityEngine.Object {
        if( callback == null ) {
            return;
        }

        if( callback.Target == null ) {
            Trace.TraceError( "Cannot call ProcessCallback for asset[" + returnAsset + "] bundle[" + bundleName + "] bundleType[" + bundleType + "] assetPath[" + assetPath + "]: Callback.Target is null" );
            return;
        }

        if( callback.Target is IDestroyable && ( ( IDestroyable )callback.Target ).IsDestroyed() == true ) {
            Trace.TraceError( "Cannot call ProcessCallback for asset[" + returnAsset + "] bundle[" + bundleName + "] bundleType[" + bundleType + "] assetPath[" + assetPath + "]: Callback.Target.IsDestroyed() is true" );
            return;
        }

        try {
            if( callback != null && ( ( callback.Target is IDestroyable ) ? ( ( IDestroyable ) callback.Target ).IsDestroyed() == false : true ) ) {
                callback( returnAsset );
            }
        } catch( Exception e ) {
            Trace.TraceError( "Exception during AssetBundleManager.ProcessCallback for asset[" + returnAsset + "] bundle[" + bundleName + "] bundleType[" + bundleType + "] assetPath[" + assetPath + "]: " + e.Message + e.StackTrace );
        }
    }

    ResourceRequest coLoadAssetFromResources< T >( string assetName, string assetPath, string assetPathExt, string assetBasePath ) where T: UnityEngine.Object {
        string assetExt = Path.GetExtension( assetPath );
        if( !string.IsNullOrEmpty( assetExt ) ) {
            assetPath = assetPath.Substring( 0, assetPath.Length - assetExt.Length );
        }
        ResourceRequest resourceRequest = Resources.LoadAsync( assetBasePath + assetPath, typeof(T) );
        return resourceRequest;
    }

    private bool IsBundleCachedInternal( string bundleName ) {
        bool isCached = false;
        bundleName = bundleName.ToLower();

        if( !IsLocalBundleInternal( bundleName ) ) {
            AssetBundleLoadInfo abli = GetAssetBundleLoadInfo( bundleName );
            if( abli != null ) {
                Hash128 hash = abli.bundleHash;
                isCached = !IsBundleDownloading( bundleName ) && !DidBundleLoadFail( bundleName )
                    && Caching.IsVersionCached( abli.bundleUrl, hash );
            }
        } else {
            isCached = true;
        }

        return isCached;
    }

    public static bool doesAssetBundleLoadInfoExist(string bundleName) {
        AssetBundleLoadInfo ablInfo = AssetBundleManager.GetInstance().GetAssetBundleLoadInfo(bundleName);
        if( ablInfo != null ) {
            return true;
        }
        return false;
    }

    private bool IsBundleLoadedInternal( string bundleName ) {
        if( string.IsNullOrEmpty( bundleName ) ) {
            Trace.TraceError( "Bundle name was null or empty while checking for IsBundleLoadedInternal" );
            return false;
        }

        bundleName = bundleName.ToLower();

        if( IsResourceBundleInternal( bundleName ) ) {
            return true;
        }

        AssetBundleRef assetRef = null;
        return loadedBundles.TryGetValue( bundleName, out assetRef );
    }

    public void SetBundleRefPersistence( string bundleName, bool isPersistent ) {
        AssetBundleRef assetRef = null;

        if( string.IsNullOrEmpty( bundleName ) ) {
            Trace.TraceError( "Can't retrieve bundle with empty or missing name" );
            return;
        }

        if( !IsResourceBundleInternal( bundleName ) && !IsSystemBundleInternal( bundleName ) ) {
            loadedBundles.TryGetValue( bundleName, out assetRef );

            if( assetRef != null ) {
                assetRef.persistent = isPersistent;
            }
        }
    }

    private bool BundleExists( string bundleName ) {
        if( IsResourceBundleInternal( bundleName ) ) {
            return true;
        }

        AssetBundleLoadInfo abli = GetAssetBundleLoadInfo( bundleName );
        if( abli == null ) {
            return false;
        }

        Dictionary< string , object > manifestBundles = manifest[ MANIFEST_BUNDLES_KEY ] as Dictionary< String , object >;
        return manifestBundles.ContainsKey( bundleName );
    }

    private void AddBundleToLoadQueue( AssetBundleLoadInfo abli ) {
        if( abli != null ) {
            if( IsBundleCached( abli.bundleName ) || IsBundleLoadedInternal( abli.bundleName ) ) {
                AssetBundleRef cachedBundle;
                if( loadedBundles.TryGetValue( abli.bundleName, out cachedBundle ) ) {
                    if( cachedBundle == null ) {
                        Trace.TraceError( "Found bundle[" + abli.bundleName + "] containing null AssetBundleRef!" );
                    } else if( cachedBundle.shouldUnload == true ) {
                        cachedBundle.shouldUnload = false;
                    }
                }
            }

            if( ( !abli.loadAfterCached && !IsBundleCached( abli.bundleName ) )
                || ( abli.loadAfterCached && !IsBundleLoadedInternal( abli.bundleName ) ) ) {
                queuedBundles.Add( abli.bundleName );
				if( abli.bypassLoadQueue ) {
                    if( loadingBundles.ContainsKey( abli.bundleName ) ) {
                        loadingBundles[ abli.bundleName ] = abli;
                    } else {
                        loadingBundles.Add( abli.bundleName, abli );
                    }
					StartCoroutine( DownloadBundle( abli ) );
				} else {
                    this.bundleLoadQueue.Enqueue( abli );
                    CheckBundleLoadQueue();
                }
            }
        } else {
            Trace.TraceWarning( "Couldn't add bundle to load queue, AssetBundleInfo object was null!" );
        }
    }

    private void CheckBundleLoadQueue() {
        if( !queuedBundleLoadInProgress && bundleLoadQueue.Count > 0 ) {
            AssetBundleLoadInfo abli = bundleLoadQueue.Peek();
            if( abli == null ) {
                bundleLoadQueue.Dequeue();
                return;
            }

            if( !abli.loadAfterCached && IsBundleCached( abli.bundleName ) ) {
                PSLog.Log( this, "Bundle[" + abli.bundleName + "] url[" + abli.bundleUrl + "] is already downloaded" );

                bundleLoadQueue.Dequeue();
                CheckBundleLoadQueue();
            } else if( abli.loadAfterCached && IsBundleLoadedInternal( abli.bundleName ) ) {
                PSLog.Log( this, "Bundle[" + abli.bundleName + "] url[" + abli.bundleUrl + "] is already loaded" );

                bundleLoadQueue.Dequeue();
                CheckBundleLoadQueue();
            } else if( !queuedBundleLoadInProgress && !IsBundleLoadedInternal( abli.bundleName )) {
                queuedBundleLoadInProgress = true;
                this.loadingBundles.Add( abli.bundleName, abli );
                StartCoroutine( DownloadBundle( abli ) );
            }
        }
    }

    private IEnumerator DownloadBundle( AssetBundleLoadInfo abli ) {
        yield return null;

        if( Caching.enabled ) {
            while( !Caching.ready ) {
                PSLog.Log( this, "Waiting until cache is ready." );
                yield return null;
            }

			if( failedBundles.Contains( abli.bundleName ) ) {
				PSLog.LogWarning( this, "Removing previously failed bundle[" + abli.bundleName + "] from failedBundles for new load attempt" );
				failedBundles.Remove( abli.bundleName );
			}
			
            if ( queuedBundles.Contains( abli.bundleName ) ) {
                queuedBundles.Remove( abli.bundleName );
            }
            AssetBundle cachedAssetBundle = null;
            if( this.IsLocalBundleInternal( abli.bundleName ) && Application.platform != RuntimePlatform.Android
#if UNITY_WSA
                && Application.platform != RuntimePlatform.WP8Player
#endif // UNITY_WSA
#if UNITY_WP_8_1
                && Application.platform != RuntimePlatform.WSAPlayerARM
#endif // UNITY_WP_8_1
                )
            {
                abli.creator = AssetBundle.LoadFromFileAsync( abli.bundleUrl );

                yield return abli.creator;

                if( abli.creator == null || abli.creator.assetBundle == null ) {
                    PSLog.LogError( this, "Error loading bundle name[" + abli.bundleName + "] file[" + abli.bundleUrl + "]: " +
                        ( abli.creator == null ? "LoadFromFileAsync failed: " : abli.creator.assetBundle == null ? " AssetBundleCreateRequest.assetBundle was returned null: " : string.Empty ), true );
                    if( failedBundles.Contains( abli.bundleName ) == false ) {
                        PSLog.LogWarning( this, "Adding failed bundle[" + abli.bundleName + "] to failedBundles" );
                        failedBundles.Add( abli.bundleName );
                    }
                } else {
                    cachedAssetBundle = abli.creator.assetBundle;
                    abli.creator = null;
                }
            } else {
                abli.downloader = WWW.LoadFromCacheOrDownload( abli.bundleUrl, abli.bundleHash );
                abli.downloader.threadPriority = ThreadPriority.Low;

                if( abli.downloader.error == null ) {
                    yield return abli.downloader;
                }

                if( abli.downloader == null || abli.downloader.assetBundle == null || !string.IsNullOrEmpty( abli.downloader.error ) ) {
                    PSLog.LogError( this, "Error loading bundle name[" + abli.bundleName + "] url[" + abli.bundleUrl + "]: " +
                        ( abli.downloader == null ? "WWW downloader failed: " : abli.downloader.assetBundle == null ? " WWW.assetBundle was returned null: " : string.Empty ) +
                        ( string.IsNullOrEmpty( abli.downloader.error ) ? "No error provided" : abli.downloader.error ), true );
					if( failedBundles.Contains( abli.bundleName ) == false ) {
                        PSLog.LogWarning( this, "Adding failed bundle[" + abli.bundleName + "] to failedBundles" );
                        failedBundles.Add( abli.bundleName );
                    }
                } else {
                    cachedAssetBundle = abli.downloader.assetBundle;
                }
            }

            loadingBundles.Remove( abli.bundleName );

            if( !abli.bypassLoadQueue ) {
                bundleLoadQueue.Dequeue();
                queuedBundleLoadInProgress = false;
            }

            if( cachedAssetBundle != null ) {
                if( abli.loadAfterCached ) {
                    if( !IsBundleLoadedInternal( abli.bundleName ) ) {
                        AssetBundleRef abRef = new AssetBundleRef( abli.bundleUrl, abli.bundleHash, cachedAssetBundle, abli.persistent );
                        loadedBundles.Add( abli.bundleName, abRef );
                    }
                } else {
                    PSLog.Log( this, "Completed caching bundle name[" + abli.bundleName + "] url[" + abli.bundleUrl + "]" );
                    if( abli.downloader != null && abli.downloader.assetBundle != null ) {
                        abli.downloader.assetBundle.Unload( true );
                    }
                }
            }

			PlayerPrefs.SetString( PLAYER_PREFS_FAILED_BUNDLE_LOADS, JSONWrapper.Serialize( failedBundles, JSONWrapper.JSONLibrary.MiniJSON ) );
			PlayerPrefs.Save();

            if( abli.downloader != null ) {
                abli.downloader.Dispose();
                abli.downloader = null;
            }

            yield return null;

            CheckBundleLoadQueue();
        } else {
            loadingBundles.Remove( abli.bundleName );

            if( !abli.bypassLoadQueue ) {
                queuedBundleLoadInProgress = false;
            }

            PSLog.LogError( this, "Caching is disabled on this device! AssetBundles will not properly function!", true );
        }
    }

    public void UpdateAssetManifestFromCdn( string rootUrl, AssetManifest manifestFromCdn ) {
        PSLog.Log( this, "CDN Manifest: rootURL[" + rootUrl + "]" );

        manifestHash = manifestFromCdn.Meta._Hash;
        manifestDate = manifestFromCdn.Meta._Date;

        Dictionary< string , object > manifestBundles = manifest[ MANIFEST_BUNDLES_KEY ] as Dictionary< String , object >;
        foreach( KeyValuePair < string , AssetManifest.Bundle > b in manifestFromCdn.Bundles ) {
            AssetManifest.Bundle bundle = b.Value;
            Dictionary< string , object > data = new Dictionary< string , object >() {
                { BUNDLE_ROOT_URL_KEY, rootUrl },
                { BUNDLE_TYPE_KEY, bundle.Type },
                { BUNDLE_ROUTE_KEY, bundle.Route },
                { BUNDLE_FILE_KEY, bundle.File },
                { BUNDLE_CRC_KEY, bundle.Crc }
            };

            if( manifestBundles.ContainsKey( b.Key ) == false ) {
                manifestBundles.Add( b.Key, data );
            } else {
                manifestBundles[ b.Key ] = data;
            }
        }
    }

    public bool IsAssetInBundle( string bundleName, string assetPath ) {
        List< object > files = GetFilesInBundle( bundleName );
        if( files == null ) {
            return true;
        }

        foreach( object file in files ) {
            if( string.Compare( file.ToString(), assetPath, true ) == 0 ) {
                return true;
            }
        }

        return false;
    }

    public static void InitilizeCache() {
        //Set expiration to one month
        Caching.expirationDelay = 2592000;
    }

    public static void DeleteAllCachedBundles() {
        Trace.TraceInformation( "Deleting all cached bundles" );
        UnloadAllBundles();
        Caching.CleanCache();

        EventManager.OnAssetBundleCacheClean();
    }

    public static void DeleteCachedBundle( string bundleName ) {
        if( !GetInstance().IsSystemBundleInternal( bundleName ) && IsBundleCached( bundleName ) == true ) {
            Trace.TraceInformation( "Deleting cached bundle[" + bundleName + "]" );

            if( IsBundleLoaded( bundleName ) == true ) {
                UnloadBundle( bundleName );
            }

            AssetBundleLoadInfo abli = GetInstance().GetAssetBundleLoadInfo( bundleName );
            if( abli != null ) {
                WWW www = WWW.LoadFromCacheOrDownload( abli.bundleUrl, 1, 0 );
            }
        }
    }

    public static void UnloadUnusedBundles( List<string> requiredBundles, bool unloadPersistentBundles = false ) {
        AssetBundleManager instance = GetInstance();

        List<string> lastFewBundles = new List< string >();
        
        foreach( KeyValuePair< string , AssetBundleRef > bundle in instance.loadedBundles ) {
            string bundleName = bundle.Key.ToLower();

            AssetBundleRef assetref = bundle.Value;

            if ( !unloadPersistentBundles && assetref.persistent ) {
                continue;
            }

            bool didExit = false;
            foreach( string requiredBundle in requiredBundles ) {
                if( bundleName == requiredBundle.ToLower() ) {
                    didExit = true;
                    break;
                }
            }
            if( didExit ) continue;

            assetref.shouldUnload = true;

            if( assetref.loadingCount == 0 ) {
                lastFewBundles.Add(bundleName);
            }
        }

        foreach( string bundleName in lastFewBundles ) {
            instance.loadedBundles[ bundleName ].assetBundle.Unload( true );
            instance.loadedBundles.Remove( bundleName );                        
        }
    }
    
    public static void UnloadAllBundles() {
        AssetBundleManager instance = GetInstance();
		
		List < string > bundlesToRemove = new List<string>();
        foreach( KeyValuePair< string , AssetBundleRef > bundle in instance.loadedBundles ) {
            try {
                Trace.TraceInformation("Unloading bundle: name[" + bundle.Key + "] url[" + bundle.Value.url + "] from cache", true);
                if (bundle.Value.loadingCount > 0)
                {
                    bundle.Value.shouldUnload = true;
                }
                else
                {
					bundlesToRemove.Add(bundle.Key);
                    bundle.Value.assetBundle.Unload(true);
                }
            } catch( Exception e ) {
                Trace.TraceError("Error unloading bundle[" + bundle.Value.url + "] from cache:" + e, true);
            }
        }
		
		foreach(string bundle in bundlesToRemove) {
			instance.loadedBundles.Remove(bundle);
		}		
    }

    public static void UnloadBundle( string bundleName ) {
        AssetBundleManager instance = GetInstance();

        if( instance.loadedBundles.ContainsKey( bundleName ) ) {
            AssetBundleRef bundle = instance.loadedBundles[ bundleName ];
			bundle.shouldUnload = true;

			if( bundle.loadingCount == 0 ) {
	            bundle.assetBundle.Unload( true );
				bundle.assetBundle = null;
	            instance.loadedBundles.Remove( bundleName );

				bundle.shouldUnload = false;
			}
			Trace.TraceInformation( "Unloading bundle: name[" + bundleName + "]", true );
        }
    }

    public string GetAssetName( string assetPath ) {
        string[] paths = assetPath.Split( '/' );
        if( paths.Length > 0 ) {
            return paths[ paths.Length - 1 ];
        }

        return null;
    }

    public static bool IsResourceBundle( string bundleName ) {
        return GetInstance().IsResourceBundleInternal( bundleName );
    }

    public static bool IsBundleCached( string bundleName ) {
        if( string.IsNullOrEmpty( bundleName ) ) {
            Trace.TraceError( "Bundle name was null or empty!" );
            return false;
        }

        bundleName = bundleName.ToLower();

        return GetInstance().IsBundleCachedInternal( bundleName );
    }

    public static bool AreBundlesCached( List< string > bundleNames ) {
        if( bundleNames != null ) {
            foreach( string bundleName in bundleNames ) {
                if( !IsBundleCached( bundleName ) ) {
                    return false;
                }
            }
        }

        return true;
    }

    public static bool IsBundleLoaded( string bundleName ) {
        bundleName = bundleName.ToLower();

        return GetInstance().IsBundleLoadedInternal( bundleName );
    }

    public static bool AreBundlesLoaded( List< string > bundleNames ) {
        foreach( string bundleName in bundleNames ) {
            if( !IsBundleLoaded( bundleName ) ) {
                return false;
            }
        }

        return true;
    }

    public static bool DoesBundleExist( string bundleName ) {
        bundleName = bundleName.ToLower();

        return GetInstance().BundleExists( bundleName );
    }

    public static bool DoBundlesExist( List< string > bundleNames ) {
        foreach( string bundleName in bundleNames ) {
            if( !DoesBundleExist( bundleName ) ) {
                return false;
            }
        }

        return true;
    }

    public static bool DidBundleLoadFail( string bundleName ) {
        bundleName = bundleName.ToLower();

        return GetInstance().failedBundles.Contains( bundleName );
    }

    public static bool DidBundleLoadsFail( List< string > bundleNames ) {
        foreach( string bundleName in bundleNames ) {
            string lowerBundleName = bundleName.ToLower();

            if( GetInstance().failedBundles.Contains( lowerBundleName ) ) {
                return true;
            }
        }

        return false;
    }

    public static bool IsBundleDownloading( string bundleName ) {
        bundleName = bundleName.ToLower();

        AssetBundleManager instance = GetInstance();

        return instance.IsBundleInLoadQueue( bundleName ) || ( instance.loadingBundles.ContainsKey( bundleName ) && !( GetBundleDownloadProgress( bundleName ) < 0 ) );
    }

    public static bool AreBundlesDownloading( List< string> bundleNames ) {
        AssetBundleManager instance = GetInstance();

        foreach( string bundleName in bundleNames ) {
            string lowerBundleName = bundleName.ToLower();
            
            if( instance.IsBundleInLoadQueue( lowerBundleName ) || ( instance.loadingBundles.ContainsKey( lowerBundleName ) && GetBundleDownloadProgress( lowerBundleName ) >= 0 ) ) {
                return true;
            }
        }

        return false;
    }

    public static int GetBundleDownloadProgress( string bundleName ) {
        bundleName = bundleName.ToLower();

        AssetBundleManager instance = GetInstance();

        if( instance.loadingBundles.ContainsKey( bundleName ) ) {
            AssetBundleLoadInfo abli = instance.loadingBundles[ bundleName ];

            float p = 0;
            if( abli.downloader == null && abli.creator == null ) {
                return 0;
            }

            if( abli.downloader != null ) {
                if( !string.IsNullOrEmpty( abli.downloader.error ) ) {
                    Trace.TraceError( "Bundle[" + bundleName + "] had a download error: " + abli.downloader.error );
                    if( instance.failedBundles.Contains( abli.bundleName ) == false ) {
                        Trace.TraceWarning( "Adding failed bundle[" + abli.bundleName + "] to failedBundles" );
                        instance.failedBundles.Add( abli.bundleName );
                    }
                    return -1;
                }

                p = abli.downloader.progress;
            } else if( abli.creator != null ) {
                p = abli.creator.progress;
            }
            if( abli.lastKnownProgress == 0f && p == 0.5f ) {
                return 0;
            }

            abli.lastKnownProgress = p;

            return ( int )( p * 100 );
        }
        return 100;
    }

    public static int GetBundleDownloadsProgress( List< string > bundleNames ) {
        if( bundleNames == null || bundleNames.Count == 0 ) {
            return 100;
        }

        int progress = 0;

        AssetBundleManager instance = GetInstance();

        List< string > percentNeeded = new List< string >();
        foreach( string bundleName in bundleNames ) {
            if( instance.loadingBundles.ContainsKey( bundleName.ToLower() ) ) {
                percentNeeded.Add(bundleName);
            } else if ( IsBundleCached(bundleName) ) {
                // bundle is completely cached
                progress += 100;
            }
        }

        if( percentNeeded == null || percentNeeded.Count == 0 ) {
            return 100;
        }

        foreach (string bundleName in percentNeeded) {
            progress += GetBundleDownloadProgress( bundleName );
        }

        return progress / bundleNames.Count;
    }

    public static bool StartBundleDownloadIfRequired( string bundleName, bool loadAfterCached, bool persistent, bool bypassQueue = false ) {
        bundleName = bundleName.ToLower();

        AssetBundleManager instance = GetInstance();
        if ( instance == null ) {
            //async calls still in progress while the managers have all been destroyed
            Trace.TraceError("AssetBundleManager instance is null. Something went wrong!");
            return false;
        }
        if( instance.IsBundleCachedInternal( bundleName ) ) {
            if( !instance.IsResourceBundleInternal( bundleName )
                && !instance.IsSystemBundleInternal( bundleName )
                && instance.IsBundleLoadedInternal( bundleName ) ) {
                AssetBundleRef abRef = instance.loadedBundles[ bundleName ];
                abRef.persistent = persistent;
            }
            return false;
        }

        if( !IsBundleDownloading( bundleName ) ) {
            instance.AddBundleToLoadQueue( instance.GetAssetBundleLoadInfo( bundleName, loadAfterCached, persistent, bypassQueue ) );
        }

        return true;
    }

    public static bool StartBundleDownloadsIfRequired( List< string > bundleNames, bool loadAfterCached, bool persistent, bool bypassQueue ) {
        bool didDownload = false;
        foreach( string bundleName in bundleNames ) {
            string lowerBundleName = bundleName.ToLower();
            didDownload |= StartBundleDownloadIfRequired( lowerBundleName, loadAfterCached, persistent, bypassQueue );
        }

        return didDownload;
    }

    public static bool LoadBundleIfRequired( string bundleName, bool persistent = false, bool bypassQueue = false ) {
        bundleName = bundleName.ToLower();

        AssetBundleManager instance = GetInstance();
        if( instance == null ) {
            Trace.TraceError( "AssetBundleManager is null!!" );
            return false;
        }

        if( !IsBundleDownloading( bundleName ) ) {
            if( instance.IsBundleLoadedInternal( bundleName ) ) {
                if( !instance.IsResourceBundleInternal( bundleName )
                    && !instance.IsSystemBundleInternal( bundleName ) ) {
                    AssetBundleRef abRef = instance.loadedBundles[ bundleName ];
                    abRef.persistent = persistent;
                }
                return false;
            }

            if( !instance.IsBundleInLoadQueue( bundleName ) ) {
                instance.AddBundleToLoadQueue( instance.GetAssetBundleLoadInfo( bundleName, true, persistent, bypassQueue ) );
            }

            return true;
        }

        return true;
    }

    public static bool LoadBundlesIfRequired( List< string > bundleNames, bool persistent, bool bypassQueue ) {
        bool didDownload = false;
        foreach( string bundleName in bundleNames ) {
            string lowerBundleName = bundleName.ToLower();
            didDownload |= LoadBundleIfRequired( lowerBundleName, persistent, bypassQueue ); 
        }

        return didDownload;
    }

    public Coroutine LoadSystemBundles( Action< int > progressCallback = null, Action< bool > loadedCallback = null ) {
        Dictionary< String , object > manifestBundles = manifest[ MANIFEST_BUNDLES_KEY ] as Dictionary< String , object >;

        if( manifestBundles == null ) {
            PSLog.LogError( this, "Unable to find 'bundles' tag in manifest!", true );
            return null;
        }

        List< string > systemBundles = new List<string>();
        foreach( KeyValuePair<string, object> bundle in manifestBundles ) {
            Dictionary < string, object > bundleData = bundle.Value as Dictionary< string , object >;

            if ( string.Compare( bundleData[ BUNDLE_TYPE_KEY ] as string, BUNDLE_TYPE_SYSTEM, true ) == 0 ) {
                systemBundles.Add( bundle.Key );
            }
        }
        if( systemBundles.Count == 0 ) {
            if( loadedCallback != null ) {
                loadedCallback( true );
            }
            return null;
        }
        return WaitForBundlesCoroutine( systemBundles, true, true, false, progressCallback, loadedCallback, DEFAULT_BUNDLE_LOAD_TIMEOUT );
    }

    public static Coroutine WaitForBundle( string bundleName, Action< int > progressCallback, Action< bool > loadedCallback, bool loadAfterCached = true, bool persistent = false, bool bypassLoadQueue = false, float timeout = DEFAULT_BUNDLE_LOAD_TIMEOUT ) {
        bundleName = bundleName.ToLower();

        return GetInstance().WaitForBundleCoroutine( bundleName, loadAfterCached, persistent, bypassLoadQueue, progressCallback, loadedCallback, timeout );
    }

    public static Coroutine WaitForBundles( List< string > bundleNames, Action< int > progressCallback, Action< bool > loadedCallback, bool loadAfterCached = true, bool persistent = false, bool bypassLoadQueue = false, float timeout = DEFAULT_BUNDLE_LOAD_TIMEOUT ) {
        return GetInstance().WaitForBundlesCoroutine( bundleNames, loadAfterCached, persistent, bypassLoadQueue, progressCallback, loadedCallback, timeout );
    }

    public static Coroutine< T > GetAssetFromBundle< T >( string bundleName, string assetPath, bool forceBundleLoad = false, bool persistent = false, bool bypassLoadQueue = false, bool logMissingAssetError = true ) where T: UnityEngine.Object {
        return GetInstance().GetAssetFromBundleCoroutine< T >( bundleName, assetPath, forceBundleLoad, persistent, bypassLoadQueue, logMissingAssetError );
    }

    /// <summary>
    /// useCache and cache keep the bundle loaded (persistent); highPriority skips the load queue.
    /// recoverable, showLoadingScreen and showUnloadingScreen change nothing here: this manager
    /// shows no loading screen and reports every failed load through EventManager.OnAssetBundleError.
    /// </summary>
    public static Coroutine GetAssetFromBundle< T >( string bundleName, string assetPath, AssetLoadedCallback< T > callback, bool forceBundleLoad = false, bool persistent = false, bool bypassLoadQueue = false, bool logMissingAssetError = true, bool useCache = false, bool cache = false, bool highPriority = false, bool recoverable = true, bool showLoadingScreen = false, bool showUnloadingScreen = false ) where T: UnityEngine.Object {
        bundleName = bundleName.ToLower();

        return GetInstance().GetAssetFromBundleCoroutine< T >( bundleName, assetPath, callback, forceBundleLoad, persistent || useCache || cache, bypassLoadQueue || highPriority, logMissingAssetError );
    }

    public Coroutine< T > GetAssetFromBundleCoroutine< T >( string bundleName, string assetPath, bool forceBundleLoad = false, bool persistent = false, bool bypassLoadQueue = false, bool logMissingAssetError = true ) where T: UnityEngine.Object {
        return this.StartCoroutine< T >( GetAssetFromBundleHelper< T >( bundleName, assetPath, forceBundleLoad, persistent, bypassLoadQueue, logMissingAssetError ) );
    }

    public IEnumerator GetAssetFromBundleHelper< T >( string bundleName, string assetPath, bool forceBundleLoad = false, bool persistent = false, bool bypassLoadQueue = false, bool logMissingAssetError = true ) where T: UnityEngine.Object {
        bundleName = bundleName.ToLower();
        T asset = null;

        yield return StartCoroutine( GetAssetFromBundleHelper< T >( bundleName, assetPath, delegate( T ast ) { asset = ast; }, forceBundleLoad, persistent, bypassLoadQueue, logMissingAssetError ) );

        yield return asset;
    }

    public static T GetAssetFromResourceBundle<T>( string bundleName, string assetPath ) where T: UnityEngine.Object {
        AssetBundleManager instance = GetInstance();

        T asset = null;
        string assetPathExt = assetPath + GetFileExtention( typeof(T) );
        string assetBasePath = "Bundles/" + bundleName + "/";
        bundleName = bundleName.ToLower();

        if( instance.IsResourceBundleInternal( bundleName ) ) {
            if( instance.IsAssetInBundle( bundleName, assetPathExt ) ) {
                try {
                    asset = Resources.Load(assetBasePath + assetPath, typeof(T)) as T;
                } catch (Exception ex) {
					throw ex;
				}
                if( asset == null ) {
                    Trace.TraceError( "Unable to load asset: bundle[" + bundleName + "] bundleType[resource] path[" + assetBasePath + assetPath + "]" );
                }
            } else {
                Trace.TraceError( "Manifest did not contain entry for asset: bundle[" + bundleName + "] bundleType[resource] path[" + assetBasePath + assetPath + "]" );
            }
        } else {
            Trace.TraceError( "Attempt to load asset as resource from non-resource bundle: bundle[" + bundleName + "] path[" + assetBasePath + assetPath + "]" );
        }

        return asset;
    }

    public static T GetAssetFromResourceBundle<T>( string assetPath ) where T: UnityEngine.Object {
        return GetAssetFromResourceBundle< T >( "main", assetPath );
    }

    private static string GetStreamingAssetsBundleFolder() {
        return Application.streamingAssetsPath + "/" + BUNDLES_BASE_FOLDER + "/";
    }

    /// <summary>The options are those of GetAssetFromBundle.</summary>
    public static Coroutine GetAssetsFromBundle< T >( string bundleName, List< string > assetLocations, AssetListLoadedCallback< T > callback, bool forceBundleLoad = false, bool persistent = false, bool bypassLoadQueue = false, bool useCache = false, bool recoverable = true, bool showLoadingScreen = false, bool showUnloadingScreen = false ) where T: UnityEngine.Object {
        bundleName = bundleName.ToLower();

        return GetInstance().GetAssetsFromBundleCoroutine< T >( bundleName, assetLocations, callback, forceBundleLoad, persistent || useCache, bypassLoadQueue );
    }

    public List< object > GetFilesInBundle( string bundleName ) {
        Dictionary< String , object > manifestBundles = manifest[ MANIFEST_BUNDLES_KEY ] as Dictionary< String , object >;
        if( manifestBundles == null ) {
            PSLog.LogError( this, "Unable to find 'bundles' tag in manifest!", true );
        } else {
            foreach( KeyValuePair< string , object > bundle in manifestBundles ) {
                if( string.Compare( bundleName, bundle.Key, true ) == 0 ) {
                    Dictionary< string , object > bundleData = bundle.Value as Dictionary< string , object >;
                    if( bundleData.ContainsKey( BUNDLE_FILES_KEY ) ) {
                        return bundleData[ BUNDLE_FILES_KEY ] as List< object >;
                    }
                }
            }
        }

        return null;
    }

    private static string GetFileExtention( Type t ) {
        string ext = String.Empty;
        if( t == typeof(GameObject) ) {
            ext = ".prefab";
        } else if( t == typeof(Sprite) ) {
            ext = ".png";
        } else if( t == typeof(Texture2D) ) {
            ext = ".png";
        } else if( t == typeof(AudioClip) ) {
            ext = ".mp3";
        } else if( t == typeof(Material) ) {
            ext = ".mat";
        } else if( t == typeof(Shader) ) {
            ext = ".shader";
        } else if( t == typeof(AnimationClip) ) {
            ext = ".anim";
        } else if( typeof(ScriptableObject).IsAssignableFrom( t ) ) {
            ext = ".asset";
        }

        return ext;
    }
}
